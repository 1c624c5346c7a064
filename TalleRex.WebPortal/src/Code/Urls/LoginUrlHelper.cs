/*
 * Builds the portal URLs for the login flow by passing control keys and query parameters to the
 * control's EditUrl. This covers two-factor, expired password, password restore, invitation
 * password changes, first user setup and external login. GetLoginReturnUrl decides where to go
 * after login, and the two-factor URL embeds its result as a returnurl parameter.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System;
using System.Net.Http;
using System.Web;

namespace TalleRex.WebPortal.Code.Urls
{
    public class LoginUrlHelper : UrlHelper
    {
        public LoginUrlHelper(PortalControlBase controlBase) : base(controlBase)
        {
        }

        public string GetTwoFactorUrl(int loggedUserId)
        {
            // The return URL is URL-encoded so that its own ? and & characters stay inside the
            // single returnurl value.
            return _controlBase.EditUrl("UserID", loggedUserId.ToString(), "two_factor", $"returnurl={HttpUtility.UrlEncode(GetLoginReturnUrl())}");

        }

        public string GetPeerExpiredPasswordUrl(int loggedUserId)
        {
            return _controlBase.EditUrl("UserID", loggedUserId.ToString(), "change_password", "peerexpiredpassword=true");
        }

        public string GetRestorePasswordChangeUrl()
        {
            return _controlBase.EditUrl("restore_password_change");
        }

        public string GetPeerInvitationPasswordChangeUrl()
        {
            // Every "~" is removed from the page URL, not only a leading one, and the result is
            // placed in returnurl without URL encoding.
            return _controlBase.EditUrl("peer_invitation_password_change", $"returnurl={PortalUtils.NavigatePageURL("LoggedUserDetails").Replace("~","")}");
        }

        public string GetUserInvitationPasswordChangeUrl()
        {
            return _controlBase.EditUrl("user_invitation_password_change", $"returnurl={PortalUtils.NavigatePageURL("LoggedUserDetails").Replace("~", "")}");
        }

        public string GetForgetPasswordUrl()
        {
            return _controlBase.EditUrl("forgot_password");
        }

        public string GetRestorePasswordTypeUrl(string username)
        {
            return _controlBase.EditUrl("UserName", username, "restore_password_type");
        }

        public string GetRestorePasswordCodeUrl(string username, UserRestoreTypes type)
        {
            // The type is written by the enum's ToString, which gives its member name.
            return _controlBase.EditUrl("UserName", username, "restore_password_code", $"Type={type}");
        }

        public string GetFirstUserSetupUrl()
        {
            return _controlBase.EditUrl("first_user_setup");
        }

        public string GetSetupExternalLoginUrl()
        {
            return _controlBase.EditUrl("setup_external_login");
        }

        public string GetLoginReturnUrl()
        {
            string returnUrl = "";
            // The Request indexer looks the name up across the query string, form, cookies and
            // server variables.
            if (_controlBase.Request["returnurl"] != null)
            {
                returnUrl = HttpUtility.UrlDecode(_controlBase.Request["returnurl"]);
                // Any decoded value that fails IsLocalUrl is replaced by the default redirect, so
                // only local targets are returned; a missing parameter gives the same default.
                if (!PortalUtils.IsLocalUrl(returnUrl))
                    returnUrl = PortalUtils.LoginRedirectUrl;
            }
            else
            {
                returnUrl = PortalUtils.LoginRedirectUrl;
            }

            return returnUrl;
        }

        
    }
}
