/*
 * Lets a user holding a password restore code set a new password and then signs them in. The user
 * name and code come from two cookies that each handler reads afresh. The first bind checks the
 * code by asking for the password policy. The change handler sends the new password with the same
 * code and confirms it by fetching the user with that password. It then signs the user in and
 * sends the browser to the login return URL after a short delay.
 */
namespace TalleRex.Portal
{
    using System;

    using TalleRex.Portal.Code.Framework;
    using TalleRex.Portal.SkinControls;
    using TalleRex.WebPortal;
    using TalleRex.WebPortal.Code.Urls;

    public partial class LoginRestorePasswordChange : TalleRexLoginModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.BindUser();
            }
            // Set on every request, postbacks included, so the password block keeps its "top"
            // position.
            this.userPassword.Position = "top";
        }

        private void BindUser()
        {
            try
            {
                //get user policy
                var policy = ES.Services.Authentication.GetPasswordPolicy(this.GetRestoreUserName(), this.GetRestoreCode(), this.Request.UserHostAddress);
                // A null policy means the name and code pair was not accepted, so the form is left
                // unbound and result code -151 is shown.
                if (policy == null)
                {
                    this.ShowResultMessage(-151); //Restore Password code is invalid
                    return;
                }
                this.lblUsername.Text = this.GetRestoreUserName();
                this.userPassword.SetUserPolicy(policy);
                this.userPassword.ValidationGroup = "NewPassword";

                this.ShowWarningMessage("USER_SHOULD_CHANGE_RESTORED_PASSWORD");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_GET_USER", ex);
            }
        }

        /// <summary>
        /// Returns null when the cookie is absent.
        /// </summary>
        public string GetRestoreUserName()
        {
            var cookie = this.Request.Cookies["ForgetPasswordName"];
            return cookie?.Value;
        }

        public string GetRestoreCode()
        {
            var cookie = this.Request.Cookies["ForgetPasswordCode"];
            return cookie?.Value;
        }

        protected void cmdChangePassword_Click(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            try
            {
                var userName = this.GetRestoreUserName();

                //change password
                var result = ES.Services.Authentication.RestorePasswordChange(
                    userName,
                    this.GetRestoreCode(),
                    this.userPassword.Password,
                    this.Request.UserHostAddress);

                // A negative result is a business code: it is shown and nothing else runs.
                if (result < 0)
                {
                    this.ShowResultMessage(result);
                    return;
                }

                // Fetching the user with the new password confirms the change; a null user becomes
                // an exception shown under "USER_CHANGE_PASSWORD".
                var user = ES.Services.Authentication.GetUserByUsernamePassword(userName, this.userPassword.Password, this.Request.UserHostAddress);
                if (user == null)
                {
                    throw new Exception("User is null");
                }

                var url = this.Page.ResolveClientUrl(new LoginUrlHelper(this).GetLoginReturnUrl());
                this.ShowSuccessMessage("TalleRex", "LOGGED_USER_CHANGE_PASSWORD", url);

                // If sign-in returns a negative code, a login-failure email is sent and the
                // browser goes straight to the login return URL.
                if (this.AuthenticateUser(userName, this.userPassword.Password, false, string.Empty, string.Empty, string.Empty, this.Request.UserHostAddress, null) < 0)
                {
                    ES.Services.Authentication.SendLoginFailEmailNotification(
                        userName,
                        this.Request.UserHostAddress);

                    this.Response.Redirect(new LoginUrlHelper(this).GetLoginReturnUrl());
                }
                this.PasswordPanel.Visible = false;

                // Redirects on the client to the same URL after 1000 ms, so the success message
                // stays visible briefly.
                this.Page.ClientScript.RegisterClientScriptBlock(
                    GetType(), "RedirectToPage", "setTimeout(\"window.location='" + url + "'\", 1000);", true);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_CHANGE_PASSWORD", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            this.RedirectBack();
        }

        /// <summary>
        /// Cancel returns to the restore-type page for the name stored in the cookie.
        /// </summary>
        private void RedirectBack()
        {
            this.Response.Redirect(new LoginUrlHelper(this).GetRestorePasswordTypeUrl(this.GetRestoreUserName()));
        }
    }
}
