/*
 * Fluent extensions that give a ServiceProxy-derived object the connection settings built by
 * Server.Proxy and return that same object, typed as T, so configuration can be chained onto its
 * creation. The target is named by URL and password, by server id, or by service id with optional
 * extra settings; the last two go through a lazily created server controller.
 */
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.RootServers;
using Sodium;
using System;
using System.Collections.Specialized;

namespace TalleRex.Extensions
{
    public static class ServiceProxyExtensions
    {
        public static T ForUrl<T>(this T service, string serverUrl, string serverPassword) where T : ServiceProxy
        {
            service.Configure(Server.Proxy.ForUrl(serverUrl, serverPassword));
            return service;
        }

        public static T ForServer<T>(this T service, Lazy<IServerController> serverController, int serverId) where T : ServiceProxy
        {
            service.Configure(Server.Proxy.ForServer(serverController, serverId));
            return service;
        }

        public static T ForService<T>(this T service, Lazy<IServerController> serverController, int serviceId, StringDictionary additionalSettings = null) where T : ServiceProxy
        {
            service.Configure(Server.Proxy.ForService(serverController, serviceId, additionalSettings));
            return service;
        }
    }
}
