/*
 * Builds the connection configuration that service proxies use to reach a remote server. ForUrl
 * sets the URL, the password and the configured request timeout. ForServer looks the server up
 * through the controller and adds its Active Directory settings. ForService resolves the service's
 * server, then adds the stored and extra provider settings and the provider identity. Each level
 * calls the one below it, so a service configuration also carries the server and URL settings, and
 * the generic overloads wrap the result in a new ServiceProxy of type T.
 */
using System;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Implements both configuration interfaces, so one instance can be passed to ServiceProxy.New
    /// or used to configure an existing proxy.
    /// </summary>
    public class Proxy : IRemoteServerProxyConfiguration, IServiceProxyConfiguration
    {
        public ServiceProviderSettingsSoapHeader Settings
        {
            // Not stored: ServerProxyConfigurator builds this value from the current instance on
            // each read.
            get { return ServerProxyConfigurator.Settings(this); }
        }

        /// <summary>
        /// Starts as an empty instance so the factory methods can assign into ServerSettings and
        /// ProviderSettings without null checks.
        /// </summary>
        public RemoteServerSettings ServerSettings { get; set; } = new RemoteServerSettings();
        public ServiceProviderSettings ProviderSettings { get; set; } = new ServiceProviderSettings();
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// JWT access token for this configuration.
        /// </summary>
        public string JwtToken { get; set; }
        public string ServerUrl { get; set; }

        public void Configure(ServiceProxy proxy)
        {
            ServerProxyConfigurator.Configure(proxy);
        }

        public static IRemoteServerProxyConfiguration ForUrl(string serverUrl, string serverPassword)
        {
            // The object initializer runs after the Timeout property's default is set, so
            // ConfigSettings.ServerRequestTimeout replaces ServerProxyConfigurator.DefaultTimeout
            // for every configuration built here.
            var settings = new Proxy
            {
                ServerUrl = serverUrl,
                Password = serverPassword,
                Timeout = ConfigSettings.ServerRequestTimeout,
            };

            return settings;
        }

        public static IRemoteServerProxyConfiguration ForServer(Defer<IServerController> serverController, int serverId)
        {
            var server = serverController.Value.GetServerByIdInternal(serverId);
            // An unknown server ID throws a plain Exception naming the ID instead of returning a
            // partly configured proxy.
            if (server == null)
            {
                throw new Exception($"Server with ID {serverId} was not found");
            }

            var proxy = ForUrl(server.ServerUrl, server.Password);

            // Server settings
            proxy.ServerSettings.ServerId = serverId;
            proxy.ServerSettings.ADEnabled = server.ADEnabled;
            proxy.ServerSettings.ADRootDomain = server.ADRootDomain;
            proxy.ServerSettings.ADDomainControllers = server.ADDomainControllers;
            proxy.ServerSettings.ADPrimaryDomainController = server.ADPrimaryDomainController;
            proxy.ServerSettings.ADSslEnabled = server.ADSslEnabled;
            // Secure is assigned first as the fallback that stays in place when the stored name
            // cannot be parsed.
            proxy.ServerSettings.ADAuthenticationType = global::System.DirectoryServices.AuthenticationTypes.Secure;

            try
            {
                // Parsing ignores case, so a stored "secure" maps to Secure. A null, empty or
                // unknown value throws, and the empty catch leaves the Secure fallback in place.
                proxy.ServerSettings.ADAuthenticationType =
                    (global::System.DirectoryServices.AuthenticationTypes)Enum.Parse(
                        typeof(global::System.DirectoryServices.AuthenticationTypes), server.ADAuthenticationType, true);
            }
            catch
            {
                /* ignore */
            }

            proxy.ServerSettings.ADUsername = server.ADUsername;
            proxy.ServerSettings.ADPassword = server.ADPassword;

            return proxy;
        }

        public static IRemoteServerProxyConfiguration ForService(
            Defer<IServerController> serverController,
            int serviceId,
            global::System.Collections.Specialized.StringDictionary additionalSettings = null)
        {
            var service = serverController.Value.GetServiceInfo(serviceId);
            if (service == null)
            {
                throw new Exception($"Service with ID {serviceId} was not found");
            }

            var proxy = ForServer(serverController, service.ServerId);

            // Stored service settings are copied first and additionalSettings second, so a
            // caller-supplied key replaces a stored value with the same key. StringDictionary keys
            // are case-insensitive and enumerate in lower case, so keys from additionalSettings
            // arrive lower-cased.
            var settings = serverController.Value.GetServiceSettings(serviceId);
            foreach (string key in settings.Keys)
            {
                proxy.ProviderSettings.Settings[key] = settings[key];
            }

            if (additionalSettings != null)
            {
                foreach (string key in additionalSettings.Keys)
                {
                    proxy.ProviderSettings.Settings[key] = additionalSettings[key];
                }
            }

            // Provider settings
            var provider = serverController.Value.GetProvider(service.ProviderId);
            // The provider comes from the service's ProviderId. Its ProviderName becomes
            // ProviderCode and its DisplayName becomes ProviderName.
            proxy.ProviderSettings.ProviderGroupID = provider.GroupId;
            proxy.ProviderSettings.ProviderCode = provider.ProviderName;
            proxy.ProviderSettings.ProviderName = provider.DisplayName;
            proxy.ProviderSettings.ProviderType = provider.ProviderType;

            return proxy;
        }

        // Set default value for  Timeout property.
        public TimeSpan Timeout { get; set; } = ServerProxyConfigurator.DefaultTimeout;

        /// <summary>
        /// When a factory is given, the client is created under the name "EsRemoteServerClient", so
        /// the factory applies whatever is registered under that name. Without a factory,
        /// ExternalHttpClient is not assigned here.
        /// </summary>
        public static T ForUrl<T>(string serverUrl, string serverPassword, IHttpClientFactory httpClientFactory = null)
            where T : ServiceProxy
        {
            var proxy = ServiceProxy.New<T>(ForUrl(serverUrl, serverPassword));

            if (httpClientFactory != null)
            {
                proxy.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return proxy;
        }

        public static T ForServer<T>(Defer<IServerController> serverController, int serverId,
            IHttpClientFactory httpClientFactory = null) where T : ServiceProxy
        {
            // Works like the URL overload, but the configuration also carries the server's Active
            // Directory settings, and an unknown serverId throws before any proxy is created.
            var proxy = ServiceProxy.New<T>(ForServer(serverController, serverId));

            if (httpClientFactory != null)
            {
                proxy.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return proxy;
        }

        public static T ForService<T>(
            Defer<IServerController> serverController,
            int serviceId,
            global::System.Collections.Specialized.StringDictionary additionalSettings = null,
            IHttpClientFactory httpClientFactory = null)
            where T : ServiceProxy
        {
            // If the service, or the server it points to, cannot be found, the method throws
            // before ServiceProxy.New runs.
            var proxy = ServiceProxy.New<T>(ForService(serverController, serviceId, additionalSettings));

            if (httpClientFactory != null)
            {
                proxy.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return proxy;
        }
    }
}
