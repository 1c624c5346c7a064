/*
 * Decides whether a peer-role caller may view a tagged item. After the permission check, it looks
 * up the linked item's owner and then either applies the no-owner rule or requires access to that
 * owner.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class TaggedItemViewAccessCheck : TaggedItemsAccessBase, IParametersAccess
    {
        public bool HasAccess(
            PeerPerm peerPerm,
            ActionExecutingContext context,
            MethodInfo methodInfo,
            Defer<IDbContextFactory> dbContextFactory,
            SecurityContext securityContext,
            RoleAccessType accessType)
        {
            var (linkedItemId, linkedItemType) = (LinkedItemAccessBase.FetchLinkedItemParameters(context, methodInfo));
            var requiredPermType = LinkedItemAccessBase.GetRequiredPermType(linkedItemType, methodInfo);

            if (!ValidatePermission(peerPerm, requiredPermType))
            {
                return false;
            }

            var (ownerUserId, isPrivate) = FetchUserIdAndIsPrivate(dbContextFactory, linkedItemType, linkedItemId);

            // With no owner found, ids of 0 or below are allowed for anyone and a positive id only
            // for administrators; id 7 with owner 0 gives false for a non-admin.
            if (ownerUserId == 0)
            {
                return linkedItemId <= 0 || securityContext.IsAdministrator;
            }

            securityContext.CheckAccessToUserId(ownerUserId);

            return true;
        }
    }
}
