namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon ShoppingCartIcon;
		protected TalleRex.Portal.Ecommerce.UserControls.SubscriptionsBriefInfo briefInfo;
		protected TalleRex.Portal.Ecommerce.UserControls.GeneralTab tabs;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected TalleRex.Portal.SkinControls.SimpleButton btnAdd;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlStatus;
		protected System.Web.UI.WebControls.GridView gvItems;
	}
}
