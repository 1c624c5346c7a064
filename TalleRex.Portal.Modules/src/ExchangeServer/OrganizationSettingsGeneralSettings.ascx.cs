/*
 * Loads an organization's general settings from the enterprise services into the form controls on
 * the first request, and writes the edited values back when the user saves. Page_Load fills the
 * organization name and a default archive age and decides which sections are visible. It then
 * calls BindSettings, which overrides those defaults with the stored settings and calls
 * BindNotifications to match panel visibility to the checkboxes. Both save buttons build a new
 * settings object from the controls through GetSettings and pass it to SaveGeneralSettings. Save
 * rebinds the form and shows a message, while Save and Exit redirects.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Extensions;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.CodeHelpers;
using TalleRex.Providers.Dns;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
	public partial class OrganizationSettingsGeneralSettings : TalleRexModuleBase
	{
		#region Properties

		/// <summary>
		/// Backing field for Cntx, filled on first access and reused for the rest of this control
		/// instance.
		/// </summary>
		private PackageContext cntx;
		private PackageContext Cntx
		{
			get
			{
				if (cntx == null)
					cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
				return cntx;
			}
		}

		#endregion


		protected void Page_Load(object sender, EventArgs e)
		{
			// On postback the controls already hold the user's edits, which the click handlers
			// read, so reloading stored values here would overwrite them.
			if (IsPostBack) return;

			var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
			litOrganizationName.Text = org.OrganizationId;

			var package = ES.Services.Packages.GetPackage(org.PackageId);
			var orgOwnerID = package.UserId;
			var policies = ES.Services.Users.GetUserSettings(orgOwnerID, UserSettings.EXCHANGE_POLICY);
			// The first entry of the ';'-separated owner policy value becomes the default archive
			// age, or 0 when the list is empty.
			var archivePoliciesID = policies.GetIntArray("OrgUsersArchivesPolicy", ';');
			var archivePolicyID = archivePoliciesID.Length > 0 ? archivePoliciesID[0] : 0;
			// This default is kept only when the stored settings have no MaxUsersArchivesAge,
			// because BindSettings overwrites the text box otherwise.
			txtMaxAgeOfArchives.Text = archivePolicyID.ToString();

			divRequireAllUsersEnableMFA.Visible = IsO365Organization;

			// The report section is shown only when the package has the EmailSecurity group and
			// the server has daily journal emails enabled. The && skips the service call when the
			// group is missing.
			var dailyJournalEmailsReport = Cntx.Groups.ContainsKey(ResourceGroups.EmailSecurity) &&
			                               ES.Services.Servers.IsDailyJournalEmailsSettingsEnabled(PanelSecurity.PackageId);
			colEmailProtectionReportSettings.Visible = dailyJournalEmailsReport;
			panelEmailProtectionReportSettings.Visible = dailyJournalEmailsReport;

			BindSettings();
		}

		/// <summary>
		/// Null means the O365 lookup has not run yet, so it runs at most once per instance.
		/// </summary>
		private bool? _isO365Organization;

		private bool IsO365Organization
		{
			get
			{
				if (!_isO365Organization.HasValue)
				{
					var o365orgSettings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

					// The organization counts as O365 only when its O365 settings exist and carry
					// a TenantId.
					_isO365Organization = o365orgSettings != null && o365orgSettings.TenantId != null;
				}
				return _isO365Organization.Value;
			}
		}

		private void BindSettings()
		{
			Utils.FillListControl(ddlDirections.Items, typeof(ADSyncDirection));

			var settings = ES.Services.Organizations.GetOrganizationGeneralSettings(PanelRequest.ItemID);
			if (settings != null)
			{
				txtOrganizationLogoUrl.Text = settings.OrganizationLogoUrl;

				cbEnableNotification.Checked = settings.EnableInactiveUsersNotifications;
				txtEnableInactiveUsersEmail.Text = settings.EnableInactiveUsersEmail;

				chbAllowUsersEmails.Checked = settings.AllowUserAlternativeEmails;

				chbRequireManager.Checked = settings.RequireManager;
				chbNotifyMissingManager.Checked = settings.NotifyMissingManager;
				txtNotifyMissingManagerEmail.Text = settings.NotifyMissingManagerEmail;

				chbNotifyInvalidFileNames.Checked = settings.NotifyInvalidFileNames;
				txtNotifyInvalidFileNamesEmail.Text = settings.NotifyInvalidFileNamesEmail;
				
				chbEnablePasswordChangesPendingNotifications.Checked = settings.EnablePasswordChangesPendingNotifications;
				txtPasswordChangesEmail.Text = settings.PasswordChangesPendingEmail;

				// A stored value wins. When it is null, the ScreenConnectAllowed entry of the
				// exchange policy fetched for user ID 1 is used, and the box is checked only if
				// that entry equals "True".
				chkScreenConnectAllowed.Checked = settings.ScreenConnectAllowed ??
				                                  ES.Services.Users.GetSettingsFromOtherUser(1,
					                                  UserSettings.EXCHANGE_POLICY)["ScreenConnectAllowed"] ==
				                                  bool.TrueString;
				// For a non-O365 organization the box stays unchecked even if the stored value is
				// true, and Page_Load hides its section.
				chkRequireAllUsersEnableMFA.Checked = IsO365Organization && settings.RequireAllUsersEnableMFA;

			    if (settings.MaxUsersArchivesAge.HasValue)
					txtMaxAgeOfArchives.Text = settings.MaxUsersArchivesAge.ToString();

			    #region UltimateSync settings
			    chkUltimateSyncEnabled.Checked = settings.UltimateSyncEnabled;
			    txtUltimateApiKey.Text = settings.UltimateApiKey;
			    chkSyncAlternateEmail.Checked = settings.SyncAlternateEmailWithUltimate;
			    chkSyncWorkPhone.Checked = settings.SyncWorkPhoneWithUltimate;
			    chkSyncMobilePhone.Checked = settings.SyncMobilePhoneWithUltimate;
			    chkSyncHireDate.Checked = settings.SyncHireDateWithUltimate;
			    chkSyncBirthDate.Checked = settings.SyncBirthDateWithUltimate;
			    chkSyncManager.Checked = settings.SyncManagerWithUltimate;
			    #endregion
            }
			else
				chkScreenConnectAllowed.Checked = ES.Services.Users.GetSettingsFromOtherUser(1,
					UserSettings.EXCHANGE_POLICY)["ScreenConnectAllowed"] == bool.TrueString;

		    // When settings are null, the checkbox keeps whatever state the markup gives it.
		    divUltimateSyncParameters.Visible = chkUltimateSyncEnabled.Checked;

			// Without stored settings the direction defaults to Bidirectional.
			Utils.SelectListItem(ddlDirections, settings?.AdSyncDirection ?? ADSyncDirection.Bidirectional, false);

			// Missing settings or a stored frequency of NA fall back to the package's daily
			// journal frequency from the server.
			Utils.SelectListItem(ddlEmailProtectionReportFrequency, settings == null || settings.EmailProtectionReportFrequency == EmailSecurityRecipientProtectionReportFrequencyEnum.NA ? ES.Services.Servers.GetDailyJournalEmailsSettingsFrequency(PanelSecurity.PackageId) :  settings.EmailProtectionReportFrequency, false);

			// Runs last so that visibility is computed from the checkbox states just loaded.
			BindNotifications();
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			// GetSettings parses the archive age with int.Parse, which throws on non-numeric text,
			// so validation is checked before anything is built.
			if (!Page.IsValid)
				return;
			try
			{
				// SaveGeneralSettings has already shown its own error when it returns false, so
				// the form is not rebound and no success message appears.
				if (!SaveGeneralSettings(GetSettings()))
					return;
				// Rebinding shows the values as stored, for example an NA report frequency
				// replaced by the server default.
				BindSettings();

				messageBox.ShowSuccessMessage("ORG_SETTING_SAVE");
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ORG_SETTING_SAVE", ex);
			}
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			if (!SaveGeneralSettings(GetSettings()))
				return;

			// A returnTo of "organizations" in any letter case leads to the organizations view for
			// this space. Any other value, or none, leads to the selected user's home page.
			var returnTo = Page.Request.Params["returnTo"];
			if (!string.IsNullOrWhiteSpace(returnTo))
			{
				var returnToOrganizations = "organizations";
				if (returnTo.ToLower() == returnToOrganizations)
					Response.Redirect(EditUrl("", "", returnTo, "SpaceID=" + PanelSecurity.PackageId));
				else
					Response.Redirect(NavigatePageURL("Home", "UserID",PanelSecurity.SelectedUserId.ToString()));
			}
			else
				Response.Redirect(NavigatePageURL("Home", "UserID", PanelSecurity.SelectedUserId.ToString()));
		}

		private OrganizationGeneralSettings GetSettings()
		{
			// Builds a new object from the current control values rather than editing a loaded
			// copy, so every field listed here is sent on each save.
			var settings = new OrganizationGeneralSettings
			{
				OrganizationLogoUrl = txtOrganizationLogoUrl.Text,
				EnableInactiveUsersEmail = txtEnableInactiveUsersEmail.Text,
				EnableInactiveUsersNotifications = cbEnableNotification.Checked,
				AllowUserAlternativeEmails = chbAllowUsersEmails.Checked,
				MaxUsersArchivesAge = txtMaxAgeOfArchives.Text.IsNullOrEmpty() ? (int?)null : int.Parse(txtMaxAgeOfArchives.Text),
				AdSyncDirection = Utils.GetSelectedListValue<ADSyncDirection>(ddlDirections),
				RequireManager = chbRequireManager.Checked,
				NotifyMissingManager = chbNotifyMissingManager.Checked,
				NotifyMissingManagerEmail = txtNotifyMissingManagerEmail.Text,
				NotifyInvalidFileNames = chbNotifyInvalidFileNames.Checked,
				NotifyInvalidFileNamesEmail = txtNotifyInvalidFileNamesEmail.Text,
				EnablePasswordChangesPendingNotifications = chbEnablePasswordChangesPendingNotifications.Checked,
				PasswordChangesPendingEmail = txtPasswordChangesEmail.Text,
				ScreenConnectAllowed = chkScreenConnectAllowed.Checked,
				RequireAllUsersEnableMFA = chkRequireAllUsersEnableMFA.Checked,
				EmailProtectionReportFrequency = Utils.GetSelectedListValue<EmailSecurityRecipientProtectionReportFrequencyEnum>(ddlEmailProtectionReportFrequency),
				UltimateSyncEnabled = chkUltimateSyncEnabled.Checked
			};

			// The Ultimate fields are copied only when sync is enabled. Otherwise they keep their
			// type defaults, so disabling sync sends them empty.
			if (settings.UltimateSyncEnabled)
			{
                settings.UltimateApiKey = txtUltimateApiKey.Text;
                settings.SyncAlternateEmailWithUltimate = chkSyncAlternateEmail.Checked;
			    settings.SyncWorkPhoneWithUltimate = chkSyncWorkPhone.Checked;
			    settings.SyncMobilePhoneWithUltimate = chkSyncMobilePhone.Checked;
			    settings.SyncHireDateWithUltimate = chkSyncHireDate.Checked;
			    settings.SyncBirthDateWithUltimate = chkSyncBirthDate.Checked;
			    settings.SyncManagerWithUltimate = chkSyncManager.Checked;
			}

			return settings;
		}

		private string GetBase64FromFile(FileUpload upload)
		{
			var picArr = new byte[] { };
			var fileExt = "";
			if (!string.IsNullOrEmpty(upload.PostedFile?.FileName))
			{
				fileExt = Path.GetExtension(upload.PostedFile.FileName)
					.TrimStart('.');
				var stream = upload.PostedFile.InputStream;
				using (var reader = new BinaryReader(stream))
				{
					picArr = reader.ReadBytes((int)stream.Length);
				}
			}

			return picArr.Length > 0 ? "data:image/" + fileExt + ";base64," + Convert.ToBase64String(picArr) : "";
		}

		/// <summary>
		/// Catches the service error and shows it on the page, so the callers only need to check
		/// the returned flag.
		/// </summary>
		private bool SaveGeneralSettings(OrganizationGeneralSettings settings)
		{
			try
			{
				ES.Services.Organizations.UpdateOrganizationGeneralSettings(PanelRequest.ItemID, settings);
			}
			catch (Exception ex)
			{
				ShowErrorMessage("ORANIZATIONSETTINGS_NOT_UPDATED", ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Shared postback handler for the notification checkboxes, and it only refreshes
		/// visibility.
		/// </summary>
		protected void chb_CheckedChanged(object sender, EventArgs e)
		{
			BindNotifications();
		}

		private void BindNotifications()
		{
			// Unchecking Require manager also clears Notify missing manager, so a hidden option is
			// not saved as on.
			panNotifyMissingManager.Visible = chbRequireManager.Checked;
			if (!chbRequireManager.Checked)
				chbNotifyMissingManager.Checked = false;
			// This is evaluated after the clearing above, so the email panel hides together with
			// its parent option.
			panNotifyMissingManagerEmail.Visible = chbNotifyMissingManager.Checked;

			panEnableInactiveUsersEmail.Visible = cbEnableNotification.Checked;

			panNotifyInvalidFileNamesEmail.Visible = chbNotifyInvalidFileNames.Checked;

			panEnablePasswordChangesPendingNotifications.Visible = chbEnablePasswordChangesPendingNotifications.Checked;
		}
        /// <summary>
        /// Only toggles visibility. The hidden field values are still read, but GetSettings ignores
        /// them while sync is off.
        /// </summary>
        protected void chkUltimateSyncEnabled_OnCheckedChanged(object sender, EventArgs e)
        {
            divUltimateSyncParameters.Visible = chkUltimateSyncEnabled.Checked;
        }
    }
}
