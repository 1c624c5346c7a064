namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsViewNew
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.UserControls.PageTitleControl passwordsPageTitle;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Label lblDescription;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        protected System.Web.UI.WebControls.Label lblPassword;
        protected TalleRex.Portal.UserControls.PasswordControl txtPassword;
        protected System.Web.UI.WebControls.LinkButton lbShowPassword;
        protected System.Web.UI.HtmlControls.HtmlGenericControl peerAccessMainBlock;
        protected System.Web.UI.WebControls.Label lblPasswordPeersTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected System.Web.UI.HtmlControls.HtmlGenericControl usersTagBlock;
        protected System.Web.UI.WebControls.Label lblPasswordUsersTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector usersTag;
        protected System.Web.UI.HtmlControls.HtmlGenericControl locationsTagBlock;
        protected System.Web.UI.WebControls.Label lblPasswordLocationsTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;
        protected System.Web.UI.HtmlControls.HtmlGenericControl devicesTagBlock;
        protected System.Web.UI.WebControls.Label lblPasswordDevicesTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divNotesTag;
        protected System.Web.UI.WebControls.Label lblNotesTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector notesTag;
        protected System.Web.UI.WebControls.Label lblPasswordIsPrivate;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox chkIsPrivate;
        protected System.Web.UI.WebControls.Label lblPeersWithAccess;
        protected TalleRex.Portal.Documentation.Tags.TagSelector peerWithAccess;
        protected ItemButtonPanel buttonPanel;
        protected System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
