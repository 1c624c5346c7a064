/*
 * Copies the Microsoft account login settings between a UserSettings collection and the form. The
 * client id, secret and redirect rows are shown only while the feature is enabled.
 */
namespace TalleRex.Portal
{
    using System;

    using TalleRex.EnterpriseServer;

    public partial class SettingsMsExternalLogin : TalleRexControlBase, IUserSettingsEditorControl
    {
        public string DefaultRedirectUrl { get; set; }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsExternalLogin");

            // An empty value counts as disabled; any other value must parse as a boolean, such as
            // "True" or "false", or bool.Parse throws.
            chkMsAccountLoginEnabled.Checked = !string.IsNullOrEmpty(settings["MsEnabled"]) && bool.Parse(settings["MsEnabled"]);

            // An empty stored redirect falls back to DefaultRedirectUrl, which stays null unless
            // the host sets it.
            txtMsAccountLoginRedirectUri.Text = string.IsNullOrEmpty(settings["MsRedirectUrl"]) ? this.DefaultRedirectUrl : settings["MsRedirectUrl"];

            txtMsAccountLoginClientId.Text = settings["MsClientId"];
            txtMsAccountLoginClientSecret.Text = settings["MsClientSecret"];

            UpdateMsAccountLoginUi();
        }

        public void SaveSettings(UserSettings settings)
        {
            // Disabling clears the redirect URL, client id and secret to null, so enabling again
            // later starts from DefaultRedirectUrl and empty fields.
            settings["MsEnabled"] = chkMsAccountLoginEnabled.Checked.ToString();
            settings["MsRedirectUrl"] = chkMsAccountLoginEnabled.Checked ? txtMsAccountLoginRedirectUri.Text : null;
            settings["MsClientId"] = chkMsAccountLoginEnabled.Checked ? txtMsAccountLoginClientId.Text : null;
            settings["MsClientSecret"] = chkMsAccountLoginEnabled.Checked ? txtMsAccountLoginClientSecret.Text : null;
        }

        protected void chkMsAccountLoginEnabled_OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateMsAccountLoginUi();
        }

        private void UpdateMsAccountLoginUi()
        {
            // One chained assignment keeps all three rows in step with the checkbox.
            rowMsAccountLoginPortalRedirectUri.Visible = rowMsAccountLoginClientSecret.Visible = rowMsAccountLoginClientId.Visible = chkMsAccountLoginEnabled.Checked;
        }
    }
}
