using System.Collections.Specialized;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Points a proxy of a managed server's service at that server: its address and password, the
    /// server's directory settings and, for a service, the service's stored settings (see
    /// <see cref="Proxy"/>). The environment helper is the address used when the server has none.
    /// </summary>
    public static class ServiceProviderHelper
    {
        public static void Init(ApiEnviromentHelper apiEnviromentHelper, IServerController serverController, ServiceProxy proxy,
            int serviceId, StringDictionary additionalSettings = null)
        {
            if (apiEnviromentHelper != null)
                proxy.EnviromentHelper = apiEnviromentHelper;
            proxy.Configure(Proxy.ForService(new Defer<IServerController>(() => serverController), serviceId, additionalSettings));
        }

        public static void ServerInit(ApiEnviromentHelper apiEnviromentHelper, IServerController serverController, ServiceProxy proxy,
            int serverId)
        {
            if (apiEnviromentHelper != null)
                proxy.EnviromentHelper = apiEnviromentHelper;
            proxy.Configure(Proxy.ForServer(new Defer<IServerController>(() => serverController), serverId));
        }

        public static T Setup<T>(T proxy, ApiEnviromentHelper apiEnviromentHelper, IServerController serverController, int serviceId)
            where T : ServiceProxy
        {
            Init(apiEnviromentHelper, serverController, proxy, serviceId);
            return proxy;
        }
    }
}
