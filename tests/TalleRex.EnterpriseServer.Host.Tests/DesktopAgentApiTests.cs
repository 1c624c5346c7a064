using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Moq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Users;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The desktop agent's api/v2 routes (DesktopAgentApiController) through TalleRex.EnterpriseServer's Startup, against the calls the
    /// agent's own code makes.
    /// </summary>
    public class DesktopAgentApiTests
    {
        static async Task<IHost> StartAsync(Action<IServiceCollection> testServices = null)
        {
            var root = Path.Combine(Path.GetTempPath(), "es-agent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            return await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseEnvironment("Production").UseStartup<Startup>()
                .ConfigureTestServices(testServices ?? (_ => { }))).StartAsync();
        }

        [Fact]
        public async Task EachApiV2RouteTheAgentsCodeNamesIsMapped()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "TalleRex.slnx")))
                root = root.Parent;
            // The desktop agent's folders (README: TalleRex.Desktop.Agent.Service with TalleRex.Desktop.Agent.Common.Service, TalleRex.Desktop.Agent.Common.User, TalleRex.Desktop.Agent.Common and its programs).
            var named = new[] { "ApplicationsUpdater", "Communication", "Common", "EmailX64", "Configuration", "EmailX86",
                    "Common.Service", "Common.User", "Service", "UserMigrator", "WindowsUpdate" }
                .Select(name => new DirectoryInfo(Path.Combine(root.FullName, "TalleRex.Desktop.Agent." + name)))
                .SelectMany(d => d.EnumerateFiles("*.cs", SearchOption.AllDirectories))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f.FullName), @"/api/v2/\w+/\w+").Select(m => m.Value.TrimStart('/')))
                .Distinct().ToList();
            Assert.True(named.Count >= 28, string.Join(", ", named));

            using var host = await StartAsync();
            var mapped = host.Services.GetRequiredService<IActionDescriptorCollectionProvider>().ActionDescriptors.Items
                .Select(a => a.AttributeRouteInfo?.Template).Where(t => t != null).ToHashSet(StringComparer.OrdinalIgnoreCase);
            Assert.Empty(named.Where(route => !mapped.Contains(route)));

            // The sign-in is anonymous: the device's API key is checked (against the database, which the test host names none of).
            var signIn = await host.GetTestClient().PostAsync("/api/v2/authentication/RequestUserToken",
                new StringContent("{\"ApiKey\":\"key\",\"DeviceGuid\":\"" + Guid.NewGuid() + "\"}", Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.InternalServerError, signIn.StatusCode);
            Assert.Contains("WindowsAgentController.CheckGuidApiKeyAccessAndGetOrgItemId", await signIn.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AnAgentTokenReachesTheWindowsAgentControllerOnTheAgentsRoutesOnly()
        {
            // No SQL Server here: the JWT policy and the package owner its tokens name come from the user lookup.
            var policy = new UserSettings();
            policy[UserSettings.JWT_AUTH_POLICY_ENABLED] = "true";
            policy[UserSettings.JWT_AUTH_POLICY_SECRET_KEY] = new string('k', 40);
            var owner = new UserInfoInternal { UserId = 40, Username = "owner", RoleId = (int)UserRole.User, Status = UserStatus.Active };
            var users = new Mock<IUserController>();
            users.Setup(u => u.GetUserSettingsBehalfOfUser(1, UserSettings.JWT_AUTH_POLICY)).Returns(policy);
            users.Setup(u => u.GetUserInternally(40)).Returns(owner);
            using var host = await StartAsync(s => s.AddScoped(_ => users.Object));
            var client = host.GetTestClient();
            string Token(params Claim[] claims)
            {
                using var scope = host.Services.CreateScope();
                return scope.ServiceProvider.GetRequiredService<IJwtTokenService>().GenerateAccessToken(owner, claims);
            }
            HttpRequestMessage Call(string path, string token, string body = "") => new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json"),
                Headers = { Authorization = token == null ? null : new AuthenticationHeaderValue("Bearer", token) }
            };
            var agent = Token(new Claim(AuthController.AgentDeviceGuidClaim, Guid.NewGuid().ToString()),
                new Claim(AuthController.AgentOrgItemIdClaim, "5"), new Claim(AuthController.AgentDeviceTypeClaim, "1"));

            // The agent's token: its heartbeat registers the device it names (RegisterDevice, which reads the database).
            var beat = await client.SendAsync(Call("/api/v2/heartbeats/Heartbeat", agent, "{\"UserName\":\"ann\",\"DeviceName\":\"pc1\"}"));
            Assert.Equal(HttpStatusCode.InternalServerError, beat.StatusCode);
            Assert.Contains("WindowsAgentController.RegisterDevice", await beat.Content.ReadAsStringAsync());

            // The password filter's question, which the agent posts with its token, reaches its anonymous route.
            var filter = await client.SendAsync(Call("/esPasswordFilter/PasswordFilter", agent, "{\"Username\":\"ann\",\"Password\":\"p\",\"Key\":\"k\"}"));
            Assert.Equal(HttpStatusCode.OK, filter.StatusCode);

            // It opens none of the portal's routes, and a token naming no device opens none of the agent's.
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.SendAsync(Call("/esPackages/GetMyPackages", agent, "{\"userId\":40}"))).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await client.SendAsync(Call("/api/v2/heartbeats/Heartbeat", Token(), "{}"))).StatusCode);
        }
    }
}
