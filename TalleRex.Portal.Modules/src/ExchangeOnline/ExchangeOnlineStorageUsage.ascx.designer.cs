namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineStorageUsage
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Localize locTitle;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected System.Web.UI.WebControls.Localize locUsedSize;
		protected System.Web.UI.WebControls.LinkButton btnUsedSize;
		protected TalleRex.Portal.SkinControls.SimpleButton btnRecalculate;
	}
}
