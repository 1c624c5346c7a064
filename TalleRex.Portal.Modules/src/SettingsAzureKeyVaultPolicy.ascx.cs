/*
 * Edits the Azure Key Vault policy settings. BindSettings fills the controls from a UserSettings
 * and SaveSettings writes them back. The stored client secret is never sent to the page; a fixed
 * mask stands in for it. The client ID, secret and vault URL rows are shown only while at least
 * one of the two features is enabled.
 */
using TalleRex.Extensions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
	public class SettingsAzureKeyVaultPolicy : TalleRexControlBase, IUserSettingsEditorControl
	{
		/// <summary>
		/// This mask is shown in place of a stored secret. If it comes back unchanged, SaveSettings
		/// keeps the old secret.
		/// </summary>
		private const string PasswordTemplate = "********";

		protected UserControls.SimpleMessageBox messageBox;
		protected HtmlGenericControl Settings;
		protected Label lblEnablePasswordManager;
		protected SkinControls.SimpleCheckBox chkEnablePasswordManager;
		protected Label lblEnableCertificateManager;
		protected SkinControls.SimpleCheckBox chkEnableCertificateManager;
		protected HtmlGenericControl rowClientId;
		protected Label lblClientId;
		protected UserControls.PasswordControl txtClientId;
		protected HtmlGenericControl rowClientSecret;
		protected Label lblClientSecret;
		protected UserControls.PasswordControl txtClientSecret;
		protected HtmlGenericControl rowVaultBaseUrl;
		protected Label lblVaultBaseUrl;
		protected TextBox txtVaultBaseUrl;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			ModuleTitleName("SettingsAzureKeyVaultPolicy");
		}

		public void BindSettings(UserSettings settings)
		{
			// The comparison is with exactly "True", which is what bool.ToString writes in
			// SaveSettings. Any other value, or none, leaves the box unchecked.
			chkEnablePasswordManager.Checked = settings["Enabled"] == "True";
			chkEnableCertificateManager.Checked = settings["DocumentationEnableCertificates"] == "True";
			txtClientId.Text = settings["ClientId"];
			txtClientSecret.Text = string.IsNullOrEmpty(settings["ClientSecret"]) ? string.Empty : PasswordTemplate;
			txtVaultBaseUrl.Text = settings["BaseUrl"];
			RefreshUi();
		}

		public void SaveSettings(UserSettings settings)
		{
			settings["Enabled"] = chkEnablePasswordManager.Checked.ToString();
			settings["DocumentationEnableCertificates"] = chkEnableCertificateManager.Checked.ToString();
			settings["ClientId"] = txtClientId.Text;
			// If the box still holds the mask, the stored secret is read again from the effective
			// user's AzureKeyVaultPolicy settings. Any other text, empty included, replaces the
			// secret.
			settings["ClientSecret"] = txtClientSecret.Text == PasswordTemplate
				? ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AzureKeyVaultPolicy")["ClientSecret"]
				: txtClientSecret.Text;
			settings["BaseUrl"] = txtVaultBaseUrl.Text;
		}

		protected void chkEnablePasswordManager_CheckedChanged(object sender, System.EventArgs e)
		{
			RefreshUi();
		}

		private void RefreshUi()
		{
			// A chained assignment gives all three rows a single visibility: true when either
			// checkbox is checked.
			rowClientId.Visible
					= rowClientSecret.Visible
						= rowVaultBaseUrl.Visible
							= chkEnablePasswordManager.Checked || chkEnableCertificateManager.Checked;
		}

		protected void chkEnableCertificateManager_CheckedChanged(object sender, System.EventArgs e)
		{
			RefreshUi();
		}
	}
}
