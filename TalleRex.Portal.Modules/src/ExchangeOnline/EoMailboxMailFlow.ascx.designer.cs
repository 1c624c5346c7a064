namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoMailboxMailFlow
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoMailFlow eoMailFlow;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
