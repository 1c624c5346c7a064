/*
 * Checks whether the caller may update an existing asset. The stored owner and privacy flag are
 * loaded by the submitted asset's ID, and a changed owner throws. Private assets need
 * doc-authorizer or open access. Others need the caller to be, or have access to, the stored
 * owner.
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

public class CheckUpdateAccessToAssetByUserAndIsPrivate : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        // Admin have full access
        if (securityContext.User.UserId == 1)
            return true;

        var asset = ParametersHelper.FetchParameter<Base.AssetManager.AssetManagerAsset, DocIdHelperAttribute>(context, methodInfo);
        // The stored row is always loaded by asset.Id, and First throws if no asset has that ID.
        using var db = dbContextFactory.Value.Create();

        // Check if owner is being changed
        var originalAsset = db.AssetManagerAssets
            .Where(a => a.Id == asset.Id)
            .Select(a => new { a.UserId, a.IsPrivate })
            .First();

        if (originalAsset.UserId != asset.UserId)
        {
            throw new InvalidOperationException($"Asset owner cannot be changed. Original asset ID: {asset.Id}, owner: {originalAsset.UserId}. Attempted new owner: {asset.UserId}.");
        }

        // Check permission based on original asset's IsPrivate value
        if (originalAsset.IsPrivate)
        {
            return securityContext.IsDocAuthorizerOrHasOpenAccess(originalAsset.UserId, Base.Documentation.TaggedItems.LinkedItemType.AssetManagerAsset, asset.Id);
        }

        // Uses the stored owner, which equals the submitted one once the owner check above has
        // passed.
        return securityContext.User.EffectiveUserId == originalAsset.UserId || securityContext.HasAccessToUserId(originalAsset.UserId);
    }

    #endregion
}
