namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Cancel
	{
		protected System.Web.UI.WebControls.Label lblCaption;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secGeneral;
		protected System.Web.UI.WebControls.Panel pnlGeneral;
		protected System.Web.UI.WebControls.Label lblEndOfPeriod;
		protected System.Web.UI.WebControls.Label lblEndOfPeriodValue;
		protected System.Web.UI.HtmlControls.HtmlGenericControl rowCancellationNote;
		protected System.Web.UI.WebControls.Label lblCancellationNote;
		protected System.Web.UI.WebControls.Label lblCancelAtEndOfPeriod;
		protected System.Web.UI.WebControls.RadioButton rbCancelAtEndOfPeriod;
		protected System.Web.UI.HtmlControls.HtmlGenericControl rowCancelImmediately;
		protected System.Web.UI.WebControls.Label lblCancelImmediately;
		protected System.Web.UI.WebControls.RadioButton rbCancelImmediately;
		protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
		protected TalleRex.Portal.SkinControls.SimpleButton btnNext;
	}
}
