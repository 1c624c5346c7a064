/*
 * Second sign-in step for two-factor authentication. Each load redirects to the login return URL
 * if the pending two-factor state has expired, rebuilds a "TwoFactor" attempt counter, and hides
 * resend for the Google Authenticator provider. A failed verify or resend counts as an attempt,
 * sends a login-fail notice, sends one listing all names when several user names failed, and shows
 * the captcha once the counter ends. On success, the result code picks a follow-up redirect;
 * otherwise a success message is shown and a script sends the browser on.
 */
namespace TalleRex.Portal
{
    using TalleRex.EnterpriseServer.Base.Common.WebPortal;
    using TalleRex.WebPortal;
    using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
    using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
    using TalleRex.WebPortal.Code.Urls;
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public partial class TwoFactorLogin : TalleRexModuleBase
    {

        #region Properties

        public AttemptsCounter RestoreAttempts { get; set; }

        #endregion

        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (new TwoFactorAuthManager().IsTwoFactorExpired())
                {
                    LoginUrlHelper urlHelper = new LoginUrlHelper(this);
                    Response.Redirect(urlHelper.GetLoginReturnUrl());
                }

                RestoreAttempts = new AttemptsCounter("TwoFactor", Recaptcha1.Settings);
                txtTwoFactorAuth.Focus();
                // Resend is hidden when the current provider name equals the Google Authenticator
                // provider's name, and shown for any other provider.
                btnResend.Visible = PortalUtils.GetCurrentTwoFactorProvider() != new GoogleAuthenticatorTokenProvider().ProviderName;

                Recaptcha1.Visible = RestoreAttempts.IsEnded;

            }
            catch (Exception ex)
            {
                // The inner exception, when there is one, is what gets shown.
                ShowErrorMessage("USER_TWO_FACTOR_ERROR", ex.InnerException ?? ex);
            }
        }

        protected void cmdVerifycode_Click(object sender, EventArgs e)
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

                int result = PortalUtils.TwoFactorSignIn(txtTwoFactorAuth.Text, Request.UserHostAddress);
                // The user name comes from the two-factor state after the sign-in attempt, and the
                // counter and the fail notices use it.
                string userName = new TwoFactorAuthManager().GetUserName();

                if (result < 0)
                {
                    //add to login attempts count
                    RestoreAttempts.AddOne(userName);

                    Recaptcha1.Visible = RestoreAttempts.IsEnded;

                    ES.Services.Authentication.SendLoginFailEmailNotification(userName, Request.UserHostAddress);

                    //if several usernames was tried than all this usernames are sent. 
                    //(if one user just tried to login twice causing errors that also covered, as he always types same name)
                    if (RestoreAttempts.LastUsernames.Count > 1)
                    {
                        ES.Services.Authentication.SendManyUsernamesLoginFailEmailNotification(RestoreAttempts.LastUsernames.ToArray(), Request.UserHostAddress);
                    }

                    ShowResultMessage(result);
                    return;
                }

                // Non-negative results are checked in order: 103 and 105 go to the peer invitation
                // password change, 107 to external login setup, and 101 to the expired password
                // page. Any other value falls through to the success message.
                if (result == 103 || result == 105)
                {
                    Response.Redirect(new LoginUrlHelper(this).GetPeerInvitationPasswordChangeUrl());
                }
                else if (result == 107)
                {
                    Response.Redirect(new LoginUrlHelper(this).GetSetupExternalLoginUrl());
                }

                // 101 forces a password change for the signed-in user (the enterprise server sent the
                // success mail when the code completed the sign-in).
                if (result == 101)
                {
                    // Passing true ends the response, so the success message and script below are
                    // not produced for this result.
                    Response.Redirect(new LoginUrlHelper(this).GetPeerExpiredPasswordUrl(PanelSecurity.LoggedUserId), true);
                }

                // The code entry panel is hidden once sign-in has succeeded, leaving only the
                // success message and its link.
                Panel.Visible = false;

                string url = Page.ResolveClientUrl(new LoginUrlHelper(this).GetLoginReturnUrl());
                // The same resolved URL is used for the message link and, through the script
                // registered next, for an automatic move after 100 ms. JavaScriptStringEncode with
                // quotes keeps the URL a single JavaScript string literal.
                ShowSuccessMessage("TalleRex", "USER_TWO_FACTOR", url);

                // write down script
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "RedirectToPage", "setTimeout(function() { window.location = " + HttpUtility.JavaScriptStringEncode(url, true) + "; }, 100);", true);

            }
            catch (Exception ex)
            {
                Exception innerEx = ex.InnerException ?? ex;
                // A failure whose message contains "more than once" is shown as result message
                // -130 instead of the general two-factor error.
                if (innerEx.Message.Contains("more than once"))
                {
                    ShowResultMessage(-130);
                }
                else
                {
                    ShowErrorMessage("USER_TWO_FACTOR_ERROR", innerEx);
                }
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            LoginUrlHelper urlHelper = new LoginUrlHelper(this);
            Response.Redirect(urlHelper.GetLoginReturnUrl());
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

                // A failed resend counts toward the captcha limit and sends the same fail notices
                // as a wrong code.
                int result = PortalUtils.ResendCode();
                string userName = new TwoFactorAuthManager().GetUserName();
                if (result < 0)
                {
                    //add to login attempts count
                    RestoreAttempts.AddOne(userName);

                    Recaptcha1.Visible = RestoreAttempts.IsEnded;

                    ES.Services.Authentication.SendLoginFailEmailNotification(userName, Request.UserHostAddress);

                    //if several usernames was tried than all this usernames are sent. 
                    //(if one user just tried to login twice causing errors that also covered, as he always types same name)
                    if (RestoreAttempts.LastUsernames.Count > 1)
                    {
                        ES.Services.Authentication.SendManyUsernamesLoginFailEmailNotification(RestoreAttempts.LastUsernames.ToArray(), Request.UserHostAddress);
                    }

                    ShowResultMessage(result);
                    return;
                }
                ShowSuccessMessage("USER_TWO_FACTOR_RESEND");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("USER_TWO_FACTOR_ERROR", ex.InnerException ?? ex);
            }
        }

        #endregion
    }
}
