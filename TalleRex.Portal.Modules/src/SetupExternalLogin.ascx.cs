/*
 * Lets a signed-in user link a Microsoft external login to their portal account. The sign-in link
 * is shown only when that login type is enabled for the portal. Clicking it starts an external
 * challenge whose callback associates the returned identity with the logged-in user, then
 * redirects to the login return URL or, on failure, back to this page. A failure is kept in
 * session, shown by Page_Load on the next request, then removed.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal
{
    public class SetupExternalLogin : TalleRexModuleBase
    {
        /// <summary>
        /// Session key that carries an association error from the challenge callback to the next
        /// load of this page.
        /// </summary>
        private const string SessionExternalLoginException = "SetupExternalLogin_SessionExternalLoginException";

        protected Panel Panel;
        protected HtmlAnchor lnkSingInWithMicrosoft;
        protected Button btnCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lnkSingInWithMicrosoft.Visible = ExternalLoginAuthManager.ExternalLoginEnabled(ExternalLoginType.Microsoft, ExternalLoginDest.Portal);
            }

            // Checked on every request and cleared after display, so each error is shown once.
            if (Session[SessionExternalLoginException] != null)
            {
                ShowErrorMessage("REQUEST_COMPLETE", Session[SessionExternalLoginException] as Exception);
                Session[SessionExternalLoginException] = null;
            }
        }

        protected void lnkSingInWithMicrosoft_OnClick(object sender, EventArgs e)
        {
            ExternalLogin(ExternalLoginType.Microsoft);
        }

        private void ExternalLogin(ExternalLoginType type)
        {
            // Both URLs are computed here and captured by the callback, which uses
            // HttpContext.Current for session and response instead of this control's own.
            var returnUrl = new LoginUrlHelper(this).GetLoginReturnUrl();
            var currentUrl = new LoginUrlHelper(this).GetSetupExternalLoginUrl();

            ExternalLoginAuthManager.ExternalLoginChallange(type, ExternalLoginDest.Portal, identity =>
            {
                var context = HttpContext.Current;

                string redirectTo;
                try
                {
                    // The identity function is called here, so an exception from it or from the
                    // association stores the error and redirects back to this page.
                    ES.Services.Users.AssociateExternalLogin(type, PanelSecurity.LoggedUserId, identity());
                    redirectTo = returnUrl;
                }
                catch (Exception ex)
                {
                    context.Session[SessionExternalLoginException] = ex;
                    redirectTo = currentUrl;
                }

                context.Response.Redirect(redirectTo);
            });
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel signs the user out before returning to the login URL.
            PortalUtils.UserSignOut();
            Response.Redirect(new LoginUrlHelper(this).GetLoginReturnUrl());
        }
    }
}
