/*
 * Takes a form-posted OAuth response and sends the browser back to the Azure policy settings page
 * with the result added as query parameters. The absolute page URL is kept in session first. An
 * error response short-circuits. A successful response keeps the id_token in session, and only the
 * code and state go into the redirect URL.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure {
    public class AzureOAuthController : ApiController {

        public const string AzurePolicyFormUrlSessionKey = "_AzurePolicyFormUrl";
        public const string OauthIdTokenSessionKey = "_OAuthIdToken";

        [HttpPost]
        public IHttpActionResult Post() {
            var requestUrl = Request.RequestUri;
            // Scheme and authority come from the incoming request, and the portal path is appended
            // with its "~" removed. All later parameters are joined to this URL with "&".
            var policyAbsoluteUrl = requestUrl.Scheme + "://" + requestUrl.Authority
                + PortalUtils.NavigateURL("UserAccountPolicySettings", "UserAccountPolicySettings", "edit_settings",
                    new[] { "SettingsControl=SettingsAzurePolicy", "SettingsName=AzurePolicy", "UserID=1" }).Replace("~", "");
            HttpContext.Current.Session[AzurePolicyFormUrlSessionKey] = policyAbsoluteUrl;

            var error = HttpContext.Current.Request.Form["error"];
            // When error is present, code, state and id_token are never read, and the token
            // session entry keeps whatever value it had before.
            if (!string.IsNullOrEmpty(error)) {
                var errorDescription = HttpContext.Current.Request.Form["error_description"];
                return Redirect(policyAbsoluteUrl + "&error=" + HttpUtility.UrlEncode(error) + "&errorDescription=" + HttpUtility.UrlEncode(errorDescription));
            }

            var code = HttpContext.Current.Request.Form["code"];
            var state = HttpContext.Current.Request.Form["state"];
            var idtoken = HttpContext.Current.Request.Form["id_token"];

            HttpContext.Current.Session[OauthIdTokenSessionKey] = idtoken;
            return Redirect(policyAbsoluteUrl + "&authCode=" + HttpUtility.UrlEncode(code) + "&state=" + HttpUtility.UrlEncode(state));
        }
    }
}
