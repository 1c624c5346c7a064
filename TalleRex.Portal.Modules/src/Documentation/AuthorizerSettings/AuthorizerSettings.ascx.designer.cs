namespace TalleRex.Portal.Documentation.AuthorizerSettings
{
    public partial class AuthorizerSettings
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Panel Settings;
        protected global::System.Web.UI.WebControls.Label lblAuthorizerPeer;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector authorizerPeer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAuthMess;
        protected global::System.Web.UI.WebControls.Label lblDisableAuthorizationMessage;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkDisableAuthorizationMessage;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
