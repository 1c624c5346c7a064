namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Transactions
	{
		protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

		protected global::TalleRex.Portal.Ecommerce.UserControls.SubscriptionsBriefInfo briefInfo;

		protected global::TalleRex.Portal.Ecommerce.UserControls.SubscriptionTab subscripitonTab;

		protected global::System.Web.UI.WebControls.Label lblCaption;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnOfflinePayment;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdjustBalance;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnRefund;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTransactionsFilter;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlItemsPerPage;

		protected global::System.Web.UI.WebControls.GridView gvItems;

		protected global::System.Web.UI.WebControls.ObjectDataSource odsItems;

		protected global::TalleRex.Portal.ItemButtonPanel buttonPanel;
	}
}
