namespace TalleRex.Portal
{
    public partial class LoginRestorePasswordChange
    {
        protected global::System.Web.UI.WebControls.Panel PasswordPanel;
        protected global::System.Web.UI.WebControls.Label lblUsername2;
        protected global::System.Web.UI.WebControls.Literal lblUsername;
        protected global::TalleRex.Portal.UserControls.PasswordControlBlock userPassword;
        protected global::System.Web.UI.WebControls.Button cmdChangePassword;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
