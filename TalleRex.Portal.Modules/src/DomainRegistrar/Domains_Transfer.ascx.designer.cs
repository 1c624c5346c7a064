namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_Transfer
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Label lblCaption;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secShopper;
		protected global::System.Web.UI.WebControls.Panel pnlShopper;
		protected global::TalleRex.Portal.UserControls.PasswordControlTable password;
		protected CollapsiblePanel secGeneral;
		protected global::System.Web.UI.WebControls.Panel pnlGeneral;
		protected global::System.Web.UI.WebControls.Label lblDomain;
		protected global::System.Web.UI.WebControls.TextBox txtDomain;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredDomain;
		protected global::System.Web.UI.WebControls.Label lblAutoRenew;
		protected global::System.Web.UI.WebControls.CheckBox chkAutoRenew;
		protected global::System.Web.UI.WebControls.Label lblPrivate;
		protected global::System.Web.UI.WebControls.CheckBox chkPrivate;
		protected global::System.Web.UI.WebControls.Label lblPeriod;
		protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredPeriod;
		protected global::System.Web.UI.WebControls.Label lblAuthCode;
		protected global::System.Web.UI.WebControls.TextBox txtAuthCode;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredAuthCode;
		protected global::System.Web.UI.HtmlControls.HtmlTableCell cellAvailability;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnCheck;
		protected ItemButtonPanel buttonPanel;
	}
}
