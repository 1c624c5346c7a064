namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineTransportRules
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divContent;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected TalleRex.Portal.SkinControls.CynedexDataTable transportRulesDataTable;
		protected System.Web.UI.WebControls.Localize locTotal;
		protected System.Web.UI.WebControls.Label lblTotal;
	}
}
