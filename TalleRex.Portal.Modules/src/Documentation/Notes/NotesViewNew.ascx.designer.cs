namespace TalleRex.Portal.Documentation.Notes
{
    public partial class NotesViewNew
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.PageTitleControl notesPageTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Label lblNoteText;
        protected global::TalleRex.Portal.SkinControls.CynedexCKEditor txtNoteText;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl peerAccessMainBlock;
        protected global::System.Web.UI.WebControls.Label lblNotePeersTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl usersTagBlock;
        protected global::System.Web.UI.WebControls.Label lblNoteUsersTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl locationsTagBlock;
        protected global::System.Web.UI.WebControls.Label lblNoteLocationsTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl devicesTagBlock;
        protected global::System.Web.UI.WebControls.Label lblNoteDevicesTag;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;
        protected global::System.Web.UI.WebControls.Label lblNoteIsPrivate;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkIsPrivate;
        protected global::System.Web.UI.WebControls.Label lblPeersWithAccess;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerWithAccess;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
