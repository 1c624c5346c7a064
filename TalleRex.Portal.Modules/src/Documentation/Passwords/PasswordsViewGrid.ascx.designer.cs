namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsViewGrid
    {
        protected global::System.Web.UI.WebControls.HiddenField hdnReturnViewUrl;

        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable PasswordsDataTable;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddPassword;

        protected DocActions actions;

        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox ShowDeleted;
    }
}
