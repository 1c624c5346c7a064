namespace TalleRex.Portal.Azure
{
    public partial class AzureOMSWorkspaceSettings
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litOrganizationName;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.Azure.UserControls.OMSWorkspace OMSWorkspaceControl;
    }
}
