/*
 * Holds shared request and file strings. The base URIs have no trailing slash, so a path appended
 * to them starts with '/'. The manual path is static readonly rather than const because it is
 * combined from the exe folder at run time.
 */
using System;
using System.IO;

namespace ScribeAssistEntitlementManagement.Constants
{
    public static class CommonConstants
    {
        /// <summary>
        /// エンタイトルメントのパスでIDを示すキー。リクエストの認証ユーザー名にも使う
        /// </summary>
        public const string USER_ID = "eId";

        /// <summary>
        /// 開発用API (stubs/EntitlementServer のスタンドイン)
        /// </summary>
        public const string DEV_BASE_URI = "http://localhost:8080/api";

        /// <summary>
        /// 本番用API。実際のサービスのURIはこのリポジトリにないため、プレースホルダー
        /// </summary>
        public const string PROD_BASE_URI = "https://entitlement.example.invalid/api";

        /// <summary>
        /// exeと同じフォルダに配置するユーザーマニュアル
        /// </summary>
        public static readonly string GUIDE_URI = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual", "UserManual.html");
    }
}
