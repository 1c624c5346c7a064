namespace TalleRex.Portal.Lync
{
    public partial class SkypeWorkflows
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable SkypeWorkflowsTable;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreate;
    }
}
