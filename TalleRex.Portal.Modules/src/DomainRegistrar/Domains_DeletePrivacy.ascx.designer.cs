namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_DeletePrivacy
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Label lblCaption;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.WebControls.Label lblConfirm;
		protected global::System.Web.UI.WebControls.Button btnSave;
		protected global::System.Web.UI.WebControls.Button btnCancel;
	}
}
