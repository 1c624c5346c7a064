namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Adjustment
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.WebControls.Label lblCaption;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secGeneral;
		protected System.Web.UI.WebControls.Panel pnlGeneral;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Tr2;
		protected System.Web.UI.WebControls.Label lblCurrentBalance;
		protected System.Web.UI.WebControls.Label lblCurrentBalanceValue;
		protected System.Web.UI.WebControls.Label lblAdjustmenType;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAdjustmenType;
		protected System.Web.UI.WebControls.RequiredFieldValidator valRequriredCustomerType;
		protected System.Web.UI.HtmlControls.HtmlGenericControl rowNextBillingAt;
		protected System.Web.UI.WebControls.Label lblAmount;
		protected System.Web.UI.WebControls.TextBox txtAmount;
		protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredAmount;
		protected System.Web.UI.WebControls.RegularExpressionValidator valRegexAmount;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Tr1;
		protected System.Web.UI.WebControls.Label lblComment;
		protected System.Web.UI.WebControls.TextBox txtComment;
		protected System.Web.UI.WebControls.Label lblAttachment;
		protected TalleRex.Portal.UserControls.FileUpload fileAttachment;
		protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
		protected TalleRex.Portal.SkinControls.SimpleButton btnSave;
	}
}
