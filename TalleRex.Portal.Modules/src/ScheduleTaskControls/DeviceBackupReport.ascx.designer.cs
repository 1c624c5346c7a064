namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class DeviceBackupReport
    {
        protected global::System.Web.UI.WebControls.Label lblDate;
        protected global::System.Web.UI.WebControls.TextBox txtDate;
        protected global::System.Web.UI.WebControls.Label lblCount;
        protected global::System.Web.UI.WebControls.TextBox txtDaysCount;
    }
}
