namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class DevicesMissingUpdatesReport
	{
		protected global::System.Web.UI.WebControls.Label lblEmail;
		protected global::System.Web.UI.WebControls.TextBox txtEmail;
		protected global::System.Web.UI.WebControls.Label lblOrganizationId;
		protected global::System.Web.UI.WebControls.TextBox txtOrganizationId;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlOrganizationId;
	}
}
