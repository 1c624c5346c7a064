/*
 * Decides whether a caller may request access to a gallery album. The caller's PeerPerm must
 * satisfy GalleryViewAccessRequest, and the album id is read from the action argument whose
 * parameter carries DocIdHelperAttribute. The album's owner is then looked up through the
 * inherited owner lookup, so that the security context can check access to that owner. A failed
 * permission check returns false before any argument or database work happens, while a missing
 * marker or a null id throws instead.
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

    public class AccessItemGalleryRequestAccessCheck : AccessItemsAccessBase, IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            //validate PeerPerm
            if (!ValidatePermission(peerPerm, PeerPerm.GalleryViewAccessRequest))
            {
                return false;
            }

            //search for attribute DocIdHelperAttribute and get the itemId parameter
            int itemId = FetchRequestAccessParameter(context, methodInfo);

            var linkedItemType = LinkedItemType.GalleryAlbum;

            // Fetch item's owner information
            int ownerUserId = FetchUserIdAndIsPrivate(dbContextFactory, linkedItemType, itemId).Item1;

            securityContext.CheckAccessToUserId(ownerUserId);

            return true;
        }

        private int FetchRequestAccessParameter(ActionExecutingContext context, MethodInfo methodInfo)
        {
            var parameters = methodInfo.GetParameters();

            foreach (var parameter in parameters)
            {
                var attribute = parameter.GetCustomAttribute<DocIdHelperAttribute>();
                if (attribute != null)
                {
                    // A parameter without a name cannot be looked up in ActionArguments, so the
                    // search moves on to the later parameters.
                    if (parameter.Name == null)
                    {
                        continue;
                    }
                    //Id is nullable and could be null
                    int? paramId = (int?)context.ActionArguments[parameter.Name];
                    if (paramId == null)
                    {
                        throw new ArgumentException($"Parameter '{parameter.Name}' is required but not provided in method '{methodInfo.Name}'.", parameter.Name);
                    }
                    return paramId.Value;
                }
            }

            throw new InvalidOperationException($"Expected attribute '{nameof(DocIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
        }
    }
}
