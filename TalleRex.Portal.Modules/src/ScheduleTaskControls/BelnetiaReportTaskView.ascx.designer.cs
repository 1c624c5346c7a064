namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class BelnetiaReportTaskView
    {
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredEmail;
        protected global::System.Web.UI.WebControls.TextBox txtOrganizationId;
    }
}
