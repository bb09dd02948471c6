/*
 * Runs UsageHistoryInfoModel.UpdateUsageHistoryList against the loopback TestServer, which replies
 * with a hand-built UsageBill report or an error response. Each test checks the request the model
 * sent, then the rows or the message it produced. A null result means success, and a string is the
 * error message. UsageHistoryList stays empty after an error or when nothing is itemized.
 */
using ScribeAssistEntitlementManagement.Models;
using System;
using System.Linq;
using System.Web;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class UsageHistoryInfoModelTests
    {
        /// <summary>
        /// Builds one usage period. The times use the report's day-month-year form, which ends in a
        /// millisecond field.
        /// </summary>
        private static string Consumption(string from, string till) =>
            $"<Consumption><Duration><From>{from}</From><Till>{till}</Till></Duration></Consumption>";

        /// <summary>
        /// The usage bill is carried as XML text inside a CDATA section of reportContent, so it
        /// reaches the model as a string to be parsed on its own.
        /// </summary>
        private static string Report(string usageBill) =>
            $"<reportExecuted><reportContent><![CDATA[<usageBill><ProductKey>PK-1</ProductKey>{usageBill}</usageBill>]]></reportContent></reportExecuted>";

        [Fact]
        public void TheReportGivesRowsInStartOrderWithDurationAndSimultaneousUse()
        {
            var server = TestServer.Answering(Report(
                "<ItemizedBillingInformation><BreakUpInformation><FeatureConsumption><CustomerConsumption>"
                + "<IdentityConsumption><UserName>yamada</UserName><ConsumptionPattern>"
                + Consumption("Tue, 1 Dec 2026 00:00:00 000", "Tue, 1 Dec 2026 02:00:00 000")
                + Consumption("Tue, 1 Dec 2026 02:30:00 000", "Tue, 1 Dec 2026 03:30:00 000")
                + "</ConsumptionPattern></IdentityConsumption>"
                + "<IdentityConsumption><UserName>suzuki</UserName><ConsumptionPattern>"
                + Consumption("Tue, 1 Dec 2026 01:00:00 000", "Tue, 1 Dec 2026 03:00:00 000")
                + "</ConsumptionPattern></IdentityConsumption>"
                + "</CustomerConsumption></FeatureConsumption></BreakUpInformation></ItemizedBillingInformation>"));
            var model = new UsageHistoryInfoModel();

            Assert.Null(model.UpdateUsageHistoryList(TestServer.SignedIn, "2026/12/01", "2026/12/14"));

            var query = HttpUtility.ParseQueryString(server.LastUrl.Query);
            Assert.Equal("/api/reports/name=UsageBill", server.LastUrl.AbsolutePath);
            // The slashed input dates are sent as dashed StartDate and EndDate, and productKey
            // comes from the signed-in result.
            Assert.Equal(new[] { "PK-1", "3", "2026-12-01", "2026-12-14" },
                new[] { query["productKey"], query["billType"], query["StartDate"], query["EndDate"] });
            var rows = model.UsageHistoryList;
            // Rows from all users are merged and ordered by start time: yamada at 00:00, suzuki at
            // 01:00, then yamada at 02:30.
            Assert.Equal(new[] { "yamada", "suzuki", "yamada" }, rows.Select(x => x.UserName));
            // Times come out nine hours later than the report states, so 00:00 becomes 09:00 and
            // 03:30 becomes 12:30.
            Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), rows[0].UseStartDateTime);
            Assert.Equal(new DateTime(2026, 12, 1, 12, 30, 0), rows[2].UseEndDateTime);
            Assert.Equal(new[] { 2.0, 2.0, 1.0 }, rows.Select(x => x.TotalUseTime.TotalHours));
            // Each count includes the row itself. Suzuki's 01:00–03:00 overlaps yamada's
            // 00:00–02:00, and yamada's 02:30–03:30 overlaps suzuki until 03:00, so both give 2.
            Assert.Equal(new[] { 1, 2, 2 }, rows.Select(x => x.SimultaneousUseCount));
        }

        /// <summary>
        /// Each known code maps to a fixed message, and any other code, such as 12 here, gets the
        /// general message.
        /// </summary>
        [Theory]
        [InlineData("3238", "検索範囲は1440日に納めてください。")]
        [InlineData("1023", "指定された日付は有効な範囲ではありませんでした。")]
        [InlineData("999", "該当期間の履歴が2000件を超えた可能性があります。\n検索期間を短くして再度実行してください。\n解決しない場合はサポートにご連絡ください。")]
        [InlineData("12", "原因不明のエラーが発生しました。")]
        public void AServerErrorGivesItsMessageAndNoRows(string errorCode, string message)
        {
            TestServer.Answering($"<errorResponse><errorCode>{errorCode}</errorCode><description>x</description></errorResponse>");
            var model = new UsageHistoryInfoModel();

            Assert.Equal(message, model.UpdateUsageHistoryList(TestServer.SignedIn, "2026/12/01", "2026/12/14"));
            Assert.Empty(model.UsageHistoryList);
        }

        [Fact]
        public void AReportWithoutItemizedBillingGivesNullAndNoRows()
        {
            // A bill with no ItemizedBillingInformation counts as success with nothing to list.
            TestServer.Answering(Report(""));
            var model = new UsageHistoryInfoModel();

            Assert.Null(model.UpdateUsageHistoryList(TestServer.SignedIn, "2026/12/01", "2026/12/14"));
            Assert.Empty(model.UsageHistoryList);
        }
    }
}
