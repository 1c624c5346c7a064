namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class SendDeviceCommand
	{
		protected global::System.Web.UI.WebControls.Label lblCommand;
		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlCommand;
		protected global::System.Web.UI.WebControls.Label lblDevicesCount;
		protected global::System.Web.UI.WebControls.TextBox txtDevicesCount;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator valInt;
	}
}
