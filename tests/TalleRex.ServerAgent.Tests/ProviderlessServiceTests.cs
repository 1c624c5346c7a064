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
    /// <summary>Services called with no provider named (RDS, Hyper-V 2016, IIS): reached, then refused.</summary>
    [Collection("TalleRex.Core.Settings")]
    public class ProviderlessServiceTests : IDisposable
    {
        private readonly HttpServer server;
        private readonly HttpClient client;

        public ProviderlessServiceTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.Web.WebServices.WebServerController).Assembly);
            var config = new HttpConfiguration { IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always };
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

        [Theory]
        [InlineData("RemoteDesktopServices/GetDomainName")]
        [InlineData("WebServer/GetSites")]
        [InlineData("VirtualizationServer2016/GetVirtualMachines")]
        public void AuthenticatedCallReachesItsServiceWhichCannotCreateAnUnnamedProvider(string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(":agent-password")));

            var response = client.SendAsync(request).Result;

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("typeName", response.Content.ReadAsStringAsync().Result);
        }
    }
}
