namespace TalleRex.Portal.Azure
{
    public partial class GuestUsers
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.UpdateProgress updateProgress1;
        protected global::System.Web.UI.UpdatePanel GuestUserPanel;
        protected global::System.Web.UI.WebControls.HiddenField hdObjectId;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl errorMessagePanel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl errorMessage;
        protected global::System.Web.UI.WebControls.Panel panelGuestUserDetails;
        protected global::System.Web.UI.WebControls.Label lblUserName;
        protected global::System.Web.UI.WebControls.TextBox txtUserName;
        protected global::System.Web.UI.WebControls.Label lblDisplayName;
        protected global::System.Web.UI.WebControls.TextBox txtDisplayName;
        protected global::System.Web.UI.WebControls.Label lblGuestExpirationEdit;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbGuestExpirationEdit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGuestExpirationEdit;
        protected global::System.Web.UI.WebControls.TextBox txtGuestExpirationEdit;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnEditOk;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnEditCancel;
        protected global::System.Web.UI.UpdateProgress updateProgress2;
        protected global::System.Web.UI.UpdatePanel CreateGuestUserPanel;
        protected global::System.Web.UI.WebControls.HiddenField hdTemplateName;
        protected global::System.Web.UI.WebControls.HiddenField hdTemplateIdForCreate;
        protected global::System.Web.UI.WebControls.Label lblEmailAddress;
        protected global::System.Web.UI.WebControls.TextBox txtEmailAddress;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegEmail;
        protected global::System.Web.UI.WebControls.Label lblPersonalMessage;
        protected global::System.Web.UI.WebControls.TextBox txtPersonalMessage;
        protected global::System.Web.UI.WebControls.Label lblGuestExpiration;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbNoExpiration;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExpirationDays;
        protected global::System.Web.UI.WebControls.TextBox txtGuestExpirationDays;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btCreateGuestUser;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btCancelCreating;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable GuestUsersTable;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
    }
}
