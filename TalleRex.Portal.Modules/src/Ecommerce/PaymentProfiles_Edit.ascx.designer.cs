namespace TalleRex.Portal.Ecommerce
{
	public partial class PaymentProfiles_Edit
	{
		protected EnableAsyncTasksSupport asyncTasks;

		protected global::TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon ShoppingCartIcon;

		protected global::TalleRex.Portal.Ecommerce.UserControls.PaymentProfileTab paymentProfileTab;

		protected global::TalleRex.Portal.SkinControls.Bootstrap.SmartAdminMenu menu;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected CollapsiblePanel secGeneral;

		protected global::System.Web.UI.WebControls.Panel pnlGeneral;

		protected global::TalleRex.Portal.Ecommerce.UserControls.PaymentProfile profile;

		protected ItemButtonPanel buttonPanel;
	}
}
