/*
 * Checks whether the caller may unlink a note from another item. Access to the note is required
 * first. The linked item's ID and type are then read from their marked parameters, and only
 * password or asset targets need their own access check.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;

// ReSharper disable once CheckNamespace

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class NoteUnlinkAccessCheck : LinkedItemAccessBase, IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var noteId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);
        if (!DocumentationAccessHelper.HasAccess(securityContext, LinkedItemType.Note, noteId))
            return false;

        // Throws if either linked-item attribute is missing or its argument is null.
        var (asseetId, assetType) = FetchLinkedItemParameters(context, methodInfo);
        // For example, unlinking from a NetworkDevice passes once the note check passes, while
        // unlinking from a Password also needs access to that password.
        return assetType is not (LinkedItemType.Password or LinkedItemType.AssetManagerAsset) ||
               DocumentationAccessHelper.HasAccess(securityContext, assetType, asseetId);
    }

    /// <summary>
    /// Implements the base's owner-and-privacy lookup through DocumentationAccessHelper.
    /// </summary>
    protected override (int UserId, bool IsPrivate) FetchUserIdAndIsPrivate(Defer<IDbContextFactory> dbContextFactory, LinkedItemType linkedItemType, int linkedItemId)
    {
        return DocumentationAccessHelper.GetOwnerAndPrivacy(dbContextFactory, linkedItemType, linkedItemId);
    }

    #endregion
}
