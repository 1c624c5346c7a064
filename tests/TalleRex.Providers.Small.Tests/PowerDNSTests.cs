using System;
using System.IO;
using TalleRex.Providers.DNS;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    public class PowerDNSTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("pdns").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private string WriteConf(string text)
        {
            var path = Path.Combine(dir, "pdns.conf");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void MySqlBackendIsFoundOnlyInLinesThatAreNotCommentedOut()
        {
            var provider = new PowerDNSUnix();

            Assert.True(provider.CheckConfForMySql(WriteConf("setuid=pdns\nlaunch = gmysql\n")));
            Assert.False(provider.CheckConfForMySql(WriteConf("setuid=pdns\n# old: launch=gmysql\nlaunch=bind\n")));
            Assert.False(provider.CheckConfForMySql(Path.Combine(dir, "missing.conf")));
        }

        [Fact]
        public void IsNotInstalledOnAServerWithoutPowerDNS()
        {
            Assert.False(new PowerDNSUnix().IsInstalled());
        }
    }
}
