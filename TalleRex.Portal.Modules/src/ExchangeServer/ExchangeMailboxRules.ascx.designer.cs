namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeMailboxRules
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divContent;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable MailboxRulesDataTable;
        protected global::System.Web.UI.WebControls.Panel pnlQuota;
        protected global::System.Web.UI.WebControls.Localize locQuota;
        protected global::TalleRex.Portal.QuotaViewer rulesQuota;
    }
}
