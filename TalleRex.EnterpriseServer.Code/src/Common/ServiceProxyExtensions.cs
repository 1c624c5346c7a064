using System.Collections.Specialized;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Extension methods for configuring proxies
    /// </summary>
    public static class ServiceProxyExtensions
    {
        /// <summary>
        /// Configures this proxy for the given URL
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="serverUrl"></param>
        /// <param name="serverPassword"></param>
        /// <param name="httpClientFactory">Optional factory to register a managed HttpClient for this proxy</param>
        /// <returns></returns>
        public static T ForUrl<T>(this T service, string serverUrl, string serverPassword, IHttpClientFactory httpClientFactory = null)
            where T : ServiceProxy
        {
            // Configures an existing proxy in place and returns it for chaining. Lookups and
            // not-found exceptions are those of the matching Proxy method.
            service.Configure(Proxy.ForUrl(serverUrl, serverPassword));

            if (httpClientFactory != null)
            {
                // The named client is only attached when a factory is supplied. All three
                // extensions use the same name, so one registration covers them.
                service.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return service;
        }

        /// <summary>
        /// Configures this proxy for the server
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="serverController"></param>
        /// <param name="serverId"></param>
        /// <param name="httpClientFactory">Optional factory to register a managed HttpClient for this proxy</param>
        /// <returns></returns>
        public static T ForServer<T>(this T service, Defer<IServerController> serverController, int serverId,
            IHttpClientFactory httpClientFactory = null) where T : ServiceProxy
        {
            // Throws if the server ID is unknown, because Proxy.ForServer does.
            service.Configure(Proxy.ForServer(serverController, serverId));

            if (httpClientFactory != null)
            {
                service.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return service;
        }

        /// <summary>
        /// Configures this proxy for the given service
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="serverController"></param>
        /// <param name="serviceId"></param>
        /// <param name="additionalSettings"></param>
        /// <param name="httpClientFactory">Optional factory to register a managed HttpClient for this proxy</param>
        /// <returns></returns>
        public static T ForService<T>(
            this T service,
            Defer<IServerController> serverController,
            int serviceId,
            StringDictionary additionalSettings = null,
            IHttpClientFactory httpClientFactory = null)
            where T : ServiceProxy
        {
            // Service settings, then additionalSettings, then provider details are applied, so
            // later values win on a duplicate key.
            service.Configure(Proxy.ForService(serverController, serviceId, additionalSettings));

            if (httpClientFactory != null)
            {
                service.ExternalHttpClient = httpClientFactory.CreateClient("EsRemoteServerClient");
            }

            return service;
        }
    }
}
