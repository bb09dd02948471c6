/*
 * Checks that Logger, pointed at a folder that does not exist yet, creates it and appends each
 * message as its own line to AppLog_yyyyMMdd.txt in UTF-16.
 */
using ScribeAssistEntitlementManagement.Logs;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void MessagesAreAppendedStampedToTodaysFileInTheNewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "logger-test-" + Guid.NewGuid().ToString("N"), "Logs");
            try
            {
                Logger.SetLogFilePath(folder);
                Logger.WriteLog("一つ目");
                Logger.WriteLog("二つ目");

                var lines = File.ReadAllLines(Path.Combine(folder, $"AppLog_{DateTime.Now:yyyyMMdd}.txt"), Encoding.Unicode);
                Assert.Equal(2, lines.Length);
                // Each line is a timestamp with milliseconds, then " | ", then the message.
                Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}\.\d{3} \| 一つ目$", lines[0]);
                Assert.EndsWith("| 二つ目", lines[1]);
            }
            finally
            {
                // Deletes the GUID folder above Logs, so nothing from the test is left in the temp
                // folder.
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
