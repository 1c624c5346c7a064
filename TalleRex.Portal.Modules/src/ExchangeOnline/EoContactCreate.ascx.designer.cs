namespace TalleRex.Portal.ExchangeOnline
{
	public partial class EoContactCreate
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::System.Web.UI.WebControls.Image Image1;
		protected global::System.Web.UI.WebControls.Localize locTitle;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.WebControls.Localize locDisplayName;
		protected global::System.Web.UI.WebControls.TextBox txtDisplayName;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
		protected global::System.Web.UI.WebControls.Localize locEmail;
		protected global::System.Web.UI.WebControls.TextBox txtEmail;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireAccount;
		protected global::System.Web.UI.WebControls.RegularExpressionValidator valCorrectEmail;
		protected global::System.Web.UI.WebControls.Label lblEmailValidMsg;
		protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreate;
		protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
	}
}
