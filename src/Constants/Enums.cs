/*
 * Option enums, imported with using static. For ProxySettingPattern, HttpClientHelper uses the
 * saved host and port only with OriginalProxySettings, and the system proxy otherwise.
 */
namespace ScribeAssistEntitlementManagement.Constants
{
    public static class Enums
    {
        /// <summary>
        /// APIに要求するレスポンスの形式
        /// </summary>
        public enum ResponseType
        {
            Json,
            Xml,
        }

        /// <summary>
        /// プロキシの設定方法
        /// </summary>
        public enum ProxySettingPattern
        {
            DefaultProxySettings,
            OriginalProxySettings,
        }
    }
}
