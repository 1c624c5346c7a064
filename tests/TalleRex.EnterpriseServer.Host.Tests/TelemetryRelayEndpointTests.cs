using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Moq;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// esTelemetryRelayController through TalleRex.EnterpriseServer's Startup: anonymous, it checks the telemetry token itself and streams
    /// the device's relay messages for a token TelemetryHubTokenService issued for that device.
    /// </summary>
    public class TelemetryRelayEndpointTests
    {
        [Fact]
        public async Task StreamDeviceRefusesAnotherDevicesTokenAndStreamsForItsOwn()
        {
            var root = Path.Combine(Path.GetTempPath(), "es-relay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            // No SQL Server here: the signing key is kept in memory, as SetSystemSettings would store it.
            SystemSettings stored = null;
            var system = new Mock<ISystemController>();
            system.Setup(s => s.GetSystemSettingsInternal("TelemetryTokenSigning", It.IsAny<bool>())).Returns(() => stored);
            system.Setup(s => s.SetSystemSettings("TelemetryTokenSigning", It.IsAny<SystemSettings>())).Callback<string, SystemSettings>((_, v) => stored = v).Returns(0);
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseEnvironment("Production").UseStartup<Startup>()
                .ConfigureTestServices(services => services.AddScoped(_ => system.Object))).StartAsync();
            var client = host.GetTestClient();
            string token;
            using (var scope = host.Services.CreateScope())
                token = scope.ServiceProvider.GetRequiredService<ITelemetryHubTokenService>().Issue("portal-session", 1).Token;

            var other = await client.PostAsync("/esTelemetryRelay/StreamDevice?deviceId=2&token=" + token, null);
            Assert.Equal(HttpStatusCode.Unauthorized, other.StatusCode);
            Assert.Contains("\"error\":\"token\"", await other.Content.ReadAsStringAsync());

            var request = new HttpRequestMessage(HttpMethod.Post, "/esTelemetryRelay/StreamDevice?deviceId=1&token=" + token);
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using var reader = new StreamReader(await response.Content.ReadAsStreamAsync());
            Assert.Contains("\"type\":\"status\"", await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(5)));
            // Status changes of the relay's consumer may come between; an idle stream pings 15 s after its last line.
            string line;
            do line = await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(20));
            while (!line.Contains("\"type\":\"ping\""));
        }
    }
}
