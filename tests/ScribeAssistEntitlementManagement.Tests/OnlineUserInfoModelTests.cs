/*
 * Feeds canned licenseSessions JSON to OnlineUserInfoModel through TestServer. It checks the
 * customer path built from TestServer.SignedIn, the row order, and that UTC start times come out
 * in Japan time. An answer without a licenseSession array gives no rows.
 */
using ScribeAssistEntitlementManagement.Models;
using System;
using System.Linq;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class OnlineUserInfoModelTests
    {
        [Fact]
        public void SessionsInUseBecomeRowsWithTheirStartInJst()
        {
            var server = TestServer.Answering("{\"licenseSessions\":{\"licenseSession\":["
                + "{\"user\":\"yamada\",\"startTime\":\"2026-12-14T00:30:00Z\"},"
                + "{\"user\":\"suzuki\",\"startTime\":\"2026-12-13T20:00:00Z\"}]}}");
            var model = new OnlineUserInfoModel();

            model.UpdateOnlineUserList(TestServer.SignedIn);

            Assert.Equal("/api/customers/identifier=CUST-1/licenseSessions", server.LastUrl.AbsolutePath);
            Assert.Equal(new[] { "yamada", "suzuki" }, model.OnlineUserList.Select(x => x.UserName));
            // 00:30Z plus nine hours is 09:30 the same day, while 20:00Z crosses midnight to 05:00
            // the next day. The rows keep the server's order rather than being sorted by start
            // time.
            Assert.Equal(new[] { new DateTime(2026, 12, 14, 9, 30, 0), new DateTime(2026, 12, 14, 5, 0, 0) },
                model.OnlineUserList.Select(x => x.UseStartDateTime));
        }

        [Fact]
        public void AnAnswerWithoutSessionsLeavesNoRows()
        {
            TestServer.Answering("{\"licenseSessions\":{}}");
            var model = new OnlineUserInfoModel();

            model.UpdateOnlineUserList(TestServer.SignedIn);

            Assert.Empty(model.OnlineUserList);
        }
    }
}
