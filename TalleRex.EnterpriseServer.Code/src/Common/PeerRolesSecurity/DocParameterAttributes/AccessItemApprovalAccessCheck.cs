/*
 * Decides whether the caller may approve the document an action's parameters point to. The
 * inherited helpers read the linked item id and type from the action arguments and map that type
 * and the method to a required permission. A missing peer permission refuses at once; otherwise
 * the security context's authorizer check on that document decides.
 */
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class AccessItemApprovalAccessCheck : AccessItemsAccessBase, IParametersAccess
{
    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var (linkedItemId, linkedItemType) = FetchLinkedItemParameters(context, methodInfo);
        var requiredPermType = GetRequiredPermType(linkedItemType, methodInfo);
        if (!ValidatePermission(peerPerm, requiredPermType))
        {
            return false;
        }

        return securityContext.CheckAuthorizerAccessToUserDoc(linkedItemType, linkedItemId, FetchUserIdAndIsPrivate);
    }
}
