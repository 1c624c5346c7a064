using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    /// <summary>
    /// Predecessor access honouring private visibility; only user id 1 skips the checks.
    /// </summary>
    public class CheckAccessToAssetPredecessorByUserAndIsPrivate : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            // Top-level administrator (User Id 1) automatically has access
            if (securityContext.User.UserId == 1)
            {
                return true;
            }

            int assetPredecessorId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);

            using (var dbContext = dbContextFactory.Value.Create())
            {
                //check which user owns the asset to determine if user can load them
                var item = dbContext.AssetManagerAssetPredecessors
                    .Where(a => a.Id == assetPredecessorId)
                    .Select(a => new
                    {
                        OwnerUserId = a.UserId,
                        IsPrivateVisibility = a.IsPrivate,
                        AssetId = a.AssetId
                    })
                    .FirstOrDefault();

                // If no item is found, the predecessor does not exist
                if (item == null)
                {
                    throw new ArgumentException($"Asset Predecessor with id {assetPredecessorId} does not exist.");
                }

                //now check if user has access to asset or documentations
                //either the owner or users with access to the owner are allowed to view it
                if (item.IsPrivateVisibility)
                {
                    // For private assets, but allow documentation authorizer to access
                    return securityContext.IsDocAuthorizerOrHasOpenAccess(item.OwnerUserId, LinkedItemType.Asset, item.AssetId);
                }

                return securityContext.User.EffectiveUserId == item.OwnerUserId || securityContext.HasAccessToUserId(item.OwnerUserId);
            }
        }
    }
}
