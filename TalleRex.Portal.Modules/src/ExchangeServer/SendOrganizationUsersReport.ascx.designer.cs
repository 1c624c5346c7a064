namespace TalleRex.Portal.ExchangeServer
{
    public partial class SendOrganizationUsersReport
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.ScheduleTaskControls.RunSendReportTask RunOrganizationUsersReport;
    }
}
