namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsLogTabs
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Repeater dlTabs;
    }
}
