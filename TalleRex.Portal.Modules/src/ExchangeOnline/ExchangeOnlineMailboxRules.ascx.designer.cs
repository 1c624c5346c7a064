namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineMailboxRules
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divContent;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected TalleRex.Portal.SkinControls.CynedexDataTable MailboxRulesDataTable;
		protected System.Web.UI.WebControls.Localize locTotal;
		protected System.Web.UI.WebControls.Label lblTotal;
		protected System.Web.UI.HtmlControls.HtmlGenericControl globalRulesCountSection;
		protected System.Web.UI.WebControls.Localize locGlobalTotal;
		protected System.Web.UI.WebControls.Label lblGlobalTotal;
	}
}
