/*
 * Lets a user's two-factor provider be viewed and changed, either for an existing user or while a
 * user is being created. BindUser and BindCreationMode fill ddlProviders through FillProviders,
 * which adds a "none" entry when no provider is set. Enabling checks the choice, and
 * SetTwoFactorToUser writes the provider onto the user and validates its settings and the user's
 * fields. The caller then saves the user and rebinds. Disabling clears the provider and token.
 * Visibility depends on a portal two-factor setting, and for existing users also on role access
 * flags.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
using TwoFactorWeb;

namespace TalleRex.Portal
{
    public partial class TwoFactorAuth : TalleRexControlBase
    {
        /// <summary>
        /// Value of the dropdown entry meaning no provider; every check against the selection
        /// treats it as "nothing chosen".
        /// </summary>
        private const string NONE_PROVIDER_CODE = "NoneCode";
        private readonly TwoFactorAuthManager _authManager = new TwoFactorAuthManager();

        public void BindUser(UserInfo user)
        {
            try
            {
                // The id is kept both in a hidden field and in ViewState, and the click handlers
                // read it from ViewState.
                hdnUserId.Value = user.Id.ToString();
                UserId = user.Id;

                // When the portal two-factor setting is off the section is hidden and nothing more
                // is bound.
                if (!SetVisibility())
                {
                    return;
                }

                var currentProvider = _authManager.GetCurrentTwoFactorProvider(user);
                FillProviders(currentProvider);

                btnEnableToken.Visible = currentProvider == null;
                btnDisableToken.Visible = currentProvider != null;

                var toptGoogleAuth = new GoogleAuthenticatorTokenProvider().ProviderName;

                // The QR image is shown only when the current provider equals the Google
                // Authenticator provider's name.
                if (currentProvider == toptGoogleAuth)
                {
                    var qrLink = GoogleAuthenticatorTokenProvider.GetTokenQrLink(user);

                    litGoogleAuthImage.Text = QRHelper.QRCode(qrLink);
                    litGoogleAuthImage.Visible = true;
                }

                // Warns when an enforced policy names a required provider but the user is not yet
                // set up for two-factor.
                if (user.HasEnforcedPolicy
                    && !String.IsNullOrEmpty(ES.Services.Authentication.GetTwoFactorRequiredProvider(user.Id))
                    && !(new TwoFactorAuthManager()).IsTwoFactor(user))
                    MessageBox.ShowWarningMessage("TwoFactorIsRequired");

                RoleAccessType roleAccess = PeerRoleHelper.GetRoleAccess("TwoFactorAuth", string.Empty);
                // Flag checks: the section is hidden only when neither View nor Edit is set. With
                // View alone it stays visible but the next check disables the controls.
                if (((int)roleAccess & (int)RoleAccessType.View) != (int)RoleAccessType.View && ((int)roleAccess & (int)RoleAccessType.Edit) != (int)RoleAccessType.Edit)
                    this.secTwoFactor.Visible = panTwoFactor.Visible = false;
                // Without Edit, the dropdown and both buttons are disabled whatever FillProviders
                // or the provider state set earlier.
                if (((int)roleAccess & (int)RoleAccessType.Edit) != (int)RoleAccessType.Edit)
                    this.ddlProviders.Enabled = this.btnEnableToken.Enabled = this.btnDisableToken.Enabled = false;
            }
            catch (Exception ex)
            {
                // Any failure while binding is reported in the message box instead of being
                // thrown.
                MessageBox.ShowErrorMessage("BindUserTwoFactor", ex);
            }
        }

        private int UserId
        {
            get
            {
                return (int)ViewState["UserId"];
            }
            set
            {
                ViewState["UserId"] = value;
            }
        }

        private bool SetVisibility()
        {
            bool isTwoFactorAuthentication = PortalUtils.GetTwoFactorAuthenticationCheckbox();
            if (!isTwoFactorAuthentication)
            {
                secTwoFactor.Visible = false;
                panTwoFactor.Visible = false;
                return false;
            }
            secTwoFactor.Visible = true;
            panTwoFactor.Visible = true;
            return true;
        }

        private void FillProviders(string currentProviderCode)
        {
            // The "none" entry comes first and only when no provider is set, followed by every
            // provider ordered by key with localized text.
            ddlProviders.Items.Clear();
            if (currentProviderCode == null)
            {
                ddlProviders.Items.Add(
                    new ListItem(GetProviderLocalizedString(NONE_PROVIDER_CODE), NONE_PROVIDER_CODE));
            }

            ListItem[] items = _authManager.GetAllTwoFactorProviders()
                .OrderBy(p => p.Key)
                .Select(p => new ListItem(GetProviderLocalizedString(p.Key), p.Key))
                .ToArray();

            ddlProviders.Items.AddRange(items);
            // Selects the current provider or the "none" entry. The dropdown is enabled only when
            // no provider is set, so a provider has to be disabled before another is picked.
            ddlProviders.SelectedValue = currentProviderCode ?? NONE_PROVIDER_CODE;
            ddlProviders.Enabled = currentProviderCode == null;
        }

        public void BindCreationMode()
        {
            if (!SetVisibility())
            {
                return;
            }

            // Preselects the provider that is required for the selected user, if any, and then
            // enables the dropdown whatever FillProviders set.
            var userRequired = ES.Services.Authentication.GetTwoFactorRequiredProvider(PanelSecurity.SelectedUserId);
            FillProviders(string.IsNullOrEmpty(userRequired) ? null : userRequired);
            ddlProviders.Enabled = true;
            // Both buttons are hidden because during creation the provider is applied through
            // SetTwoFactorToUserCreationMode.
            btnEnableToken.Visible = btnDisableToken.Visible = false;
        }

        private static string GetProviderLocalizedString(string text)
        {
            // Builds the resource key from the code; the "none" entry, for example, looks up
            // "TwoFactor.NoneCode".
            return PortalUtils.GetSharedLocalizedString("TalleRex", "TwoFactor." + text);
        }

        protected void btnEnableToken_Click(object sender, EventArgs e)
        {
            try
            {
                string provderCode = ddlProviders.SelectedValue;
                // Rejects the "none" entry and any value that is not a known provider key before
                // loading the user.
                if (provderCode == NONE_PROVIDER_CODE || !_authManager.GetAllTwoFactorProviders().ContainsKey(provderCode))
                {
                    MessageBox.ShowWarningMessage("SelectUserTwoFactorProvider");
                    return;
                }

                var user = UsersHelper.GetCachedUserById(UserId);

                // SetTwoFactorToUser writes its warnings to MessageBox itself, so a false result
                // just ends the handler.
                bool isSuccess = SetTwoFactorToUser(user, MessageBox);
                if (!isSuccess)
                {
                    return;
                }

                ES.Services.Users.UpdateUserAsync(user);

                // Rebinding disables the dropdown and swaps the buttons now that a provider is
                // set.
                BindUser(user);
                MessageBox.ShowSuccessMessage("EnableUserTwoFactor");
            }
            catch (Exception ex)
            {
                MessageBox.ShowErrorMessage("EnableUserTwoFactor", ex);
            }
        }

        /// <summary>
        /// Returns true, meaning creation may go on, when the portal two-factor setting is off.
        /// Choosing "none" is accepted only when no provider is required for the selected user.
        /// </summary>
        public bool SetTwoFactorToUserCreationMode(UserInfo user, IMessageBoxControl messageBox)
        {
            if (!PortalUtils.GetTwoFactorAuthenticationCheckbox())
            {
                return true;
            }

            var userRequired = ES.Services.Authentication.GetTwoFactorRequiredProvider(PanelSecurity.SelectedUserId);
            string provderCode = ddlProviders.SelectedValue;

            if (provderCode == NONE_PROVIDER_CODE)
            {
                if (string.IsNullOrEmpty(userRequired))
                {
                    return true;
                }
                else
                {
                    MessageBox.ShowWarningMessage("SelectUserTwoFactorProvider");
                    return false;
                }
            }


            if (provderCode != NONE_PROVIDER_CODE && !_authManager.GetAllTwoFactorProviders().ContainsKey(provderCode))
            {
                MessageBox.ShowWarningMessage("SelectUserTwoFactorProvider");
                return false;
            }

            return SetTwoFactorToUser(user, messageBox);
        }

        /// <summary>
        /// The provider code is assigned to the user before validation, so the object holds it even
        /// when false is returned. An unknown code throws, while setting errors or a missing user
        /// field give a warning and false.
        /// </summary>
        private bool SetTwoFactorToUser(UserInfo user, IMessageBoxControl messageBox)
        {
            string providerCode = ddlProviders.SelectedValue;
            user.TwoFactorProvider = providerCode;
            var providers = new TwoFactorAuthManager().GetAllTwoFactorProviders();
            if (!providers.ContainsKey(providerCode))
            {
                throw new Exception("Required " + providerCode + " provider could not be found. Please fix TalleRex Policy.");
            }

            ICynedexTokenProvider provider = (ICynedexTokenProvider)providers[providerCode];
            if (provider.SettingErrors != null)
            {
                // The provider's SettingErrors value is turned into a "Warning." resource key for
                // the localized message.
                string warningString = PortalUtils.GetSharedLocalizedString("TalleRex", "Warning." + provider.SettingErrors);
                messageBox.RenderMessage(MessageBoxType.Warning, warningString);
                return false;
            }

            // Blocks on the async check by reading Result. The warning names the provider's
            // RequiredField through string.Format.
            if (!provider.IsValidProviderForUserAsync(null, user).Result)
            {
                string warningString = PortalUtils.GetSharedLocalizedString("TalleRex", "Warning.FillFieldUserTwoFactorProvider");
                messageBox.RenderMessage(MessageBoxType.Warning, string.Format(warningString, provider.RequiredField));
                return false;
            }
            return true;
        }

        protected void btnDisableToken_Click(object sender, EventArgs e)
        {
            var user = UsersHelper.GetCachedUserById(UserId);

            // Clears the provider, saves the user and removes the stored token, then rebinds so
            // the dropdown offers "none" again.
            user.TwoFactorProvider = null;
            ES.Services.Users.UpdateUserAsync(user);
            ES.Services.Users.CleanUserTwoFactorToken(user.Id);
            litGoogleAuthImage.Visible = false;

            MessageBox.ShowSuccessMessage("DisableUserTwoFactor");
            BindUser(user);
        }

        protected void ddlProviders_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Enable works only while a real provider is selected.
            btnEnableToken.Enabled = ddlProviders.SelectedValue != NONE_PROVIDER_CODE;
        }
    }
}
