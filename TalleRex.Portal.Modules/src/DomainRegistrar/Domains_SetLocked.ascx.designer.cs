namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_SetLocked
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Label lblCaption;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.WebControls.Label lblLocked;
		protected global::System.Web.UI.WebControls.CheckBox chkLocked;
		protected global::System.Web.UI.WebControls.Button btnSave;
		protected global::System.Web.UI.WebControls.Button btnCancel;
	}
}
