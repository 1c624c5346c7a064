namespace TalleRex.Portal.Office365
{
    public partial class ChangeO365UsersLicenses
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Repeater repUsers;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btChangeLicenses;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btChangeLicensesAndExit;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btCancelPending;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btCancelChangingLicenses;
    }
}
