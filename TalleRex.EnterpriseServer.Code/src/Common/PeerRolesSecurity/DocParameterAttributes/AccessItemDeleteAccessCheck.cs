/*
 * Guards deleting an access item. The id comes from the action parameter marked with
 * AccessItemIdHelperAttribute, and the stored item is loaded to find the document it is linked to.
 * That document's type then selects the required permission. The peer permission is checked before
 * document access, so a missing permission ends the check without consulting the security context.
 */
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class AccessItemDeleteAccessCheck : AccessItemsAccessBase, IParametersAccess
{
    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var accessItemId = FetchAccessItemIdParameter(context, methodInfo);
        var (linkedItemId, linkedItemType) = FetchLinkedItemInfo(dbContextFactory, accessItemId);
        // An id with no stored row yields (0, None), and this check lets it through rather than
        // checking it further.
        if (linkedItemId == 0 && linkedItemType == LinkedItemType.None)
        {
            return true;
        }

        var requiredPermType = GetRequiredPermType(linkedItemType, methodInfo);
        if (!ValidatePermission(peerPerm, requiredPermType))
        {
            return false;
        }

        return securityContext.CheckAccessToUserDoc(linkedItemType, linkedItemId, FetchUserIdAndIsPrivate);
    }

    private (int, LinkedItemType) FetchLinkedItemInfo(Defer<IDbContextFactory> dbContextFactory, int accessItemId)
    {
        // This context exists only for this lookup and is disposed when the method returns.
        using var db = dbContextFactory.Value.Create();
        var accessItem = db.AccessItems.Find(accessItemId);

        return accessItem == null
            ? (0, LinkedItemType.None)
            : (accessItem.LinkedItemId, (LinkedItemType)accessItem.LinkedItemType);
    }

    private int FetchAccessItemIdParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        foreach (var argument in methodInfo.GetParameters())
        {
            if (argument.GetCustomAttribute(typeof(AccessItemIdHelperAttribute)) != null && argument.Name != null)
            {
                // A null argument unboxes to an empty nullable and is rejected below; only the
                // first marked parameter is read.
                var accessItemId = (int?)context.ActionArguments[argument.Name];
                if (accessItemId.HasValue)
                {
                    return accessItemId.Value;
                }

                throw new ArgumentException("Parameter '" + argument.Name + "' is required but not provided.", argument.Name);
            }
        }

        // Reached only when no parameter of the action carries the marker.
        throw new InvalidOperationException($"Expected attribute '{nameof(AccessItemIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }
}
