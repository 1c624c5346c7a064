using System.DirectoryServices;
using System.Linq;
using TalleRex.Providers;
using Xunit;

namespace TalleRex.Providers.Tests
{
    public class ProviderSettingsTests
    {
        [Fact]
        public void ServerAgentReadsWhatTheEnterpriseServerWroteIntoTheHeader()
        {
            var provider = new ServiceProviderSettings();
            provider.ProviderType = "TalleRex.Providers.Belnetia.Belnetia, TalleRex.Providers.Belnetia";
            provider.ProviderName = "Belnetia";
            provider.ProviderGroupID = 12;
            provider.Settings["ApiUrl"] = "https://unity.example/api?a=b";
            var server = new RemoteServerSettings();
            server.ServerId = 3;
            server.ADEnabled = true;
            server.ADAuthenticationType = AuthenticationTypes.Secure | AuthenticationTypes.Sealing;

            // The enterprise server sends both bags as one header of "name=value" lines.
            string[] header = server.ToSettings().Concat(provider.ToSettings()).ToArray();
            var agentProvider = new ServiceProviderSettings(header);
            var agentServer = new RemoteServerSettings(header);

            Assert.Equal(provider.ProviderType, agentProvider.ProviderType);
            Assert.Equal("Belnetia", agentProvider.ProviderName);
            Assert.Equal(12, agentProvider.ProviderGroupID);
            Assert.Equal("https://unity.example/api?a=b", agentProvider["ApiUrl"]);
            Assert.Equal(3, agentServer.ServerId);
            Assert.True(agentServer.ADEnabled);
            Assert.Equal(AuthenticationTypes.Secure | AuthenticationTypes.Sealing, agentServer.ADAuthenticationType);
        }

        [Fact]
        public void MissingOrMalformedEntriesGiveDefaults()
        {
            var server = new RemoteServerSettings(new[] { "no equals sign", null, "Server:ServerId=abc" });

            Assert.Equal(0, server.ServerId);
            Assert.False(server.ADEnabled);
            Assert.Equal(AuthenticationTypes.Secure, server.ADAuthenticationType);
            Assert.Null(server.ADRootDomain);
        }
    }
}
