using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Moq;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Code.Virtualization;
using TalleRex.EnterpriseServer.Controllers;
using TalleRex.Providers.Base.Common;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// POST esVirtualizationServer/GetServiceSettingsByServiceId: the service's settings leave the API masked
    /// (a secret blanked, with its ".useexisting" flag), the plain ones as they are.
    /// </summary>
    public class VirtualizationSettingsEndpointTests
    {
        [Fact]
        public async Task ServiceSettingsLeaveWithTheirSecretsBlanked()
        {
            var virtualization = new Mock<IVirtualizationServerController>();
            virtualization.Setup(v => v.GetServiceSettingsByServiceId(4)).Returns(new List<KeyValue>
            {
                new KeyValue { Key = "ServerName", Value = "hv01" },
                new KeyValue { Key = "AdminPassword", Value = "s3cret" }
            });

            var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, SignedInHandler>("Test", null);
                    services.AddAuthorization();
                    services.AddControllers().AddApplicationPart(typeof(esVirtualizationServerController).Assembly).AddNewtonsoftJson();
                    services.AddSingleton(virtualization.Object);
                })
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseAuthentication();
                    app.UseAuthorization();
                    app.UseEndpoints(e => e.MapControllers());
                })).StartAsync();

            var response = await host.GetTestClient().PostAsync("/esVirtualizationServer/GetServiceSettingsByServiceId?serviceId=4", null);
            var settings = JArray.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());

            Assert.Equal(3, settings.Count);
            Assert.Equal("hv01", (string)settings[0]["value"]);
            Assert.Equal("", (string)settings[1]["value"]);
            Assert.Equal("adminpassword.useexisting", (string)settings[2]["key"]);
            Assert.Equal("True", (string)settings[2]["value"]);
        }
    }
}
