namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineAddMailboxRule
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divContent;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxRuleControl ruleControl;
    }
}
