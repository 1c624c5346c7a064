namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Refund
	{
		protected global::System.Web.UI.WebControls.Label lblCaption;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected global::TalleRex.Portal.CollapsiblePanel secGeneral;

		protected global::System.Web.UI.WebControls.Panel pnlGeneral;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowPaymentProfile;

		protected global::System.Web.UI.WebControls.Label lblPaymentProfile;

		protected global::System.Web.UI.WebControls.DropDownList ddlPaymentProfile;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowNextBillingAt;

		protected global::System.Web.UI.WebControls.Label lblAmount;

		protected global::System.Web.UI.WebControls.TextBox txtAmount;

		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAmount;

		protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexAmount;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl Tr1;

		protected global::System.Web.UI.WebControls.Label lblComment;

		protected global::System.Web.UI.WebControls.TextBox txtComment;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;

		protected global::TalleRex.Portal.SkinControls.SimpleButton btnSave;
	}
}
