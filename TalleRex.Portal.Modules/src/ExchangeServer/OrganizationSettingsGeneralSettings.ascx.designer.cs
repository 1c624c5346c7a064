namespace TalleRex.Portal.ExchangeServer
{
	public partial class OrganizationSettingsGeneralSettings
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Image Image1;
		protected global::System.Web.UI.WebControls.Localize locTitle;
		protected global::System.Web.UI.WebControls.Literal litOrganizationName;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel colGeneralSettings;
		protected global::System.Web.UI.WebControls.Panel panelGeneralSettings;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl GenerralSettignsTable;
		protected global::System.Web.UI.WebControls.Label lblOrganizationLogoUrl;
		protected global::System.Web.UI.WebControls.TextBox txtOrganizationLogoUrl;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbAllowUsersEmails;
		protected global::System.Web.UI.WebControls.Label lblMaxAgeOfArchives;
		protected global::System.Web.UI.WebControls.TextBox txtMaxAgeOfArchives;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator valMaxAgeOfArchives;
		protected global::System.Web.UI.UpdatePanel updPanelSettings;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbRequireManager;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl panNotifyMissingManager;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbNotifyMissingManager;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl panNotifyMissingManagerEmail;
		protected global::System.Web.UI.WebControls.Label lblNotifyMissingManagerEmail;
		protected global::System.Web.UI.WebControls.TextBox txtNotifyMissingManagerEmail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbEnableNotification;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl panEnableInactiveUsersEmail;
		protected global::System.Web.UI.WebControls.Label lblAddressesToNotify;
		protected global::System.Web.UI.WebControls.TextBox txtEnableInactiveUsersEmail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbNotifyInvalidFileNames;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl panNotifyInvalidFileNamesEmail;
		protected global::System.Web.UI.WebControls.Label lblNotifyInvalidFileNamesEmail;
		protected global::System.Web.UI.WebControls.TextBox txtNotifyInvalidFileNamesEmail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbEnablePasswordChangesPendingNotifications;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl panEnablePasswordChangesPendingNotifications;
		protected global::System.Web.UI.WebControls.Label lblEnablePasswordChangesPendingNotificationsEmail;
		protected global::System.Web.UI.WebControls.TextBox txtPasswordChangesEmail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkScreenConnectAllowed;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRequireAllUsersEnableMFA;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkRequireAllUsersEnableMFA;
		protected CollapsiblePanel colADSyncSettings;
		protected global::System.Web.UI.WebControls.Panel panelADSyncSettings;
		protected global::System.Web.UI.WebControls.Label Label1;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDirections;
		protected CollapsiblePanel colEmailProtectionReportSettings;
		protected global::System.Web.UI.WebControls.Panel panelEmailProtectionReportSettings;
		protected global::System.Web.UI.WebControls.Label lblEmailProtectionReportFrequency;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlEmailProtectionReportFrequency;
		protected CollapsiblePanel colUltimateSyncSettings;
		protected global::System.Web.UI.WebControls.Panel panelUltimateSyncSettings;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUltimateSyncEnabled;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divUltimateSyncParameters;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
		protected global::System.Web.UI.WebControls.Label lblUltimateApiKey;
		protected global::System.Web.UI.WebControls.TextBox txtUltimateApiKey;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncAlternateEmail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncWorkPhone;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncMobilePhone;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncHireDate;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncBirthDate;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSyncManager;
		protected ItemButtonPanel buttonPanel;
	}
}
