/*
 * Second step of password restore: the user enters the code they were sent, and the enterprise
 * server checks it against the user name from the request. On success, the user name and the
 * server's new code go into 30-minute HttpOnly cookies, and the user is redirected to the change
 * step. Failed checks and failed resends add to an attempt counter rebuilt on every load. Once the
 * counter reports IsEnded, the captcha is shown and must pass before either button calls the
 * server again.
 */
namespace TalleRex.Portal
{
    using TalleRex.EnterpriseServer;
    using TalleRex.EnterpriseServer.Base.Common.WebPortal;
    using TalleRex.WebPortal;
    using TalleRex.WebPortal.Code.Urls;
    using System;
    using System.Web;

    public partial class LoginRestorePasswordCode : TalleRexModuleBase
    {
        #region Properties

        /// <summary>
        /// Created in Page_Load under the key "Restore" with the captcha settings, so the click
        /// handlers, which run after Page_Load, find it set.
        /// </summary>
        public AttemptsCounter RestoreAttempts { get; set; }

        #endregion

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            RestoreAttempts = new AttemptsCounter("Restore", Recaptcha1.Settings);
            if (!IsPostBack)
            {
                txtCode.Focus();
            }

            Recaptcha1.Visible = RestoreAttempts.IsEnded;
        }

        // ----------
        // Properties
        // ----------
        protected string UserName
        {
            // The Request indexer looks in the query string, form, cookies and server variables,
            // and gives null when the value is absent; that null is passed as is to the server
            // calls.
            get { return Request["UserName"]; }
        }

        protected UserRestoreTypes Type
        {
            // Parsed case-insensitively; a missing value or one that is not a UserRestoreTypes
            // name makes Enum.Parse throw, and btnResend_Click turns that into its error message.
            get { return (UserRestoreTypes)Enum.Parse(typeof(UserRestoreTypes), Request["Type"], true); }
        }

        protected void btnVerifyCode_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                if (RestoreAttempts.IsEnded && Recaptcha1.Result() != TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha.RecaptchaVerificationResult.Captcha_Valid)
                {
                    ShowErrorMessage("RECAPTCHA_WRONG");
                    return;
                }

                // Wrong codes count against the attempt limit, so repeated guessing soon needs the
                // captcha.
                // A valid code is replaced by the new one the server hands back, which the change
                // step then carries.
                var verified = ES.Services.Authentication.VerifyRestoreCode(this.UserName, txtCode.Text, Request.UserHostAddress);
                // A null reply and a reply with IsValid false both map to the wrong-or-expired
                // code error, so the branch below handles them alike.
                int result = verified != null && verified.IsValid ? 0 : TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE;
                if (result < 0)
                {
                    //add to login attempts count
                    RestoreAttempts.AddOne(this.UserName);

                    Recaptcha1.Visible = RestoreAttempts.IsEnded;

                    ShowResultMessage(result);
                    return;
                }

                // save code in cookies to get rid of wrong code fail after password is changed
                HttpCookie UserNameCookie = new HttpCookie("ForgetPasswordName", this.UserName);
                UserNameCookie.Expires = DateTime.Now.AddMinutes(30);
                UserNameCookie.HttpOnly = true;
                HttpContext.Current.Response.Cookies.Add(UserNameCookie);

                // verified is non-null here, because a null reply took the failure branch above.
                HttpCookie passwordKey = new HttpCookie("ForgetPasswordCode", verified.NewCode);
                passwordKey.Expires = DateTime.Now.AddMinutes(30);
                passwordKey.HttpOnly = true;
                HttpContext.Current.Response.Cookies.Add(passwordKey);

                LoginUrlHelper urlHelper = new LoginUrlHelper(this);
                Response.Redirect(urlHelper.GetRestorePasswordChangeUrl());

            }
            catch (Exception ex)
            {
                ShowErrorMessage("PASSWORD_RESTORE_CODE_VERIFY", ex);
            }
        }

        protected void btnResend_Click(object sender, EventArgs e)
        {
            try
            {
                if (RestoreAttempts.IsEnded && Recaptcha1.Result() != TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha.RecaptchaVerificationResult.Captcha_Valid)
                {
                    ShowErrorMessage("RECAPTCHA_WRONG");
                    return;
                }

                // Resends by the channel the Type value names; a negative result counts as a
                // failed attempt, just like a wrong code.
                int result = ES.Services.Authentication.SendPasswordReminder(this.UserName, Request.UserHostAddress, this.Type);
                if (result < 0)
                {
                    //add to login attempts count
                    RestoreAttempts.AddOne(this.UserName);

                    Recaptcha1.Visible = RestoreAttempts.IsEnded;

                    ShowResultMessage(result);
                    return;
                }

                ShowSuccessMessage("PASSWORD_RESTORE_CODE_SENT");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PASSWORD_RESTORE_CODE_SENT", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            LoginUrlHelper urlHelper = new LoginUrlHelper(this);
            // Cancel goes back to the restore type choice for the same user name.
            Response.Redirect(urlHelper.GetRestorePasswordTypeUrl(UserName));
        }

        #endregion
    }
}
