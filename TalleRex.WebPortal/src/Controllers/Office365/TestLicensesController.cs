/*
 * Exposes three GET endpoints that return an account's Office 365 licences. One reads them as
 * stored locally, and two read them from the remote tenant, by account id or by user principal
 * name. Each endpoint builds its own proxy and requires both a passing two-factor check and the
 * Administrator role.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.Office365
{
    public class TestLicensesController : ApiController
    {
        [HttpGet]
        public O365UserLicense[] LocalLicenses(int itemId, int accountId)
        {
            var twoFactorAuthManager = new TwoFactorAuthManager();

            // Both conditions must hold. The two-factor check runs first, so the current user is
            // looked up only after it passes.
            if (twoFactorAuthManager.IsAuthenticated() && PortalUtils.GetCurrentUser().Role == UserRole.Administrator)
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return service.GetLocalO365UserLicenses(itemId, accountId);
            }
            // Unauthorized callers receive null instead of an authorization error, and the same
            // holds in all three endpoints.
            return null;
        }

        [HttpGet]
        public O365UserLicense[] RemoteLicenses(int itemId, int accountId)
        {
            var twoFactorAuthManager = new TwoFactorAuthManager();
            if (twoFactorAuthManager.IsAuthenticated() && PortalUtils.GetCurrentUser().Role == UserRole.Administrator)
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return service.GetRemoteO365UserLicenses(itemId, accountId);
            }
            return null;
        }

        [HttpGet]
        public O365UserLicense[] RemoteLicensesByUpn(int itemId, string upn)
        {
            var twoFactorAuthManager = new TwoFactorAuthManager();
            if (twoFactorAuthManager.IsAuthenticated() && PortalUtils.GetCurrentUser().Role == UserRole.Administrator)
            {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // Unlike the two methods above, the account is identified by user principal name
                // instead of account id.
                return service.GetRemoteO365UserLicensesByUpn(itemId, upn);
            }
            return null;
        }
    }
}
