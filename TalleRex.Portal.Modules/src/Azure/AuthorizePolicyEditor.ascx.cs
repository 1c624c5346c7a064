/*
 * Lets a portal user enter the tenant, application client ID, display name and client secret for
 * Partner Center API access, and obtain a refresh token through an OAuth2 authorization-code
 * sign-in. Clicking the request link stores the tenant, client ID, return URL and a random state
 * and nonce in session, then redirects to the Microsoft sign-in authorize endpoint. A later GET
 * carrying authCode or error makes ProcessRequest check the session id token against that nonce,
 * exchange the code, store the outcome in session and redirect back. On the next load the stored
 * outcome is reported, then Page_Load blanks it. BindSettings and SaveSettings move values between
 * the controls and UserSettings, using session copies when textboxes are empty.
 */
using System;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer;
using TalleRex.Extensions;
using TalleRex.Portal.Code.OAuth2;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.Azure
{
	public partial class AuthorizePolicyEditor : TalleRexControlBase, IUserSettingsEditorControl
	{
        #region Private members

	    /// <summary>
	    /// RedirectUrl replaces this localhost prefix with the current request's scheme and
	    /// authority, so only the api/AzureOAuth/ path is fixed.
	    /// </summary>
	    private string redirectUrl = "http://localhost/api/AzureOAuth/";
        /// <summary>
        /// Sent in both the authorize request and the code exchange, so the refresh token is issued
        /// for this resource.
        /// </summary>
        private string resource = "https://api.partnercenter.microsoft.com";

        private const string Oauth2Authorize = "oauth2/authorize";

        /// <summary>
        /// Outcome of a code exchange: the refresh token, and a marker that is "valid" when the id
        /// token passed validation and "invalid" when it did not.
        /// </summary>
        private const string OauthRefreshTokenSessionKey = "_OAuthRefreshToken";
        private const string OauthRefreshTokenValidSessionKey = "_OAuthRefreshTokenValid";

        public const string OauthErrorSessionKey = "_OAuthError";
        public const string OauthErrorDescriptionSessionKey = "_OAuthErrorDescription";
        public const string OauthErrorExceptionSessionKey = "_OAuthErrorException";

        /// <summary>
        /// These keys carry the sign-in request across the redirect; AppClientIdSaved, AppNameSaved
        /// and TenantIdSaved read them back when their textboxes are empty.
        /// </summary>
        public const string OauthStateSessionKey = "_OAuthState";
        public const string OauthStateErrorSessionKey = "_OAuthStateError";
        public const string OauthNonceSessionKey = "_OAuthNonce";
        public const string OauthAppClientIdSessionKey = "_OAuthAppClientId";
        public const string OauthAppNameSessionKey = "_OAuthAppDisplayName";
        public const string OauthTenantIdSessionKey = "_OAuthTenantId";

        public const string OauthAppClientSecretSessionKey = "_OAuthAppclientSecret";

        public event MessageEventHandler AuthorizeMessage;

        #endregion Private members

        #region Functions

	    protected void Page_Init(object sender, EventArgs e)
		{
			
		}

		protected void Page_Load(object sender, EventArgs e)
		{
            if (!IsPostBack)
            {
                // The option is shown only when the server reports MSOL service properties exist;
                // BindSettings and SaveSettings treat a hidden option as checked.
                divUseRefreshToken.Visible = ES.Services.MicrosoftOnline.IsExistsMsolServicesProperties();

                ViewState["ReturnURL"] = null;

                ProcessRequest();
            }

            // This runs after ProcessRequest on every load, so a stored outcome is reported once
            // and then cleared. Loads that redirect never get here, because Response.Redirect ends
            // the response; that is how results and the state and nonce survive to the next
            // request. On a postback from the request link, these keys are cleared before the
            // click handler sets a fresh state and nonce.
            Session[OauthRefreshTokenSessionKey] = "";
            Session[OauthRefreshTokenValidSessionKey] = "";
            Session[OauthErrorSessionKey] = "";
            Session[OauthErrorDescriptionSessionKey] = "";
            Session[OauthErrorExceptionSessionKey] = "";
            Session[OauthNonceSessionKey] = "";
            Session[OauthStateSessionKey] = "";
            Session[OauthStateErrorSessionKey] = "";

            txtReplyUrl.Text = RedirectUrl;
		}

        /// <summary>
        /// Stored outcomes are checked in priority order: state error, exception message, authorize
        /// error code (whose description is shown), then the refresh token result. The first one
        /// present is reported. Only when none is present are authCode and error read from the
        /// request, and that path always ends by redirecting to the stored form URL.
        /// </summary>
        private void ProcessRequest()
        {
            if (!string.IsNullOrEmpty(AuthStateErrorInSession))
            {
                ShowErrorMessage(AuthStateErrorInSession);
                return;
            }

            if (!string.IsNullOrEmpty(ExceptionMessageInSession))
            {
                ShowErrorMessage(ExceptionMessageInSession);
                return;
            }

            if (!string.IsNullOrEmpty(ErrorCodeInSession))
            {
                ShowErrorMessage(ErrorDescriptionInSession);
                return;
            }

            // A marker of "valid" puts the new token in a visible textbox so SaveSettings stores
            // it; any other marker reports AZURE_USER_MFA_REQUIRED.
            if (!string.IsNullOrEmpty(RefreshTokenInSession) || !string.IsNullOrEmpty(RefreshTokenValidationInSession))
            {
                if (RefreshTokenValidationInSession == "valid")
                {
                    txtPartnerCenterApiRefreshToken.Text = RefreshTokenInSession;
                    txtPartnerCenterApiRefreshToken.Visible = true;
                    litRefreshTokenIsCorrect.Visible = false;
                    litRefreshTokenIsFailed.Visible = false;
                    litRefreshTokenNotExists.Visible = false;
                    divRequestPartnerCenterRefreshToken.Visible = false;
                    ShowSuccessMessage("AZURE_USER_REFRESH_TOKEN");
                }
                else
                {
                    ShowErrorMessage("AZURE_USER_MFA_REQUIRED");
                }
                return;
            }


            var authCode = Request.Params["authCode"];
            var error = Request.Params["error"];

            if (!string.IsNullOrEmpty(error) || !string.IsNullOrEmpty(authCode))
            {
                
                if (!string.IsNullOrEmpty(error))
                {
                    Session[OauthErrorSessionKey] = error;
                    Session[OauthErrorDescriptionSessionKey] = Request.Params["errorDescription"];
                }
                else if (!string.IsNullOrEmpty(authCode))
                {
                    var idToken = IDTokenInSession;

                    try
                    {
                        // If validation fails, the refresh token is left empty and marked
                        // "invalid". Any exception is kept only as its message, which the next
                        // load reports before any token result.
                        if (OAuth2Utils.ValidateIdToken(idToken, TenantIdSaved, AppClientIdSaved, OauthNonceInSession))
                        {
                            //id token is valid: get access token
                            AccessToken token = OAuth2Utils.GetAccessToken(AppClientIdSaved, GetAppClientSecret(), TenantIdSaved,
                                authCode, RedirectUrl, resource);
                            Session[OauthRefreshTokenSessionKey] = token.RefreshToken;
                            Session[OauthRefreshTokenValidSessionKey] = "valid";
                        }
                        else
                        {
                            Session[OauthRefreshTokenSessionKey] = "";
                            Session[OauthRefreshTokenValidSessionKey] = "invalid";
                        }
                    }
                    catch (Exception ex)
                    {
                        Session[OauthRefreshTokenSessionKey] = "";
                        Session[OauthErrorExceptionSessionKey] = ex.Message;
                    }

                }

                Response.Redirect(AzurePolicyFormUrlInSession);
            }
        }

        /// <summary>
        /// These accessors return null for a key that was never set and an empty string for one
        /// blanked by Page_Load.
        /// </summary>
        private string IDTokenInSession
	    {
            get { return Session["_OAuthIdToken"]?.ToString(); }
        }
        private string AzurePolicyFormUrlInSession
        {
            get { return Session["_AzurePolicyFormUrl"]?.ToString(); }
        }
        private string OauthNonceInSession
        {
            get { return Session[OauthNonceSessionKey]?.ToString(); }
        }
        private string AuthStateInSession
        {
            get { return Session[OauthStateSessionKey]?.ToString(); }
        }
        private string AuthStateErrorInSession
        {
            get { return Session[OauthStateErrorSessionKey]?.ToString(); }
        }
        private string ErrorDescriptionInSession
        {
            get { return Session[OauthErrorDescriptionSessionKey]?.ToString(); }
        }
        private string ErrorCodeInSession
        {
            get { return Session[OauthErrorSessionKey]?.ToString(); }
        }
        private string ExceptionMessageInSession
        {
            get { return Session[OauthErrorExceptionSessionKey]?.ToString(); }
        }
	    private string RefreshTokenInSession
	    {
            get { return Session[OauthRefreshTokenSessionKey]?.ToString(); }
        }
        private string RefreshTokenValidationInSession
        {
            get { return Session[OauthRefreshTokenValidSessionKey]?.ToString(); }
        }

	    private void ShowErrorMessage(string message)
	    {
	        AuthorizeMessage?.Invoke(this, new MessageEventArgs() {Type = MessageBoxType.Error, Message = message});
	    }

	    private void ShowSuccessMessage(string message)
	    {
	        AuthorizeMessage?.Invoke(this, new MessageEventArgs() {Type = MessageBoxType.Information, Message = message});
	    }

        /// <summary>
        /// While the secret textbox is visible, the secret comes from the textbox or else from
        /// session. While it is hidden, the effective user's stored AzurePolicy secret is used.
        /// </summary>
        private string GetAppClientSecret()
        {
            if (txtAppClientSecret.Visible)
            {
                return AppClientSecretSaved;
            }

            UserSettings settings = ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzurePolicy");
            return settings["TalleRexApplicationClientSecret"];
        }

        /// <summary>
        /// Masking with int.MaxValue clears the sign bit, so bytes that decode to -1 become
        /// 2147483647 and every result lies in 0 to 2147483647.
        /// </summary>
        private static int GetSecureRandomNumber()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                rng.GetBytes(bytes);
                return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
            }
        }

        #endregion Functions

        #region IUserSettingsEditorControl Members

        public void BindSettings(UserSettings settings)
		{
		    // A hidden option counts as checked; otherwise bool.Parse reads the stored flag,
		    // defaulting to False when it is absent and throwing on non-boolean text.
		    chkUseRefreshToken.Checked = !divUseRefreshToken.Visible ||
		                                 bool.Parse(settings["UseRefreshTokenForApiAuth"] ?? "False");

            string refreshToken = settings["ApiAuthRefreshToken"];

            txtPartnerCenterApiRefreshToken.Visible = false;
            // Exactly one status literal becomes visible: correct or failed (by the server check)
            // when a token is stored, not-exists when none is. So the request container is always
            // shown.
            bool isRefreshTokenIsCorrect = ES.Services.MicrosoftOnline.VerifyRefreshToken();
            litRefreshTokenIsCorrect.Visible = isRefreshTokenIsCorrect && !refreshToken.IsNullOrEmpty() ;
            litRefreshTokenIsFailed.Visible = !isRefreshTokenIsCorrect && !refreshToken.IsNullOrEmpty();
            litRefreshTokenNotExists.Visible = refreshToken.IsNullOrEmpty();
            divRequestPartnerCenterRefreshToken.Visible = litRefreshTokenIsCorrect.Visible || litRefreshTokenIsFailed.Visible || litRefreshTokenNotExists.Visible;

            txtAppClientId.Text = !settings["TalleRexApplicationClientId"].IsNullOrEmpty() 
                ? settings["TalleRexApplicationClientId"] 
                : AppClientIdSaved;
            txtApplicationDisplayName.Text = !settings["MsolApplicationDisplayName"].IsNullOrEmpty()
                ? settings["MsolApplicationDisplayName"]
                : AppNameSaved;

            txtTenantId.Text = string.IsNullOrEmpty(settings["CSPartnerId"]) ? TenantIdSaved : settings["CSPartnerId"];

            // The existing secret is kept when the stored secret equals the pending one or nothing
            // is pending. With a stored secret, the checked use-existing box shows and the textbox
            // hides; with no secret at all, only the textbox shows. A pending secret that differs
            // from the stored one is shown in the textbox.
            if ((settings["TalleRexApplicationClientSecret"] ?? "") == (AppClientSecretSaved ?? "") 
                || AppClientSecretSaved.IsNullOrEmpty())
            {
                var clientSecret = !settings["TalleRexApplicationClientSecret"].IsNullOrEmpty()
                    ? settings["TalleRexApplicationClientSecret"]
                    : AppClientSecretSaved;
                chkAppClientSecretUseExisting.Visible = chkAppClientSecretUseExisting.Checked = !clientSecret.IsNullOrEmpty();
                txtAppClientSecret.Visible = clientSecret.IsNullOrEmpty();
                return;
            }
            chkAppClientSecretUseExisting.Visible = chkAppClientSecretUseExisting.Checked = false;
            txtAppClientSecret.Visible =  true;
            txtAppClientSecret.Text = AppClientSecretSaved;
		}

		/// <summary>
		/// Stored settings are read first, so fields whose editors are hidden keep their stored
		/// values rather than being blanked. Client ID, name and tenant are also copied to session
		/// for the OAuth round trip.
		/// </summary>
		public void SaveSettings(UserSettings settings)
		{
		    var serverSettings = ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzurePolicy");

            Session[OauthAppClientIdSessionKey] = settings["TalleRexApplicationClientId"] = txtAppClientId.Text;
            Session[OauthAppNameSessionKey] = settings["MsolApplicationDisplayName"] = txtApplicationDisplayName.Text;
            Session[OauthTenantIdSessionKey] = settings["CSPartnerId"] = txtTenantId.Text;
            settings["UseRefreshTokenForApiAuth"] = (!divUseRefreshToken.Visible || chkUseRefreshToken.Checked).ToString();

            if (txtPartnerCenterApiRefreshToken.Visible)
            {
                settings["ApiAuthRefreshToken"] = txtPartnerCenterApiRefreshToken.Text;
            }else{
                settings["ApiAuthRefreshToken"] = serverSettings["ApiAuthRefreshToken"];
            }

            if (txtAppClientSecret.Visible)
            {
                Session[OauthAppClientSecretSessionKey] = settings["TalleRexApplicationClientSecret"] = txtAppClientSecret.Text;
            }
            else
            {
                settings["TalleRexApplicationClientSecret"] = serverSettings["TalleRexApplicationClientSecret"];
            }

            BindSettings(settings);
		}

        #endregion

        #region View Events

	    /// <summary>
	    /// The secret is required only while its textbox is visible. The typed secret goes to
	    /// session before validity is checked.
	    /// </summary>
	    protected void lnkRequestPartnerCenterRefreshToken_OnClick(object sender, EventArgs e)
	    {
	        reqTenantId.Validate();
	        reqAppClientId.Validate();
	        if (txtAppClientSecret.Visible)
	        {
	            reqAppClientSecret.Validate();
	            Session[OauthAppClientSecretSessionKey] = txtAppClientSecret.Text;
	        }
	        if (reqTenantId.IsValid && reqAppClientId.IsValid)
	        {
                if (!txtAppClientSecret.Visible || reqAppClientSecret.IsValid)
                {
                    Session[OauthRefreshTokenSessionKey] = "";
                    Session["_AzurePolicyFormUrl"] = Request.Url.AbsoluteUri;
                    Session[OauthNonceSessionKey] = GetSecureRandomNumber();
                    Session[OauthStateSessionKey] = GetSecureRandomNumber();
                    Session[OauthTenantIdSessionKey] = txtTenantId.Text;
                    Session[OauthAppClientIdSessionKey] = txtAppClientId.Text;

                    // The request asks for both an id token and a code, posted as a form to
                    // RedirectUrl, with the stored random state and nonce.
                    Response.Redirect("https://login.microsoftonline.com/" + txtTenantId.Text + "/" + Oauth2Authorize +
                                      "?client_id=" + AppClientIdSaved + "&response_type=id_token+code" + "&redirect_uri=" + RedirectUrl +
                                      "&response_mode=form_post&scope=openid&resource=" + resource +
                                      string.Format("&state={0}", Session[OauthStateSessionKey]) +
                                      string.Format("&nonce={0}", Session[OauthNonceSessionKey]) +
                                      "&prompt=select_account");
                }
            }
	    }
        private string AppClientIdSaved
        {
            // Each of these returns a non-empty textbox value, otherwise the session copy, or null
            // when neither exists.
            get { return !string.IsNullOrEmpty(txtAppClientId.Text) ? txtAppClientId.Text : Session[OauthAppClientIdSessionKey]?.ToString(); }
        }
        
        private string AppClientSecretSaved
        {
            get { return !string.IsNullOrEmpty(txtAppClientSecret.Text) ? txtAppClientSecret.Text : Session[OauthAppClientSecretSessionKey]?.ToString(); }
        }

	    private string AppNameSaved
	    {
	        get { return !string.IsNullOrEmpty(txtApplicationDisplayName.Text) ? txtApplicationDisplayName.Text : Session[OauthAppNameSessionKey]?.ToString(); }
	    }
        private string TenantIdSaved
        {
            get { return !string.IsNullOrEmpty(txtTenantId.Text) ? txtTenantId.Text : Session[OauthTenantIdSessionKey]?.ToString(); }
        }

        private string RedirectUrl { get { return redirectUrl.Replace("http://localhost", Request.Url.Scheme + "://" + Request.Url.Authority); } }
	    #endregion

	    /// <summary>
	    /// Unchecking reveals the textbox, which switches GetAppClientSecret and SaveSettings to
	    /// the typed secret.
	    /// </summary>
	    protected void chkAppClientSecretUseExisting_OnCheckedChanged(object sender, EventArgs e)
	    {
	        txtAppClientSecret.Visible = !chkAppClientSecretUseExisting.Checked;
	    }
    }
}
