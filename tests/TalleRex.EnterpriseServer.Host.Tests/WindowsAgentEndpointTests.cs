using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// esWindowsAgentController through TalleRex.EnterpriseServer's Startup: the class's [Authorize] (in esWindowsAgentController.cs) covers
    /// the actions of its other parts, while the two redeem actions marked anonymous reach WindowsAgentController.
    /// </summary>
    public class WindowsAgentEndpointTests
    {
        [Fact]
        public async Task PartActionsNeedSignInWhileTheAnonymousRedeemReachesTheController()
        {
            var root = Path.Combine(Path.GetTempPath(), "es-wa-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseEnvironment("Production").UseStartup<Startup>()).StartAsync();
            var client = host.GetTestClient();
            StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

            // An action of esWindowsAgentController.DeviceCommandsAndRemoteAd.cs, which holds no [Authorize] of its own.
            var part = await client.PostAsync("/esWindowsAgent/GetHeartbeatCommandFlagByGuid", Json("{}"));
            Assert.Equal(HttpStatusCode.Unauthorized, part.StatusCode);

            // An unknown link code: the public link service answers Invalid (no SQL Server here either).
            var redeem = await client.PostAsync("/esWindowsAgent/RedeemDiagnosticBundlePublicLink",
                Json("{\"linkCode\":\"no-such-code\",\"ipAddress\":\"127.0.0.1\"}"));
            Assert.Equal(HttpStatusCode.OK, redeem.StatusCode);
            Assert.Contains("Invalid", await redeem.Content.ReadAsStringAsync());
        }
    }
}
