/*
 * Base for login pages. It passes credentials to the portal authentication and maps the numeric
 * result to an action. Negative results are failures: a fail-notification e-mail is requested and
 * a message is shown. Listed positive codes mark states that need another step and redirect there,
 * and any other non-negative result goes to the return URL. ClearSessionData drops the login form
 * values kept in session before some of these redirects.
 */
using System.Web;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal.Code.Framework
{
    public class TalleRexLoginModule : TalleRexModuleBase
    {
        /// <summary>
        /// Negative codes are failures returned by authentication, while the positive codes below
        /// are follow-up states.
        /// </summary>
        private const int ErrorUserAccountSuspended = -128;
        private const int ErrorUserPeerAccountSuspended = -132;
        private const int ErrorUserParentSpaceSuspended = -122;
        private const int ErrorUserNotFound = -50;
        private const int ErrorUserLoginFailed = -129;
        private const int TwoFactorRequired = 102;
        private const int ErrorUserPasswordExpired = 101;
        private const int ErrorUserPeerInvitationAccessPasswordChange = 103;
        private const int ErrorUserPeerInvitationExpiredPasswordChange = 105;
        private const int ErrorUserUserInvitationAccessPasswordChange = 108;
        private const int ErrorUserFirstLogon = 106;
        private const int ErrorUserExternalAuthNeedSetup = 107;

        /// <summary>
        /// Clears the five session keys that hold the entered login form values.
        /// </summary>
        protected void ClearSessionData()
        {
            Session["lUsername"] = null;
            Session["lPassword"] = null;
            Session["lRemember"] = null;
            Session["lLanguage"] = null;
            Session["lTheme"] = null;
        }

        /// <summary>
        /// The clearing happens before the redirect, since the redirect ends the request. The success
        /// e-mail went out from the enterprise server when the sign-in (esAuth/Login) succeeded.
        /// </summary>
        protected void RedirectAndSendEmail(string url, string userName, string ipAddress)
        {
            ClearSessionData();

            Response.Redirect(url);
        }

        protected int AuthenticateUser(string username, string password, bool rememberLogin,
            string preferredLocale, string theme, string inviteCode, string ipAddress, UserInfo externalUserInfo)
        {
            var result = PortalUtils.AuthenticateUser(username, password, ipAddress, rememberLogin,
                preferredLocale, theme, inviteCode, externalUserInfo);

            // These four failures show their own message. Any other negative code is reported as
            // the generic ErrorUserLoginFailed, so -7 shows the -129 message.
            if (result == ErrorUserAccountSuspended || result == ErrorUserPeerAccountSuspended || result == ErrorUserParentSpaceSuspended || result == ErrorUserNotFound)
            {
                ES.Services.Authentication.SendLoginFailEmailNotification(username, ipAddress);

                ShowResultMessage(result);
            }
            else if (result < 0)
            {
                ES.Services.Authentication.SendLoginFailEmailNotification(username, ipAddress);

                ShowResultMessage(ErrorUserLoginFailed);
            }
            else if (result == TwoFactorRequired)
            {
                // Session values are cleared here, for external setup, and through
                // RedirectAndSendEmail. They are not cleared before the invitation and first-logon
                // redirects.
                ClearSessionData();

                Response.Redirect(new LoginUrlHelper(this).GetTwoFactorUrl(PanelSecurity.LoggedUserId));
            }
            else if (result == ErrorUserPasswordExpired)
            {
                RedirectAndSendEmail(new LoginUrlHelper(this).GetPeerExpiredPasswordUrl(PanelSecurity.LoggedUserId), username, ipAddress);
            }
            else if (result == ErrorUserPeerInvitationAccessPasswordChange || result == ErrorUserPeerInvitationExpiredPasswordChange)
            {
                //Peer invitation
                Response.Redirect(new LoginUrlHelper(this).GetPeerInvitationPasswordChangeUrl());
            }
            else if (result == ErrorUserUserInvitationAccessPasswordChange)
            {
                //End User invitation
                Response.Redirect(new LoginUrlHelper(this).GetUserInvitationPasswordChangeUrl());
            }
            else if (result == ErrorUserFirstLogon)
            {
                //First user logon
                Response.Redirect(new LoginUrlHelper(this).GetFirstUserSetupUrl());
            }
            else if (result == ErrorUserExternalAuthNeedSetup)
            {
                //First external authentication logon
                ClearSessionData();
                Response.Redirect(new LoginUrlHelper(this).GetSetupExternalLoginUrl());
            }
            else
            {
                //Redirect to control panel and remove all session variables
                RedirectAndSendEmail(new LoginUrlHelper(this).GetLoginReturnUrl(), username, ipAddress);
            }

            // Reached only on the failure branches, because the single-argument Response.Redirect
            // ends the request by throwing ThreadAbortException.
            return result;
        }
    }
}
