/*
 * Authorizes viewing a linked item whose id and type come from FetchLinkedItemParameters. The type
 * picks the required PeerPerm, and the owner found by the inherited lookup decides the outcome
 * through the security context.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class AccessItemViewAccessCheck : AccessItemsAccessBase, IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            (int linkedItemId, LinkedItemType linkedItemType) = FetchLinkedItemParameters(context, methodInfo);
            PeerPerm requiredPermType = GetRequiredPermType(linkedItemType, methodInfo);

            //validate PeerPerm
            if (!ValidatePermission(peerPerm, requiredPermType))
            {
                return false;
            }

            // Fetch item's owner information
            int ownerUserId = FetchUserIdAndIsPrivate(dbContextFactory, linkedItemType, linkedItemId).Item1;

            //an item without owner is only accessible when it is new or for administrators
            if (ownerUserId == 0)
            {
                // For example, id 0 or -1 counts as a new item and is allowed, while id 42 with no
                // owner is allowed only for administrators. Owned items fall through to the owner
                // check below.
                return linkedItemId <= 0 || securityContext.IsAdministrator;
            }

            securityContext.CheckAccessToUserId(ownerUserId);

            return true;
        }
    }
}
