namespace TalleRex.Portal
{
    public partial class ChocoSourcesAddSource
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Localize locName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqName;
        protected global::System.Web.UI.WebControls.Localize locUrl;
        protected global::System.Web.UI.WebControls.TextBox txtUrl;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqdUrl;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexUrl;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
        protected global::System.Web.UI.WebControls.ValidationSummary valSummary;
    }
}
