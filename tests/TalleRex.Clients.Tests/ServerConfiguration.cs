using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Configuration;

namespace TalleRex.Clients.Tests
{
    /// <summary>
    /// The configuration a caller hands to ServiceProxy.New (the address and password of the
    /// called server), applied the way the enterprise server's own configuration applies it.
    /// </summary>
    internal sealed class ServerConfiguration : IServiceProxyConfiguration
    {
        public ServerConfiguration(string serverUrl, string password)
        {
            ServerUrl = serverUrl;
            Password = password;
        }

        public string Username => null;
        public string Password { get; }
        public TimeSpan Timeout => TimeSpan.FromSeconds(30);
        public string ServerUrl { get; }
        public void Configure(ServiceProxy proxy) => ServerProxyConfigurator.Configure(proxy);
    }
}
