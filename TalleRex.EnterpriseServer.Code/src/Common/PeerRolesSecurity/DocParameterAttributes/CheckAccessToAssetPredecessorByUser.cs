/*
 * Decides whether a caller may access an asset predecessor. Administrator role members pass.
 * Otherwise the predecessor id comes from the argument tagged with DocIdHelperAttribute, and the
 * predecessor's owning user is read from the database. The caller must be that user or have access
 * to them.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class CheckAccessToAssetPredecessorByUser : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            //need to allow admin to access if no shared assets are found
            if (securityContext.User.IsInRole("Administrator"))
            {
                return true;
            }

            int assetPredecessorId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);

            using (var dbContext = dbContextFactory.Value.Create())
            {
                //check which user owns the asset to determine if user can load them
                var assetPredecessorUserId = dbContext.AssetManagerAssetPredecessors
                    .Where(a => a.Id == assetPredecessorId)
                    .Select(a => a.UserId)
                    .FirstOrDefault();

                //no asset found
                if (assetPredecessorUserId == 0)
                {
                    // An owner id of 0, which FirstOrDefault returns when no predecessor has this
                    // id, is reported as an error instead of a denial.
                    throw new ArgumentException($"Asset Predecessor with id {assetPredecessorId} does not exist.");
                }

                // Matching the effective user id lets an owner pass before the broader access
                // check runs.
                return securityContext.User.EffectiveUserId == assetPredecessorUserId || securityContext.HasAccessToUserId(assetPredecessorUserId);
            }
        }

    }
}
