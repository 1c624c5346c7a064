namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_Renew
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Label lblCaption;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secGeneral;
		protected global::System.Web.UI.WebControls.Panel pnlGeneral;
		protected global::System.Web.UI.WebControls.Label lblPeriod;
		protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredPeriod;
		protected global::System.Web.UI.WebControls.Button btnSave;
		protected global::System.Web.UI.WebControls.Button btnCancel;
	}
}
