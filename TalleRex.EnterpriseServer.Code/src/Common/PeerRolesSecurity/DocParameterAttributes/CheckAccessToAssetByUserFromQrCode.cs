/*
 * Decides whether a caller may use an asset looked up by QR code serial number. Members of the
 * Administrator role pass at once. Otherwise the serial is read from the argument tagged with
 * AssetQrCodeHelperAttribute, and the owning user of the first matching asset is fetched. Access
 * then follows ownership, through the effective user id or the security context's access to the
 * owner.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class CheckAccessToAssetByUserFromQrCode : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            //need to allow admin to access if no shared assets are found
            if (securityContext.User.IsInRole("Administrator"))
            {
                return true;
            }

            string qrCodeSerialNumber = ParametersHelper.FetchParameter<string, AssetQrCodeHelperAttribute>(context, methodInfo);
            // A null or empty serial is denied without a database query.
            if (string.IsNullOrEmpty(qrCodeSerialNumber))
            {
                return false;
            }

            using (var dbContext = dbContextFactory.Value.Create())
            {
                //check which user owns the asset to determine if user can load them
                var assetUserId = dbContext.AssetManagerAssets
                    .Where(a => string.Equals(a.QrCodeSerialNumber, qrCodeSerialNumber))
                    .Select(a => a.UserId)
                    .FirstOrDefault();

                //asset not found
                if (assetUserId == 0)
                {
                    // FirstOrDefault yields 0 when no asset matches, so an unknown serial is an
                    // error rather than a denial, unlike an empty serial.
                    throw new ArgumentException("Asset with QR Code serial number " + qrCodeSerialNumber + " does not exist.");
                }

                return securityContext.User.EffectiveUserId == assetUserId || securityContext.HasAccessToUserId(assetUserId);
            }
        }

    }
}
