/*
 * Authorizes a request-access action for a linked item by reading one DocRequestAccessForItemData
 * argument, found through RequestAccessForItemDataHelperAttribute, and deriving the required
 * PeerPerm from its LinkedItemType. Once the permission passes, the item's owner is fetched
 * through the inherited lookup, which reads gallery albums directly and sends other types to
 * DocumentationAccessHelper. The owner must equal the data's SelectedUserId. The security context
 * then checks access to both the owner and the requesting user.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class AccessItemRequestAccessCheck : AccessItemsAccessBase, IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            //one argument, which is in the method that's annotated to be DocItemRequestAccessDataHelperAttribute
            DocRequestAccessForItemData requestAccessForItemData = FetchRequestAccessForItemDataParameter(context, methodInfo);
            // The argument must be fetched first, because the required permission depends on the
            // item type it carries. A missing marker or a null argument throws before any
            // permission check.
            PeerPerm requiredPermType = GetRequiredPermType(requestAccessForItemData.LinkedItemType, methodInfo);

            //validate PeerPerm
            if (!ValidatePermission(peerPerm, requiredPermType))
            {
                return false;
            }

            // Fetch item's owner information
            int ownerUserId = FetchUserIdAndIsPrivate(dbContextFactory, requestAccessForItemData.LinkedItemType, requestAccessForItemData.ItemId).Item1;

            // Rejects a request that names a different owner than the stored one. For example, an
            // item owned by user 7 with SelectedUserId 9 throws, and a missing gallery album
            // yields owner 0, which throws for any nonzero SelectedUserId.
            if (ownerUserId != requestAccessForItemData.SelectedUserId)
            {
                throw new ArgumentException($"SelectedUserId {requestAccessForItemData.SelectedUserId} does not equal item's UserId {ownerUserId}. Method '{methodInfo.Name}'");
            }

            securityContext.CheckAccessToUserId(ownerUserId);
            // The caller must reach both the owner and the requesting user, and the owner is
            // checked first.
            securityContext.CheckAccessToUserId(requestAccessForItemData.RequestAccessUserId);

            return true;
        }


        private DocRequestAccessForItemData FetchRequestAccessForItemDataParameter(ActionExecutingContext context, MethodInfo methodInfo)
        {
            var parameters = methodInfo.GetParameters();

            foreach (var parameter in parameters)
            {
                var attribute = parameter.GetCustomAttribute<RequestAccessForItemDataHelperAttribute>();
                if (attribute != null)
                {
                    if (parameter.Name == null)
                    {
                        continue;
                    }
                    var paramItem = (DocRequestAccessForItemData?)context.ActionArguments[parameter.Name];
                    if (paramItem != null)
                    {
                        return paramItem;
                    }

                    throw new ArgumentException($"Parameter '{parameter.Name}' is required but not provided in method '{methodInfo.Name}'.", parameter.Name);
                }
            }

            throw new InvalidOperationException($"Expected attribute '{nameof(RequestAccessForItemDataHelperAttribute)}' not found in method '{methodInfo.Name}'.");
        }

    }
}
