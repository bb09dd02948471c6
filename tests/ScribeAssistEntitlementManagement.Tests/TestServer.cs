using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Models.Dtos;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScribeAssistEntitlementManagement.Tests
{
    /// <summary>
    /// The entitlement server as the tests play it: one loopback listener at DEV_BASE_URI that answers
    /// every request with the body a test sets, and keeps the last request.
    /// </summary>
    public sealed class TestServer
    {
        /// <summary>
        /// A sign-in result as the tests build it (they begin behind the licence check).
        /// </summary>
        public static readonly AuthorizeEntitlementIdResponseDto SignedIn = new AuthorizeEntitlementIdResponseDto
        {
            EntitlementId = "EID-1", CustomerId = "CUST-1", ProductKey = "PK-1", ConcurrencyLimit = 5, IsAuthenticated = true,
        };

        private static readonly Lazy<TestServer> _instance = new Lazy<TestServer>(() => new TestServer());
        private readonly HttpListener _listener = new HttpListener();
        private string _body = "";

        public Uri LastUrl { get; private set; }
        public string LastAuthorization { get; private set; }

        private TestServer()
        {
            _listener.Prefixes.Add(CommonConstants.DEV_BASE_URI + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Points the program at this server ("DEV", no proxy) and sets the next answers.
        /// </summary>
        public static TestServer Answering(string body)
        {
            SystemSettingsHelper.Instance.Save(new SystemSettingsDto { Environment = "DEV" });
            HttpClientHelper.Instance.SetProxy(new ProxySettingsDto());
            var server = _instance.Value;
            server._body = body;
            server.LastUrl = null;
            return server;
        }

        private async Task Serve()
        {
            while (true)
            {
                var context = await _listener.GetContextAsync();
                LastUrl = context.Request.Url;
                LastAuthorization = context.Request.Headers["Authorization"];
                var bytes = Encoding.UTF8.GetBytes(_body);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
