namespace TalleRex.Portal.Documentation.Notes
{
    public partial class NotesView
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl notesPageTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected DocumentationTabs tabs;
        protected NotesViewGrid notesViewGrid;
    }
}
