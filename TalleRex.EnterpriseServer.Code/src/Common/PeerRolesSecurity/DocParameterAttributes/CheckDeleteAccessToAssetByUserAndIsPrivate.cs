/*
 * Checks whether the caller may delete an asset by its ID, loading only its owner and privacy
 * flag. Private assets need doc-authorizer or open access on that asset. Public ones need the
 * caller to be, or have access to, the owner.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.Linq;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class CheckDeleteAccessToAssetByUserAndIsPrivate : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        // Admin have full access
        if (securityContext.User.UserId == 1)
            return true;

        var assetId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);
        using var db = dbContextFactory.Value.Create();

        // FirstOrDefault lets a missing asset reach the null branch instead of throwing.
        var asset = db.AssetManagerAssets
            .Where(a => a.Id == assetId)
            .Select(a => new { a.UserId, a.IsPrivate })
            .FirstOrDefault();

        if (asset == null)
        {
            // If asset doesn't exist, allow deletion (it's already deleted)
            return true;
        }

        if (asset.IsPrivate)
        {
            return securityContext.IsDocAuthorizerOrHasOpenAccess(asset.UserId, Base.Documentation.TaggedItems.LinkedItemType.AssetManagerAsset, assetId);
        }

        // For example, a public asset owned by user 5 passes for effective user 5 or for anyone
        // granted access to user 5.
        return securityContext.User.EffectiveUserId == asset.UserId || securityContext.HasAccessToUserId(asset.UserId);
    }

    #endregion
}
