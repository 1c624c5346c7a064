namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsNew
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.PageTitleControl passwordsPageTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Label lblDescription;

        protected global::System.Web.UI.WebControls.TextBox txtDescription;

        protected global::System.Web.UI.WebControls.Label lblPassword;

        protected global::TalleRex.Portal.UserControls.PasswordControl txtPassword;

        protected global::System.Web.UI.WebControls.LinkButton lbShowPassword;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl peerAccessMainBlock;

        protected global::System.Web.UI.WebControls.Label lblPasswordPeersTag;

        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl usersTagBlock;

        protected global::System.Web.UI.WebControls.Label lblPasswordUsersTag;

        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersTag;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl locationsTagBlock;

        protected global::System.Web.UI.WebControls.Label lblPasswordLocationsTag;

        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl devicesTagBlock;

        protected global::System.Web.UI.WebControls.Label lblPasswordDevicesTag;

        protected global::TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNotesTag;

        protected global::System.Web.UI.WebControls.Label lblNotesTag;

        protected global::TalleRex.Portal.Documentation.Tags.TagSelector notesTag;

        protected global::System.Web.UI.WebControls.Label lblPasswordIsPrivate;

        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkIsPrivate;

        protected global::System.Web.UI.WebControls.Label lblPeersWithAccess;

        protected AccessItemsEditor peerWithAccess1;

        protected ItemButtonPanel buttonPanel;

        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
