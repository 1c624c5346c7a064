namespace TalleRex.Portal.Ecommerce
{
	public partial class Transactions
	{
		protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

		protected global::TalleRex.Portal.Ecommerce.UserControls.SubscriptionsBriefInfo briefInfo;

		protected global::TalleRex.Portal.Ecommerce.UserControls.GeneralTab tabs;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTransactionsFilter;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlItemsPerPage;

		protected global::System.Web.UI.WebControls.GridView gvItems;

		protected global::System.Web.UI.WebControls.ObjectDataSource odsItems;
	}
}
