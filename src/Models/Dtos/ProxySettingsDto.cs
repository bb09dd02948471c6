/*
 * Proxy settings as saved to ProxySettings.json. The host and port are used only with
 * OriginalProxySettings, and the user name and password only when IsPasswordAuthentication is
 * true.
 */
using static ScribeAssistEntitlementManagement.Constants.Enums;

namespace ScribeAssistEntitlementManagement.Models.Dtos
{
    public class ProxySettingsDto
    {
        public bool IsProxyEnabled { get; set; }
        public ProxySettingPattern ProxySettingPattern { get; set; }
        public string ProxyHostName { get; set; }
        public int ProxyPortNumber { get; set; }
        public bool IsPasswordAuthentication { get; set; }
        public string AuthenticationUsername { get; set; }
        public string AuthenticationPassword { get; set; }
        public bool DisableProxySetting { get; set; }
    }
}
