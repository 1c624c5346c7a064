namespace TalleRex.Portal.Documentation.Notes
{
    public partial class Notes
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected TalleRex.Portal.SkinControls.CynedexDataTable NotesDataTable;
        protected System.Web.UI.WebControls.Localize locTitle;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAddNote;
        protected TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected TalleRex.Portal.Documentation.Tags.TagSelector usersPeersFilter;
        protected TalleRex.Portal.Documentation.Tags.TagSelector locationsFilter;
        protected TalleRex.Portal.Documentation.Tags.TagSelector devicesFilter;
        protected DocActions actions;
    }
}
