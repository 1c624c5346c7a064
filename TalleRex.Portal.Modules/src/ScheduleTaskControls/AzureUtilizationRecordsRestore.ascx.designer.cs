namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class AzureUtilizationRecordsRestore
	{
		protected global::System.Web.UI.WebControls.Label lblMonthFromCurrent;
		protected global::System.Web.UI.WebControls.TextBox txtMonthForRestore;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlMonthForRestore;
		protected global::System.Web.UI.WebControls.Label lblEmail;
		protected global::System.Web.UI.WebControls.TextBox txtEmail;
		protected global::System.Web.UI.WebControls.Label lblNotifyOnFail;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkNotifyOnFail;
		protected global::System.Web.UI.WebControls.Label lblNotifyOnSuccess;
		protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkNotifyOnSuccess;
	}
}
