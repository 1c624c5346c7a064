namespace TalleRex.Portal.Documentation.Confirmation
{
    public partial class ConfirmationPage
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Localize titlePage;
        protected global::System.Web.UI.WebControls.Literal titleSeparator;
        protected global::System.Web.UI.WebControls.Literal titleDisplayName;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.HiddenField itemId;
        protected global::System.Web.UI.WebControls.HiddenField requestUserId;
        protected global::System.Web.UI.WebControls.Label lblAccessRequestUser;
        protected global::System.Web.UI.WebControls.Label lblAccessRequestUserName;
        protected global::System.Web.UI.WebControls.Label lblLinkedItemTypeLabel;
        protected global::System.Web.UI.WebControls.Label lblLinkedItemTypeText;
        protected global::System.Web.UI.WebControls.Label lblTagTypes;
        protected global::System.Web.UI.WebControls.Label lblTags;
        protected global::System.Web.UI.WebControls.Label lblItemOwner;
        protected global::System.Web.UI.WebControls.Label lblItemOwnerName;
        protected global::System.Web.UI.WebControls.Label lblItemValueLabel;
        protected global::System.Web.UI.WebControls.Label lblItemValue;
        protected global::System.Web.UI.WebControls.Label lblAvailableHours;
        protected global::System.Web.UI.WebControls.HiddenField SelectedHours;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAvailableHours;
        protected global::System.Web.UI.WebControls.Label lblComment;
        protected global::System.Web.UI.WebControls.TextBox txtComment;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApprove;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDecline;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
