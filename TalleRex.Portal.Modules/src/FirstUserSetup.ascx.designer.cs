namespace TalleRex.Portal
{
    public partial class FirstUserSetup
    {
        protected global::System.Web.UI.WebControls.Panel FirstUserSetupPanel;

        protected global::System.Web.UI.WebControls.Label lblUsername;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireUsername;

        protected global::TalleRex.Portal.UserControls.PasswordControlTable userPassword;

        protected global::System.Web.UI.WebControls.Button btnChangeLoginAndPassword;
    }
}
