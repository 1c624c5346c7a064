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
    /// Asset access that also honours private visibility; only user id 1 skips the lookup, not the
    /// whole administrator role.
    /// </summary>
    public class CheckAccessToAssetByUserAndIsPrivate : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            // Top-level administrator (User Id 1) automatically has access
            if (securityContext.User.UserId == 1)
            {
                return true;
            }

            int assetId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);

            using (var dbContext = dbContextFactory.Value.Create())
            {
                //check which user owns the asset to determine if user can load them
                var item = dbContext.AssetManagerAssets
                    .Where(a => a.Id == assetId)
                    .Select(a => new
                    {
                        OwnerUserId = a.UserId,
                        IsPrivateVisibility = a.IsPrivate
                    })
                    .FirstOrDefault();

                // If no item is found, access is denied
                if (item == null)
                {
                    // Missing asset denies instead of throwing, unlike the predecessor variant.
                    return false;
                }

                //now check if user has access to asset or documentations
                //either the owner or users with access to the owner are allowed to view it
                if (item.IsPrivateVisibility)
                {
                    // For private assets, but allow documentation authorizer to access
                    return securityContext.IsDocAuthorizerOrHasOpenAccess(item.OwnerUserId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Asset, assetId);
                }

                return securityContext.User.EffectiveUserId == item.OwnerUserId || securityContext.HasAccessToUserId(item.OwnerUserId);
            }
        }
    }
}
