namespace TalleRex.Portal.Ecommerce.UserControls
{
	public partial class SubscriptionsBriefInfo
	{
		protected global::System.Web.UI.WebControls.Label lblBalance;

		protected global::System.Web.UI.WebControls.Label lblAmountPastDue;

		protected global::System.Web.UI.WebControls.Label lblOpenInvoices;

		protected global::System.Web.UI.WebControls.Label lblNextBillingDate;

		protected global::System.Web.UI.WebControls.Label lblNextBillingAmount;
	}
}
