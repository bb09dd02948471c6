/*
 * Tests proxy handling with real files and sockets. Settings saved by ProxySettingHelper load back
 * equal, and the file never holds the plain password. HttpClientHelper routes requests through a
 * proxy only while SetProxy has enabled one. Both tests change process-wide state, so they end
 * with the file deleted and the shared client set back to direct connections.
 */
using ScribeAssistEntitlementManagement.Constants;
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Models.Dtos;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using static ScribeAssistEntitlementManagement.Constants.Enums;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class ProxySettingTests
    {
        [Fact]
        public void SavedSettingsLoadBackWithoutThePasswordInPlainText()
        {
            // This is the same fixed path beside the binaries that ProxySettingHelper uses; the
            // finally block deletes it so no saved settings remain.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProxySettings.json");
            var saved = new ProxySettingsDto
            {
                IsProxyEnabled = true, ProxySettingPattern = ProxySettingPattern.OriginalProxySettings, ProxyHostName = "proxy.local",
                ProxyPortNumber = 3128, IsPasswordAuthentication = true, AuthenticationUsername = "user", AuthenticationPassword = "秘密pass", DisableProxySetting = true,
            };
            try
            {
                ProxySettingHelper.Instance.Save(saved);
                var loaded = ProxySettingHelper.Instance.Load();

                Assert.DoesNotContain("秘密pass", File.ReadAllText(path));
                // Comparing tuples checks every field in one assertion, including the decrypted
                // password.
                Assert.Equal(
                    (saved.IsProxyEnabled, saved.ProxySettingPattern, saved.ProxyHostName, saved.ProxyPortNumber, saved.IsPasswordAuthentication, saved.AuthenticationUsername, saved.AuthenticationPassword, saved.DisableProxySetting),
                    (loaded.IsProxyEnabled, loaded.ProxySettingPattern, loaded.ProxyHostName, loaded.ProxyPortNumber, loaded.IsPasswordAuthentication, loaded.AuthenticationUsername, loaded.AuthenticationPassword, loaded.DisableProxySetting));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task RequestsGoThroughTheProxyOnlyWhileItIsSet()
        {
            var server = TestServer.Answering("direct");
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint below.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var requestLine = Task.Run(() =>
            {
                using (var client = proxy.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var firstLine = reader.ReadLine();
                    // Reads up to the blank line that ends the headers, so the whole request is
                    // consumed before the reply is written.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Content-Length 7 is the length of "proxied", and Connection: close stops the
                    // client from reusing this socket.
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied");
                    stream.Write(answer, 0, answer.Length);
                    return firstLine;
                }
            });
            try
            {
                HttpClientHelper.Instance.SetProxy(new ProxySettingsDto
                {
                    IsProxyEnabled = true, ProxySettingPattern = ProxySettingPattern.OriginalProxySettings,
                    ProxyHostName = "localhost", ProxyPortNumber = ((IPEndPoint)proxy.LocalEndpoint).Port,
                });

                // A .invalid host never resolves, so this answer can only have come from the fake
                // proxy.
                Assert.Equal("proxied", HttpClientHelper.Instance.Get("http://entitlement.invalid/api/a", "eId", "EID-1", null, null, ResponseType.Json));
                // A request sent through an HTTP proxy carries the absolute URI in its request
                // line, which shows the proxy was used.
                Assert.Equal("GET http://entitlement.invalid/api/a HTTP/1.1", await requestLine);
            }
            finally
            {
                proxy.Stop();
            }

            // Turning the proxy off rebuilds the client, so the next request goes straight to
            // TestServer at the development address.
            HttpClientHelper.Instance.SetProxy(new ProxySettingsDto { IsProxyEnabled = false });

            Assert.Equal("direct", HttpClientHelper.Instance.Get(CommonConstants.DEV_BASE_URI + "/b", "eId", "EID-1", null, null, ResponseType.Json));
            Assert.Equal("/api/b", server.LastUrl.AbsolutePath);
        }
    }
}
