/*
 * Grants access when the security context has access to the hosting plan whose int id is read from
 * the parameter marked with HostingPlanIdHelperAttribute.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class CheckAccessToHostingPlanByUser : IParametersAccess
{
    public bool HasAccess(
        PeerPerm peerPerm,
        ActionExecutingContext context,
        MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory,
        SecurityContext securityContext,
        RoleAccessType accessType)
    {
        // A missing, null or unconvertible id throws from ParametersHelper instead of returning
        // false.
        var id = ParametersHelper.FetchParameter<int, HostingPlanIdHelperAttribute>(context, methodInfo);

        return securityContext.HasAccessToHostingPlan(id);
    }
}
