using System;
using System.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers;

namespace TalleRex.Base.BaseProxy.Configuration
{
    /// <summary>
    /// Where a proxy sends its requests and how it signs in.
    /// </summary>
    public interface IServiceProxyConfiguration
    {
        string Username { get; }
        string Password { get; }
        TimeSpan Timeout { get; }
        string ServerUrl { get; }
        void Configure(ServiceProxy proxy);
    }

    /// <summary>
    /// A proxy configuration for a managed server, with the settings each call carries.
    /// </summary>
    public interface IRemoteServerProxyConfiguration : IServiceProxyConfiguration
    {
        ServiceProviderSettingsSoapHeader Settings { get; }
        RemoteServerSettings ServerSettings { get; }
        ServiceProviderSettings ProviderSettings { get; }
    }

    /// <summary>
    /// Applies a proxy's configuration to it: address, credentials, timeout and, for a managed
    /// server, the settings sent with each call.
    /// </summary>
    public static class ServerProxyConfigurator
    {
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The server settings followed by the provider settings; null parts are left out.
        /// </summary>
        public static ServiceProviderSettingsSoapHeader Settings(IRemoteServerProxyConfiguration configuration)
        {
            var server = configuration.ServerSettings?.ToSettings() ?? new string[0];
            var provider = configuration.ProviderSettings?.ToSettings() ?? new string[0];
            return new ServiceProviderSettingsSoapHeader { Settings = server.Concat(provider).Distinct().ToArray() };
        }

        public static void Configure(ServiceProxy proxy)
        {
            var configuration = proxy.Configuration;
            if (configuration == null)
                return;

            if (!string.IsNullOrEmpty(configuration.ServerUrl))
                proxy.EnviromentHelper = new ApiEnviromentHelper(configuration.ServerUrl);
            proxy.Username = configuration.Username;
            proxy.Password = configuration.Password;
            if (configuration.Timeout > TimeSpan.Zero)
                proxy.Timeout = configuration.Timeout;
            if (configuration is IRemoteServerProxyConfiguration remote)
                proxy.Settings = remote.Settings?.Settings;
        }
    }
}
