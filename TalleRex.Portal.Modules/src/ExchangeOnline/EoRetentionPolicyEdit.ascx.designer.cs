namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicyEdit
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoRetentionPolicyEdit policyEdit;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
