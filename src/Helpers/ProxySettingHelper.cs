/*
 * Persists proxy settings as ProxySettings.json beside the exe and passes the password through
 * AESCryption, so the file holds only its encrypted form. HttpClientHelper reads the file only
 * when its client is first built. Save therefore does not change the live client; the caller has
 * to pass the same settings to HttpClientHelper.SetProxy for them to take effect.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScribeAssistEntitlementManagement.Logs;
using ScribeAssistEntitlementManagement.Models.Dtos;
using ScribeAssistEntitlementManagement.Utilities;
using System;
using System.IO;

namespace ScribeAssistEntitlementManagement.Helpers
{
    /// <summary>
    /// exeと同じフォルダの ProxySettings.json を読み書きするヘルパー。パスワードは暗号化して保存する
    /// </summary>
    public class ProxySettingHelper
    {
        private static readonly Lazy<ProxySettingHelper> _instance = new Lazy<ProxySettingHelper>(() => new ProxySettingHelper());
        public static ProxySettingHelper Instance => _instance.Value;

        private readonly string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProxySettings.json");

        private ProxySettingHelper()
        {
        }

        /// <summary>
        /// 保存された設定を読む。未保存ならプロキシを使わない設定を返す
        /// </summary>
        public ProxySettingsDto Load()
        {
            if (!File.Exists(_filePath))
            {
                // A missing file gives defaults: proxy disabled, DefaultProxySettings (the enum's
                // first value), port 0 and all strings null.
                return new ProxySettingsDto();
            }
            var proxySettings = JsonConvert.DeserializeObject<ProxySettingsDto>(File.ReadAllText(_filePath));
            // Decrypt turns text that is not a cipher into an empty string (see AESCryptionTests),
            // so a password edited into the file as plain text loads as empty.
            proxySettings.AuthenticationPassword = AESCryption.Decrypt(proxySettings.AuthenticationPassword);
            return proxySettings;
        }

        public void Save(ProxySettingsDto proxySettings)
        {
            var json = JObject.FromObject(proxySettings);
            // Only the JSON copy receives the cipher. The caller's DTO keeps its plain password,
            // which it would lose if the property were overwritten before serializing.
            json[nameof(ProxySettingsDto.AuthenticationPassword)] = AESCryption.Encrypt(proxySettings.AuthenticationPassword);
            File.WriteAllText(_filePath, json.ToString());
        }

        public void WriteProxySettingToLog(ProxySettingsDto proxySettings)
        {
            Logger.WriteLog("プロキシ設定を保存しました。");
            Logger.WriteLog($"プロキシを使用する: {proxySettings.IsProxyEnabled}");
            Logger.WriteLog($"設定方法: {proxySettings.ProxySettingPattern}");
            Logger.WriteLog($"ホスト名: {proxySettings.ProxyHostName}");
            Logger.WriteLog($"ポート番号: {proxySettings.ProxyPortNumber}");
            Logger.WriteLog($"パスワード認証: {proxySettings.IsPasswordAuthentication}");
            Logger.WriteLog($"ユーザー名: {proxySettings.AuthenticationUsername}");
            // Only whether a password is set gets logged, not its text. This method logs a
            // "settings saved" line but does not call Save itself.
            Logger.WriteLog($"パスワード: {(string.IsNullOrEmpty(proxySettings.AuthenticationPassword) ? "未設定" : "設定済み")}");
            Logger.WriteLog($"プロキシ設定の変更不可: {proxySettings.DisableProxySetting}");
        }
    }
}
