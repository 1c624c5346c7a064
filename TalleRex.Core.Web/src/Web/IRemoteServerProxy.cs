/*
 * Configuration for a proxy to a remote server, adding the SOAP settings header, the server
 * settings and the provider settings.
 */
using TalleRex.Providers;

namespace TalleRex.Core.Web
{
    public interface IRemoteServerProxyConfiguration : IServiceProxyConfiguration
    {
        ServiceProviderSettingsSoapHeader Settings { get; }
        RemoteServerSettings ServerSettings { get; }
        ServiceProviderSettings ProviderSettings { get; }
    }
    public interface IRemoteServerProxy : IRemoteServerProxyConfiguration, IServiceProxyConfiguration
    {
        /// <summary>
        /// Hides the inherited read-only Settings and adds a setter, so the header can be replaced.
        /// </summary>
        new ServiceProviderSettingsSoapHeader Settings { get; set; }
    }
}
