/*
 * Takes the form post from the tenant-admin OAuth sign-in and redirects to the organization's
 * Office 365 settings page. The redirect carries either the error details or the code and original
 * state. The target page is rebuilt from the state value and also stored in session.
 */
using TalleRex.Portal;
using System;
using System.Web;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure {
    public class TenantAdminOAuthController : ApiController {

        public const string AzurePolicyFormUrlSessionKey = "_AzureSettingsFormUrl";

        [HttpPost]
        public IHttpActionResult Post() {
            var code = HttpContext.Current.Request.Form["code"];
            var state = HttpContext.Current.Request.Form["state"];

            // The state must look like "itemId.spaceId": "12.7" yields ItemID=12 and SpaceID=7. It
            // is parsed before the error check, so a null state or one with no dot throws here,
            // even on an error post.
            var itemId = state.Split('.')[0];
            var spaceId = state.Split('.')[1];

            var requestUrl = Request.RequestUri;
            var settingsAbsoluteUrl = requestUrl.Scheme + "://" + requestUrl.Authority
                + PortalUtils.NavigateURL("SpaceExchangeServer", "ExchangeServer", "organization_settings_o365_settings",
                    new[] { "ItemID=" + itemId, "SpaceID=" + spaceId }).Replace("~", "");
            HttpContext.Current.Session[AzurePolicyFormUrlSessionKey] = settingsAbsoluteUrl;

            var error = HttpContext.Current.Request.Form["error"];
            if (!string.IsNullOrEmpty(error)) {
                var errorDescription = HttpContext.Current.Request.Form["error_description"];
                return Redirect(settingsAbsoluteUrl + "&error=" + HttpUtility.UrlEncode(error) + "&errorDescription=" + HttpUtility.UrlEncode(errorDescription));
            }

            return Redirect(settingsAbsoluteUrl + "&authCode=" + HttpUtility.UrlEncode(code) + "&state=" + HttpUtility.UrlEncode(state));
        }
    }
}
