using System;
using System.Configuration;
using System.IO;
using TalleRex.Core;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("cfg").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private TalleRexSection Open(string server)
        {
            var file = Path.Combine(dir, "web.config");
            File.WriteAllText(file, $@"<?xml version=""1.0""?>
<configuration>
  <configSections>
    <section name=""TalleRex"" type=""TalleRex.Core.TalleRexSection, TalleRex.Core"" />
  </configSections>
  <TalleRex>
    <Security RequireSSL=""true"" Password=""agent-secret"" />
    {server}
  </TalleRex>
</configuration>");
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            return (TalleRexSection)config.GetSection("TalleRex");
        }

        [Fact]
        public void TheServerReadsItsSettingsFromTheTalleRexSection()
        {
            Settings.Current = Open(@"<Server HttpsUrl=""https://agent.example:9003"" />");

            Assert.True(Settings.Security.RequireSSL);
            Assert.Equal("agent-secret", Settings.Security.Password);
            Assert.Equal("https://agent.example:9003", Settings.Server.HttpsUrl);
            Assert.True(Settings.Server.HasAnyUrl);
            Assert.Equal("", Settings.Server.ConnectionString);
        }

        [Fact]
        public void UnsafeCertificatesAreRefusedUnlessTheSectionAllowsThem()
        {
            Assert.False(Open("").Security.AllowUnsafeCertificates);
            Assert.False(new TalleRexSection().Security.AllowUnsafeCertificates);
        }

        [Fact]
        public void AUrlOfTheWrongSchemeIsRefusedWhenTheSectionIsRead()
        {
            var ex = Assert.ThrowsAny<ConfigurationErrorsException>(() => Open(@"<Server HttpsUrl=""http://agent.example:9003"" />"));

            Assert.Contains("https url", ex.ToString());
        }
    }
}
