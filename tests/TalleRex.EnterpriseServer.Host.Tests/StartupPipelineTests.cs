using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Moq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The enterprise server as Program starts it: TalleRex.EnterpriseServer's Startup with its appsettings.json, every service
    /// RegisterEsServices registers, its middleware and endpoints (no SQL Server here: no call below needs one).
    /// </summary>
    public class StartupPipelineTests
    {
        internal static async Task<IHost> StartAsync(string environment = "Production", string environmentSettings = null,
            Action<IServiceCollection> testServices = null)
        {
            var root = Path.Combine(Path.GetTempPath(), "es-startup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            if (environmentSettings != null)
                File.WriteAllText(Path.Combine(root, $"appsettings.{environment}.json"), environmentSettings);
            return await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseEnvironment(environment).UseStartup<Startup>()
                .ConfigureTestServices(testServices ?? (_ => { }))).StartAsync();
        }

        static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public async Task ServerInfoAndBothSwaggerDocumentsAnswer()
        {
            using var host = await StartAsync();
            var client = host.GetTestClient();

            var info = await client.GetAsync("/");
            Assert.Equal(HttpStatusCode.OK, info.StatusCode);
            Assert.Contains("TalleRex Enterprise Server", await info.Content.ReadAsStringAsync());

            var v2 = JObject.Parse(await client.GetStringAsync("/swagger/v2/swagger.json"));
            var automation = JObject.Parse(await client.GetStringAsync("/swagger/automation/swagger.json"));
            var v2Paths = ((JObject)v2["paths"]).Properties().Select(p => p.Name).ToList();
            Assert.Contains("/esUsers/GetUserByUsername", v2Paths);
            // A model whose policies point back at it (TeamsUserPlan) is described as one body, not walked.
            Assert.Equal("body", (string)v2["paths"]["/esMicrosoftOnlineServices/AddTeamsUserPlan"]["post"]["parameters"][0]["in"]);
            // Each endpoint belongs to exactly one of the two documents.
            Assert.Empty(((JObject)automation["paths"]).Properties().Select(p => p.Name).Intersect(v2Paths));
        }

        [Fact]
        public async Task UnauthenticatedCallsToControllersAndMcpAreRefused()
        {
            using var host = await StartAsync();
            var client = host.GetTestClient();

            var call = await client.PostAsync("/esUsers/GetUserByUsername", Json("{\"username\":\"ann\"}"));
            Assert.Equal(HttpStatusCode.Unauthorized, call.StatusCode);

            var mcp = await client.PostAsync("/mcp", Json("{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"tools/list\"}"));
            Assert.Equal(HttpStatusCode.Unauthorized, mcp.StatusCode);
            Assert.Contains("/.well-known/oauth-protected-resource", mcp.Headers.WwwAuthenticate.ToString());
        }

        [Fact]
        public async Task AnAddressPastItsPerIpWindowGets429WithRetryAfter()
        {
            using var host = await StartAsync("RateLimited",
                "{\"RateLimiting\":{\"PerIp\":{\"PermitLimit\":1,\"WindowSeconds\":60,\"QueueLimit\":0},\"RetryAfterSeconds\":7}}");
            var client = host.GetTestClient();

            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/")).StatusCode);
            var refused = await client.GetAsync("/");
            Assert.Equal((HttpStatusCode)429, refused.StatusCode);
            Assert.True(refused.Headers.Contains("Retry-After"));
            Assert.Contains("RateLimitExceeded", await refused.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ASignedInCallReachesTheControllersLogicAndTheConfiguredDatabaseAndTheMcpToolList()
        {
            // The credential check is the one call answered here without SQL Server: the user lookup stands in for it.
            var users = new Mock<IUserController>();
            users.Setup(u => u.GetUserByUsernamePassword("ann", "secret", It.IsAny<string>()))
                .Returns(new UserInfo { UserId = 40, Username = "ann", RoleId = (int)UserRole.Administrator, Status = UserStatus.Active });
            using var host = await StartAsync(testServices: s => s.AddScoped(_ => users.Object));
            var client = host.GetTestClient();
            HttpRequestMessage Call(string credentials) => new HttpRequestMessage(HttpMethod.Post, "/esPackages/GetMyPackages")
            {
                Content = Json("{\"userId\":40}"),
                Headers = { Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials))) }
            };

            Assert.Equal(HttpStatusCode.Unauthorized, (await client.SendAsync(Call("ann:wrong"))).StatusCode);

            // Signed in, the action runs PackageController.GetMyPackages, whose data provider opens the configured connection.
            var signedIn = await client.SendAsync(Call("ann:secret"));
            Assert.Equal(HttpStatusCode.InternalServerError, signedIn.StatusCode);
            Assert.Contains("connection to SQL Server", await signedIn.Content.ReadAsStringAsync());

            // The Microsoft 365 controller is served: TalleRex.EnterpriseServer.Code's controller behind it reads the configured database as it is made.
            var microsoft365 = Call("ann:secret");
            microsoft365.RequestUri = new Uri("/esMicrosoftOnlineServices/HasMicrosoftOnlineService", UriKind.Relative);
            microsoft365.Content = Json("{\"orgItemId\":5}");
            var reached = await Assert.ThrowsAnyAsync<Exception>(() => client.SendAsync(microsoft365));
            Assert.Contains("connection to SQL Server", reached.Message);
            Assert.Contains("MicrosoftOnlineServices.MicrosoftOnlineServicesController..ctor", reached.StackTrace);

            var mcp = new HttpRequestMessage(HttpMethod.Post, "/mcp") { Content = Json("{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"tools/list\"}") };
            mcp.Headers.Authorization = Call("ann:secret").Headers.Authorization;
            mcp.Headers.Accept.ParseAdd("application/json");
            mcp.Headers.Accept.ParseAdd("text/event-stream");
            var tools = await client.SendAsync(mcp);
            // The MCP server lists the tools of both tool controllers (esBotService, esEmailTriage) to a signed-in caller.
            Assert.Equal(HttpStatusCode.OK, tools.StatusCode);
            var list = await tools.Content.ReadAsStringAsync();
            Assert.Contains("\"cynedex_get_user_permissions\"", list);
            Assert.Contains("\"cynedex_request_email_action_approval\"", list);
        }
    }
}
