/*
 * Contract for deciding whether an executing controller action may proceed under a given peer
 * permission and role access type.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

public interface IParametersAccess
{
    bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType);
}
