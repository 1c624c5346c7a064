namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsView
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl passwordsPageTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.Documentation.Notes.DocumentationTabs tabs;

        protected PasswordsViewGrid passwordsViewGrid;
    }
}
