namespace TalleRex.Portal.FirstLogin
{
    public partial class FirstSetup
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::System.Web.UI.WebControls.Wizard WizardFirstSetup;

        protected global::System.Web.UI.WebControls.WizardStep firstUserSetupStep;

        protected global::System.Web.UI.WebControls.Label lblUserName;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireUsername;

        protected global::TalleRex.Portal.UserControls.PasswordControlTable userPassword;

        protected global::System.Web.UI.WebControls.Button btnChangeLoginAndPassword;

        protected global::System.Web.UI.WebControls.WizardStep ProxySettings;

        protected global::System.Web.UI.WebControls.WizardStep licensingStep;

        protected global::System.Web.UI.WebControls.WizardStep enableEncryptionStep;

        protected global::System.Web.UI.WebControls.WizardStep accountDetailsStep;

        protected global::System.Web.UI.WebControls.WizardStep updateStep;
    }
}
