/*
 * Drives EIDAuthenticationInfoModel.AuthenticationEID against TestServer with a canned body, then
 * checks the request path, the Basic header and the refusal message for each kind of answer. Error
 * codes 215, 621 and 125 give the invalid-ID message, 657 gives out-of-period, and any other code
 * gives the unknown-error message. A well-formed entitlement is still refused when it has expired
 * or names another product.
 */
using ScribeAssistEntitlementManagement.Models;
using System;
using System.Text;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class EIDAuthenticationInfoModelTests
    {
        private const string InvalidId = "入力されたEIDは正しくありません。";
        private const string OutOfPeriod = "指定されたEIDは契約期間外です。";

        /// <summary>
        /// Builds a one-product entitlement in the server's nested JSON shape; only the start date,
        /// end date and product name vary between cases.
        /// </summary>
        private static string Entitlement(string startDate, string endDate, string productName) =>
            "{\"entitlement\":{\"eId\":\"EID-1\",\"productKeys\":{\"productKey\":[{\"pkId\":\"PK-1\",\"startDate\":\"" + startDate
            + "\",\"expiry\":{\"endDate\":\"" + endDate + "\"},\"item\":{\"itemProduct\":{\"product\":{\"nameVersion\":{\"name\":\"" + productName + "\"}}}}}]}}}";

        [Theory]
        [InlineData("{\"errorResponse\":{\"errorCode\":215,\"description\":\"x\"}}", InvalidId)]
        [InlineData("{\"errorResponse\":{\"errorCode\":621}}", InvalidId)]
        [InlineData("{\"errorResponse\":{\"errorCode\":125}}", InvalidId)]
        [InlineData("{\"errorResponse\":{\"errorCode\":657}}", OutOfPeriod)]
        [InlineData("{\"errorResponse\":{\"errorCode\":500,\"developerMessage\":\"x\"}}", "原因不明のエラーが発生しました。")]
        [InlineData("period", OutOfPeriod)]
        [InlineData("product", "指定されたEIDは契約形式がフローティングライセンスクラウドではありません。")]
        public void SignInIsRefusedWithTheMessageForTheServersAnswer(string answer, string message)
        {
            // The two placeholders become bodies built at run time. "period" gets an end date of
            // yesterday, so that case holds whatever day the test runs. "product" gets a
            // far-future end date with the wrong product name.
            answer = answer == "period" ? Entitlement("2000-01-01", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "Other")
                : answer == "product" ? Entitlement("2000-01-01", "2999-12-31", "Another Product")
                : answer;
            var server = TestServer.Answering(answer);
            var model = new EIDAuthenticationInfoModel();

            model.AuthenticationEID("EID-1");

            Assert.Equal("/api/entitlements/eId=EID-1", server.LastUrl.AbsolutePath);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("eId:EID-1")), server.LastAuthorization);
            Assert.False(model.AuthorizeEntitlementIdResponseDto.IsAuthenticated);
            Assert.Equal(message, model.AuthorizeEntitlementIdResponseDto.Message);
        }
    }
}
