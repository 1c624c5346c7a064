/*
 * Decides whether a peer-role caller may add a tagged item to documentation. It first checks the
 * peer permission required for the linked item's type, then confirms access to the target user. It
 * throws when the linked item has a different owner, and finally defers to the security context's
 * user-document check, passing it the inherited owner lookup.
 */
#region
using System.Data;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

// ReSharper disable RedundantToStringCallForValueType

#endregion

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class TaggedItemAddAccessCheck : TaggedItemsAccessBase, IParametersAccess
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

            // A missing permission returns false instead of throwing; the user and ownership
            // checks below run only once the permission passes.
            if (!ValidatePermission(peerPerm, requiredPermType))
            {
                return false;
            }

            var userId = LinkedItemAccessBase.FetchUserIdParameter(context, methodInfo);

            // Creating documentation for another user
            securityContext.CheckAccessToUserId(userId);

            // Check that the linked item's owner matches the provided user
            var (ownerUserId, _) = FetchUserIdAndIsPrivate(dbContextFactory, linkedItemType, linkedItemId);

            // An owner of 0 skips this check. Otherwise the ids must match: owner 12 with userId
            // 15 throws instead of returning false.
            if (ownerUserId != 0 && ownerUserId != userId)
            {
                throw new InvalidConstraintException($"UserId for LinkedItem: {ownerUserId} does not match provided UserId: {userId}. Method '{methodInfo.Name}");
            }


            return securityContext.CheckAccessToUserDoc(linkedItemType, linkedItemId, FetchUserIdAndIsPrivate);
        }
    }
}
