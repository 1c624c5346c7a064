/*
 * Like IParametersAccess, decides whether an executing action may proceed, but takes no peer
 * permission or role access type.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public interface IAnyRoleParametersAccess
{
    bool HasAccess(ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext);
}
