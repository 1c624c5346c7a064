using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    /// <summary>
    /// Asset access by owner. Administrators pass before any lookup.
    /// </summary>
    public class CheckAccessToAssetByUser : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            //need to allow admin to access if no shared assets are found
            if (securityContext.User.IsInRole("Administrator"))
            {
                return true;
            }

            // FetchParameter is assumed to resolve the DocIdHelperAttribute argument the same way
            // the gallery check does.
            int assetId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);

            using (var dbContext = dbContextFactory.Value.Create())
            {
                //check which user owns the asset to determine if user can load them
                var assetUserId = dbContext.AssetManagerAssets
                    .Where(a => a.Id == assetId)
                    .Select(a => a.UserId)
                    .FirstOrDefault();

                //no asset found, might be a new asset
                if (assetUserId == 0)
                {
                    // FirstOrDefault gives 0 for a missing asset, so unknown ids, including new
                    // ones, are denied rather than throwing.
                    return false;
                }

                // The caller passes as the effective owner or through granted access to the owner.
                return securityContext.User.EffectiveUserId == assetUserId || securityContext.HasAccessToUserId(assetUserId);
            }
        }

    }
}
