/*
 * Writes prepared CSV text to a file in Shift_JIS, replacing any existing file at that path.
 */
using System;
using System.IO;
using System.Text;

namespace ScribeAssistEntitlementManagement.Helpers
{
    /// <summary>
    /// CSVファイルをShift_JISで保存するヘルパー
    /// </summary>
    public class SaveCsvHelper
    {
        private static readonly Lazy<SaveCsvHelper> _instance = new Lazy<SaveCsvHelper>(() => new SaveCsvHelper());
        public static SaveCsvHelper Instance => _instance.Value;

        private SaveCsvHelper()
        {
        }

        public void SaveCsvFile(string fullPath, StringBuilder csvText)
        {
            // On .NET Core and later, this encoding name resolves only after
            // CodePagesEncodingProvider has been registered. Characters that Shift_JIS cannot
            // represent are written as replacements.
            File.WriteAllText(fullPath, csvText.ToString(), Encoding.GetEncoding("shift_jis"));
        }
    }
}
