using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Moq;
using Newtonsoft.Json.Linq;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Controllers;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>Signs every request in, so the [Authorize] controllers of TalleRex.EnterpriseServer are reached.</summary>
    public class SignedInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
    {
        protected override Task<AuthenticateResult> HandleAuthenticateAsync() =>
            Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(
                new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "admin") }, "Test")), "Test")));
    }

    /// <summary>
    /// POST esConnectors/GetAvailableConnectorTypes: the registered connectors (ConnectorRegistry over the
    /// ISaaSConnector services), each with the setting and credential descriptors of its own key.
    /// </summary>
    public class ConnectorTypesEndpointTests
    {
        [Fact]
        public async Task ListsEachRegisteredConnectorWithTheDescriptorsOfItsKey()
        {
            var acme = new Mock<ISaaSConnector>();
            acme.SetupGet(c => c.Key).Returns("acme");
            acme.SetupGet(c => c.DisplayName).Returns("Acme Cloud");
            acme.SetupGet(c => c.Capabilities).Returns(ConnectorCapabilities.LicenseInventory | ConnectorCapabilities.CreateUser);
            var registry = new ConnectorRegistry(new[] { acme.Object });
            var connectors = new Mock<IConnectorsController>();
            connectors.Setup(c => c.GetAvailableConnectorTypes()).Returns(() => registry.Describe().ToList());
            connectors.Setup(c => c.GetSettingDescriptors("acme")).Returns(new List<ConnectorSettingDescriptorInfo> { new ConnectorSettingDescriptorInfo { Key = "region", Label = "Region" } });
            connectors.Setup(c => c.GetCredentialDescriptors("acme")).Returns(new List<ConnectorCredentialDescriptorInfo> { new ConnectorCredentialDescriptorInfo { Key = "apiKey", Label = "API key" } });

            var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services =>
                {
                    services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, SignedInHandler>("Test", null);
                    services.AddAuthorization();
                    services.AddControllers().AddApplicationPart(typeof(esConnectorsController).Assembly).AddNewtonsoftJson();
                    services.AddSingleton(connectors.Object);
                    services.AddSingleton(Mock.Of<IConnectorRecommendationService>());
                    services.AddSingleton(Mock.Of<IConnectorLifecycleService>());
                    services.AddSingleton(Mock.Of<IConnectorSyncService>());
                    services.AddSingleton(Mock.Of<IConnectorSsoService>());
                })
                .Configure(app =>
                {
                    app.UseRouting();
                    app.UseAuthentication();
                    app.UseAuthorization();
                    app.UseEndpoints(e => e.MapControllers());
                })).StartAsync();

            var response = await host.GetTestClient().PostAsync("/esConnectors/GetAvailableConnectorTypes", null);
            var type = Assert.Single(JArray.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync()));

            Assert.Equal("acme", (string)type["connectorKey"]);
            Assert.Equal((int)(ConnectorCapabilities.LicenseInventory | ConnectorCapabilities.CreateUser), (int)type["capabilities"]);
            Assert.Equal("region", (string)type["settings"][0]["key"]);
            Assert.Equal("apiKey", (string)type["credentials"][0]["key"]);
            Assert.False((bool)type["externalOrgIdSupported"]);
        }
    }
}
