/*
 * Decides whether a peer-role caller may delete a tagged item. Once the peer permission for the
 * linked item's type passes, the answer comes entirely from the security context's user-document
 * check using the inherited owner lookup. Unlike the add check, there is no target user id or
 * owner match.
 */
#region
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

#endregion

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class TaggedItemDeleteAccessCheck : TaggedItemsAccessBase, IParametersAccess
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

            // A failing permission returns false before anything is handed to the security
            // context.
            if (!ValidatePermission(peerPerm, requiredPermType))
            {
                return false;
            }

            return securityContext.CheckAccessToUserDoc(linkedItemType, linkedItemId, FetchUserIdAndIsPrivate);
        }
    }
}
