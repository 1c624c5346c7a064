/*
 * Page for the first setup, where the initial account (user id 1) gets a new username and
 * password. On first load it checks the caller's IP against the first-install state, shows a
 * warning and applies the first-install password policy to the password control. The submit
 * handler rejects names containing "admin", changes the credentials, resets the cache, signs in
 * with the new pair, and finally shows a success message with a timed client-side redirect. Each
 * step stops with its own message when it returns a negative result.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Portal;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Urls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
    public partial class FirstUserSetup : TalleRexModuleBase
    {
        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Response.Redirect(PortalUtils.NavigatePageURL("FirstSetup"));
                string ipAddress = null;
                if (Request.UserHostAddress != null)
                    ipAddress = Request.UserHostAddress;

                // When the portal no longer reports a first install for this IP, the user is sent
                // to the login redirect URL.
                if (!PortalUtils.IsFirstInstall(ipAddress))
                {
                    System.Web.HttpContext
                        .Current.Response.Redirect(PortalUtils.LoginRedirectUrl);
                }

                ShowWarningMessage("USER_SHOULD_ENTER_NEW_USERNAME_AND_PASSWORD");

                // The policy is fetched for user id 1 and the caller's IP, and the password
                // control is put in the "NewLoginAndPassword" validation group.
                userPassword.SetUserPolicy(ES.Services.Auth.GetFirstInstallPasswordPolicy(1, ipAddress));
                userPassword.ValidationGroup = "NewLoginAndPassword";
            }
        }

        #endregion

        #region Event Handlers

        protected void btnChangeLoginAndPassword_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;
            try
            {
                var username = txtUsername.Text.Trim();

                // The check is case-insensitive and matches anywhere, so "SiteAdmin1" becomes
                // "siteadmin1" and is refused.
                if (username.ToLower().Contains("admin"))
                {
                    ShowWarningMessage("FIRST_USER_SETUP_USERNAME_ADMIN_WORD");
                    return;
                }

                string ipAddress = null;
                if (Request.UserHostAddress != null)
                    ipAddress = Request.UserHostAddress;

                // A negative result means the change failed and the sign-in below is never tried.
                var changeResult = PortalUtils.ChangeUserFirstUsernameAndPassword(1, username, userPassword.Password, ipAddress);
                if (changeResult < 0)
                {
                    ShowErrorMessage("FIRST_USER_SETUP_CHANGE_USERNAME_AND_PASSWORD");
                    return;
                }

                // The cache is reset between the credential change and the sign-in, so the sign-in
                // runs after the reset.
                CacheHelper.Reset();

                // Signs in with the new credentials as a non-persistent login, using the "es-US"
                // culture and the "Default" theme.
                var logonResult = PortalUtils.AuthenticateUser(username, userPassword.Password, ipAddress, false, "es-US", "Default", string.Empty, null);
                if (logonResult < 0)
                {
                    ShowErrorMessage("FIRST_USER_SETUP_LOGIN");
                    return;
                }

                ShowMessageAndRedirectHome("LOGGED_USER_FIRST_CHANGE_USERNAME_AND_PASSWORD", 3000);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("FIRST_USER_SETUP_CHANGE_USERNAME_AND_PASSWORD", ex);
            }
        }

        /// <summary>
        /// Hides the form, shows a success message linking to the login return URL, and registers a
        /// script that sends the browser to that URL after messageTimeout milliseconds (3000 gives
        /// 3 seconds).
        /// </summary>
        private void ShowMessageAndRedirectHome(string messageKey, int messageTimeout)
        {
            FirstUserSetupPanel.Visible = false;
            var loginUrlHelper = new LoginUrlHelper(this);

            var url = Page.ResolveClientUrl(loginUrlHelper.GetLoginReturnUrl());
            ShowSuccessMessage("TalleRex", messageKey, url);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "RedirectToHome",
                $"setTimeout(\"window.location='{url}'\", {messageTimeout});", true);
        }
        #endregion

    }
}
