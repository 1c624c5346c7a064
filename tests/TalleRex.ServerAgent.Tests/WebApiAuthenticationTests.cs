using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using TalleRex.Core;
using TalleRex.Core.Web;
using Xunit;

namespace TalleRex.ServerAgent.Tests
{
    [Collection("TalleRex.Core.Settings")]
    public class WebApiAuthenticationTests : IDisposable
    {
        private readonly HttpServer server;
        private readonly HttpClient client;

        public WebApiAuthenticationTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.OCS.WebServices.OCSEdgeServerController).Assembly);
            var config = new HttpConfiguration();
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);
            client = new HttpClient(server) { BaseAddress = new Uri("http://localhost/") };
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }

        private HttpResponseMessage Send(HttpMethod method, string path, string password = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (password != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(":" + password)));
            return client.SendAsync(request).Result;
        }

        [Fact]
        public void GuardedServiceRefusesAWrongOrMissingPasswordWithABasicChallenge()
        {
            var wrong = Send(HttpMethod.Post, "OCSEdgeServer/AddDomain/contoso.test", "guess");
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Equal("Invalid username or password", wrong.ReasonPhrase);
            Assert.Contains(wrong.Headers.WwwAuthenticate, h => h.Scheme == "Basic");

            var missing = Send(HttpMethod.Delete, "OCSEdgeServer/DeleteDomain/contoso.test");
            Assert.Equal(HttpStatusCode.Unauthorized, missing.StatusCode);
            Assert.Equal("This service requires authentication.", missing.ReasonPhrase);
        }

        [Fact]
        public void PublicServiceAnswersWithoutCredentialsButNotItsAuthenticatedMethods()
        {
            var echo = Send(HttpMethod.Get, "ServerInfo/Echo/hello");
            Assert.Equal(HttpStatusCode.OK, echo.StatusCode);
            Assert.Equal("\"hello\"", echo.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Put, "ServerInfo/ResetEncryptionKey", "guess").StatusCode);
            Assert.True(Send(HttpMethod.Put, "ServerInfo/ResetEncryptionKey", "agent-password").IsSuccessStatusCode);
        }

        [Fact]
        public void ServerRequiringSslRefusesPlainHttpBeforeReadingCredentials()
        {
            Settings.Security.RequireSSLOnLAN = true;
            var plain = Send(HttpMethod.Get, "ServerInfo/Echo/hello", "agent-password");
            Assert.Equal(HttpStatusCode.Unauthorized, plain.StatusCode);
            Assert.Equal("This service requires SSL.", plain.ReasonPhrase);
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "https://localhost/ServerInfo/Echo/hello").StatusCode);
        }

        [Fact]
        public void NoPasswordConfiguredRefusesEveryCaller()
        {
            Settings.Security.Password = "";
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Post, "OCSEdgeServer/AddDomain/contoso.test", "").StatusCode);
        }
    }
}
