namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class DevicesReport
	{
		protected global::System.Web.UI.WebControls.Label lblEmail;
		protected global::System.Web.UI.WebControls.TextBox txtEmail;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredEmail;
		protected global::System.Web.UI.WebControls.TextBox txtOrganizationId;
		protected global::System.Web.UI.WebControls.Label lblSubject;
		protected global::System.Web.UI.WebControls.TextBox txtSubject;
		protected global::System.Web.UI.WebControls.Label lblAdditionalText;
		protected global::System.Web.UI.WebControls.TextBox txtAdditionalText;
		protected global::System.Web.UI.WebControls.Label lblShowDriveInfo;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkShowDriveInfo;
		protected global::System.Web.UI.WebControls.Label lblDeviceUnknownLocations;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkDeviceUnknownLocations;
		protected global::System.Web.UI.WebControls.Label lblAll;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAll;
		protected global::System.Web.UI.WebControls.Label lblOnlineDevices;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOnlineDevices;
		protected global::System.Web.UI.WebControls.Label lblOfflineDevices;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOfflineDevices;
		protected global::System.Web.UI.WebControls.Label lblOrphanedDevices;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOrphanedDevices;
		protected global::System.Web.UI.WebControls.Label lblAgentsNotUpToDate;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAgentsNotUpToDate;
		protected global::System.Web.UI.WebControls.Label lblLowDriveSpace;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkLowDriveSpace;
		protected global::System.Web.UI.WebControls.Label lblFirewallNotOptimal;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkFirewallNotOptimal;
		protected global::System.Web.UI.WebControls.Label lblAntiVirusNotOptimal;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAntiVirusNotOptimal;
		protected global::System.Web.UI.WebControls.Label lblMissingUpdates;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkMissingUpdates;
		protected global::System.Web.UI.WebControls.Label lblUnsignedDrivers;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUnsignedDrivers;
		protected global::System.Web.UI.WebControls.Label Label1;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkNotJoinedToAzureAd;
		protected global::System.Web.UI.WebControls.Label Label2;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkJoinedToAzureAdButUserNotSignedToAzureAd;
		protected global::System.Web.UI.WebControls.Label Label4;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkNotJoinedToIntune;
		protected global::System.Web.UI.WebControls.Label Label5;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkNotCompliantInIntune;
		protected global::System.Web.UI.WebControls.Label Label3;
		protected global::System.Web.UI.WebControls.TextBox txtOsVersionLessThan;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexOsVersionLessThan;
		protected global::System.Web.UI.WebControls.Label lblWindowsIsNotActivated;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkWindowsIsNotActivated;
	}
}
