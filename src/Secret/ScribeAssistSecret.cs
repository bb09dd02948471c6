/*
 * Holds the password constant for the log zip, kept in its own namespace.
 */
namespace ScribeAssistEntitlementManagement.Secret
{
    public static class ScribeAssistSecret
    {
        /// <summary>
        /// ログzipのパスワード。実際の値はこのリポジトリにないため、プレースホルダー
        /// </summary>
        public const string LOG_ZIP_PW = "LOG_ZIP_PW_PLACEHOLDER";
    }
}
