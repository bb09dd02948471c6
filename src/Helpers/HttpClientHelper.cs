/*
 * Wraps one shared HttpClient. It is built from the saved proxy settings when Instance is first
 * used, and it is rebuilt by SetProxy whenever those settings change. Get adds a query string and
 * Basic credentials, sends the request on the thread pool and blocks until the body arrives.
 * Because the constructor calls ProxySettingHelper.Load, the first access to Instance reads
 * ProxySettings.json; if that file is missing, connections are direct.
 */
using ScribeAssistEntitlementManagement.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using static ScribeAssistEntitlementManagement.Constants.Enums;

namespace ScribeAssistEntitlementManagement.Helpers
{
    /// <summary>
    /// APIへのHTTPリクエストを送るヘルパー
    /// </summary>
    public class HttpClientHelper
    {
        private static readonly Lazy<HttpClientHelper> _instance = new Lazy<HttpClientHelper>(() => new HttpClientHelper());
        public static HttpClientHelper Instance => _instance.Value;

        /// <summary>
        /// Replaced as a whole by SetProxy, because an HttpClientHandler's proxy can no longer be
        /// changed once its client has sent a request.
        /// </summary>
        private HttpClient _httpClient;

        private HttpClientHelper()
        {
            SetProxy(ProxySettingHelper.Instance.Load());
        }

        /// <summary>
        /// プロキシ設定からHttpClientを作り直す
        /// </summary>
        public void SetProxy(ProxySettingsDto proxySettings)
        {
            // With UseProxy false the handler ignores even the system proxy, so a disabled setting
            // means direct connections.
            var handler = new HttpClientHandler { UseProxy = proxySettings.IsProxyEnabled };
            if (proxySettings.IsProxyEnabled)
            {
                IWebProxy proxy = proxySettings.ProxySettingPattern == ProxySettingPattern.OriginalProxySettings
                    ? new WebProxy(proxySettings.ProxyHostName, proxySettings.ProxyPortNumber)
                    : WebRequest.GetSystemWebProxy();
                // Without password authentication, the proxy is offered the credentials of the
                // current Windows user.
                proxy.Credentials = proxySettings.IsPasswordAuthentication
                    ? new NetworkCredential(proxySettings.AuthenticationUsername, proxySettings.AuthenticationPassword)
                    : CredentialCache.DefaultCredentials;
                handler.Proxy = proxy;
            }
            // On the first call there is no old client yet, so the null-conditional call skips the
            // Dispose.
            _httpClient?.Dispose();
            _httpClient = new HttpClient(handler);
        }

        /// <summary>
        /// GETリクエストを送り、ステータスにかかわらずレスポンスの本文を返す。通信の失敗は例外で返す
        /// </summary>
        public string Get(string uri, string authorizedId, string entitlementId, Dictionary<string, string> headers, Dictionary<string, object> parameters, ResponseType responseType)
        {
            if (parameters != null && parameters.Count > 0)
            {
                // Keys and values are percent-encoded and a null value becomes empty. For example,
                // {productKey: "A B", billType: 3} appends ?productKey=A%20B&billType=3.
                uri += "?" + string.Join("&", parameters.Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value?.ToString() ?? "")}"));
            }
            using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                // The credential is authorizedId:entitlementId in UTF-8, then Base64. The tests
                // send "eId" as the user name and the EID as the password.
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{authorizedId}:{entitlementId}"));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                // The Accept header asks for XML only when ResponseType is Xml, and for JSON
                // otherwise.
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(responseType == ResponseType.Xml ? "application/xml" : "application/json"));
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    // HttpRequestHeaders.Add throws for a content header name such as
                    // Content-Type, or for a value it cannot parse.
                    request.Headers.Add(header.Key, header.Value);
                }
                // Sent on the thread pool so that a caller on the UI thread can wait for it.
                return Task.Run(async () =>
                {
                    // GetAwaiter().GetResult() rethrows a send failure as its own exception type,
                    // not wrapped in an AggregateException.
                    using (var response = await _httpClient.SendAsync(request))
                    {
                        // Error statuses are not thrown. The body of an error reply, such as an
                        // errorResponse JSON, comes back like any other, so callers must inspect
                        // it.
                        return await response.Content.ReadAsStringAsync();
                    }
                }).GetAwaiter().GetResult();
            }
        }
    }
}
