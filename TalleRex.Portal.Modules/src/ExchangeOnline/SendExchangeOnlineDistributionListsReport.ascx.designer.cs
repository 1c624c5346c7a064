namespace TalleRex.Portal.ExchangeOnline
{
	public partial class SendExchangeOnlineDistributionListsReport
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.WebControls.Localize locTitle;
		protected TalleRex.Portal.ScheduleTaskControls.RunSendReportTask RunReport;
	}
}
