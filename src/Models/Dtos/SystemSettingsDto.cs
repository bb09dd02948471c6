using System.Collections.Generic;

namespace ScribeAssistEntitlementManagement.Models.Dtos
{
    public class SystemSettingsDto
    {
        /// <summary>
        /// "DEV" のとき開発用APIに接続する
        /// </summary>
        public string Environment { get; set; }

        /// <summary>
        /// 認証に成功したEIDの履歴 (新しい順)
        /// </summary>
        public List<string> IsAuthenticatedEidList { get; set; } = new List<string>();
    }
}
