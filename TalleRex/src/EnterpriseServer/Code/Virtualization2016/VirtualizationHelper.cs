/*
 * Creates a VirtualizationServer2016 proxy and configures it through ServiceProviderProxy.Init
 * before handing it back. Both lazy controllers are forced here, and the "VpsPolicy" settings read
 * for user id 1 are passed in as a string dictionary.
 */
using System;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer.Code.Virtualization2016
{
    public static class VirtualizationHelper
    {
        public static VirtualizationServer2016 GetVirtualizationProxy(ApiEnviromentHelper apiEnviromentHelper, int serviceId, Lazy<IUserController> userController, Lazy<IServerController> serverController)
        {
            var result = new VirtualizationServer2016();
            // The policy comes from user 1 on every call, whatever serviceId is requested.
            ServiceProviderProxy.Init(apiEnviromentHelper, serverController.Value, result, serviceId,
                   userController.Value.GetUserSettingsBehalfOfUser(1, "VpsPolicy").ToStringDictionary());
            return result;
        }
    }
}
