/*
 * Reads and writes SystemSettings.json beside the exe and orders the EID history kept in it.
 * Unlike ProxySettingHelper.Load, Load has no fallback: if the file is missing, File.ReadAllText
 * throws.
 */
using Newtonsoft.Json;
using ScribeAssistEntitlementManagement.Models.Dtos;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ScribeAssistEntitlementManagement.Helpers
{
    /// <summary>
    /// exeと同じフォルダの SystemSettings.json を読み書きするヘルパー
    /// </summary>
    public class SystemSettingsHelper
    {
        private static readonly Lazy<SystemSettingsHelper> _instance = new Lazy<SystemSettingsHelper>(() => new SystemSettingsHelper());
        public static SystemSettingsHelper Instance => _instance.Value;

        private readonly string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemSettings.json");

        private SystemSettingsHelper()
        {
        }

        public SystemSettingsDto Load()
        {
            return JsonConvert.DeserializeObject<SystemSettingsDto>(File.ReadAllText(_filePath));
        }

        public void Save(SystemSettingsDto systemSettings)
        {
            // Indented output keeps the file readable for anyone editing it by hand.
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(systemSettings, Formatting.Indented));
        }

        /// <summary>
        /// 使用したEIDを先頭にし、重複を除いた履歴を返す。EIDが空なら何も加えない
        /// </summary>
        public List<string> SortEidCollection(IEnumerable<string> eidList, string eid)
        {
            var sortedList = new List<string>();
            if (!string.IsNullOrEmpty(eid))
            {
                sortedList.Add(eid);
            }
            // Only copies equal to eid are dropped; other repeats in eidList stay. Example: [B, A,
            // C, A] with eid A gives [A, B, C], and with an empty eid, [B, A] comes back
            // unchanged. A null eidList makes Where throw.
            sortedList.AddRange(eidList.Where(x => x != eid));
            return sortedList;
        }
    }
}
