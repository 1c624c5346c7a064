/*
 * Checks access to the server whose int id comes from the action parameter marked with
 * ServerIdHelperAttribute.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class CheckAccessToServerByUser : IParametersAccess
{
    public bool HasAccess(
        PeerPerm peerPerm,
        ActionExecutingContext context,
        MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory,
        SecurityContext securityContext,
        RoleAccessType accessType)
    {
        // peerPerm is not included in required perms!

        var serverId = ParametersHelper.FetchParameter<int, ServerIdHelperAttribute>(context, methodInfo);

        // True is returned whenever CheckAccessToServer returns without throwing. Exceptions from
        // it, or from reading the id, propagate to the caller.
        securityContext.CheckAccessToServer(serverId);

        return true;
    }
}
