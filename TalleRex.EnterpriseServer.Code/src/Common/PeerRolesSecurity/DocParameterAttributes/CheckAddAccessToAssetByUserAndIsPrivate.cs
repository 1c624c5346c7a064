/*
 * Checks whether the caller may save an asset, either a new one or one that replaces an existing
 * asset. For a replacement, the stored owner and privacy flag are loaded first. A changed owner
 * throws, and a private original is judged by doc-authorizer or open-access rules on the original
 * ID. In every other case, access depends on whether the caller is, or may act for, the asset's
 * user.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Linq;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class CheckAddAccessToAssetByUserAndIsPrivate : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        // Admin have full access
        if (securityContext.User.UserId == 1)
            return true;

        // The whole submitted asset object comes from the DocIdHelper-marked parameter, not just
        // an ID.
        var asset = ParametersHelper.FetchParameter<Base.AssetManager.AssetManagerAsset, DocIdHelperAttribute>(context, methodInfo);
        using var db = dbContextFactory.Value.Create();

        // Check if updating existing asset to ensure owner is not being changed
        if (asset.ReplaceId.HasValue)
        {
            var assetReplaceId = asset.ReplaceId.Value;
            // First throws when no asset has the replaced ID.
            var originalAsset = db.AssetManagerAssets
                .Where(a => a.Id == assetReplaceId)
                .Select(a => new { a.UserId, a.IsPrivate })
                .First();

            // For example, when replacing asset 7 stored with owner 5, submitting UserId 9 throws
            // here, while submitting 5 goes on to the privacy check.
            if (originalAsset.UserId != asset.UserId)
            {
                throw new InvalidOperationException($"Asset owner cannot be changed. Original asset ID: {assetReplaceId}, owner: {originalAsset.UserId}. Attempted new owner: {asset.UserId}.");
            }

            // Check permission based on original asset's IsPrivate value
            if (originalAsset.IsPrivate)
            {
                return securityContext.IsDocAuthorizerOrHasOpenAccess(originalAsset.UserId, Base.Documentation.TaggedItems.LinkedItemType.AssetManagerAsset, assetReplaceId);
            }
        }

        // Check permission based on new value
        return securityContext.User.EffectiveUserId == asset.UserId || securityContext.HasAccessToUserId(asset.UserId);
    }

    #endregion
}
