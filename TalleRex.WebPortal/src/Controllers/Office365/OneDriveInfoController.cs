/*
 * Returns OneDrive details for a user principal name under an item id. It calls the enterprise
 * server through a configured proxy only after the two-factor check passes.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Portal;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.Office365
{
    public class OneDriveInfoController : ApiController
    {
        public OneDriveInfo Get(int id, string userPrincipalName)
        {
            var twoFactorAuthManager = new TwoFactorAuthManager();
            if (twoFactorAuthManager.IsAuthenticated())
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return service.GetOneDriveInfo(id, userPrincipalName);
            }
            // A failed two-factor check yields an empty OneDriveInfo rather than an error status.
            return new OneDriveInfo();
        }
    }
}
