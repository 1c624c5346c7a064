namespace TalleRex.Portal
{
    public partial class UsersInvitations
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;

        protected global::System.Web.UI.UpdatePanel RejectInvitePanel;

        protected global::System.Web.UI.WebControls.HiddenField hdUserId;

        protected global::System.Web.UI.WebControls.Label lblReason;

        protected global::System.Web.UI.WebControls.TextBox txtReason;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btRejectInvitation;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btCancel;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable UsersInvitationsDataTable;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
    }
}
