/*
 * Renders the reCAPTCHA widget and verifies the user's response, using settings fetched once from
 * the authentication service. Page_Load renders nothing when the captcha is disabled and warns
 * when a key is missing. Result treats a disabled or unconfigured captcha as passed and any
 * exception as UnknownError.
 */
namespace TalleRex.Portal
{
    using System;

    using TalleRex.EnterpriseServer;
    using TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha;

    public partial class Recaptcha : TalleRexControlBase
    {
        private RecaptchaSettings _settings;

        /// <summary>
        /// Fetched on first access and cached in the field for the life of this control instance.
        /// </summary>
        public RecaptchaSettings Settings => this._settings ?? (this._settings = ES.Services.Authentication.GetRecaptchaSettings());

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!this.Settings.Enable)
                {
                    return;
                }

                // A missing key only raises a warning; the widget is still built below with
                // whatever public key is stored.
                if (string.IsNullOrWhiteSpace(this.Settings.PrivateKey) || string.IsNullOrWhiteSpace(this.Settings.PublicKey))
                {
                    this.MessageBox.ShowWarningMessage("RECAPTCHA_NOT_SET");
                }

                var recaptchaScript = new RecaptchaHtml(this.Settings.PublicKey).ToString();

                this.divRecaptcha.InnerHtml = recaptchaScript;
            }
            catch (Exception ex)
	        {
                this.MessageBox.ShowErrorMessage(string.Empty, ex);
	        }
        }

        public RecaptchaVerificationResult Result()
        {
            try
            {
                // A disabled captcha or a missing key returns Success, so verification is skipped
                // rather than failed.
                if (!this.Settings.Enable || string.IsNullOrWhiteSpace(this.Settings.PrivateKey) || string.IsNullOrWhiteSpace(this.Settings.PublicKey))
                {
                    return RecaptchaVerificationResult.Success;
                }

                var recaptchaVerification = new RecaptchaVerification(this.Settings.PrivateKey);

                return recaptchaVerification.VerifyRecpatchaResponse();
            }
            catch (Exception ex)
            {
                this.MessageBox.ShowErrorMessage(string.Empty, ex);

                // Any exception is shown in the message box and reported as UnknownError.
                return RecaptchaVerificationResult.UnknownError;
            }
        }
    }
}
