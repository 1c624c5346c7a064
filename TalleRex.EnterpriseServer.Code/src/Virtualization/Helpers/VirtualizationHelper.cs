/*
 * Builds a virtualization server proxy for one service. It passes ServiceProviderHelper.Init the
 * server controller, the new proxy, the service id and the VPS_POLICY settings as a string
 * dictionary.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.Virtualization.Helpers;

public static class VirtualizationHelper
{
    public static VirtualizationServerProxy GetVirtualizationProxy(ApiEnviromentHelper apiEnviromentHelper, int serviceId, Defer<IUserController> userController, Defer<IServerController> serverController)
    {
        var proxy = new VirtualizationServerProxy();
        // Both Defer values are resolved here. The settings are read on behalf of
        // SecurityContext.AdminId rather than the calling user.
        ServiceProviderHelper.Init(apiEnviromentHelper, serverController.Value, proxy, serviceId, userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.VPS_POLICY).ToStringDictionary());
        return proxy;
    }
}
