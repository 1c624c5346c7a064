namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeMailboxRulesTab
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.ExchangeServer.UserControls.MailboxTitle MailboxTitle;
        protected TalleRex.Portal.ExchangeServer.UserControls.MailboxTabs tabs;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Label lblAddRule;
        protected System.Web.UI.HtmlControls.HtmlGenericControl pnlAdd;
        protected System.Web.UI.WebControls.Localize locAccount;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlRules;
        protected System.Web.UI.WebControls.RequiredFieldValidator valRequireMailboxRule;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCreate;
        protected CollapsiblePanel secExistinRules;
        protected System.Web.UI.WebControls.Panel ExistingRules;
        protected System.Web.UI.WebControls.Panel divGrid;
        protected System.Web.UI.WebControls.GridView gvRules;
        protected System.Web.UI.WebControls.Localize locTotal;
        protected System.Web.UI.WebControls.Label lblTotal;
        protected TalleRex.Portal.SkinControls.SimpleButton btnDelete;
        protected TalleRex.Portal.SkinControls.SimpleButton btnMoveUp;
        protected TalleRex.Portal.SkinControls.SimpleButton btnMoveDown;
        protected TalleRex.Portal.SkinControls.SimpleButton btnEnable;
        protected TalleRex.Portal.SkinControls.SimpleButton btnDisable;
        protected TalleRex.Portal.ExchangeServer.UserControls.ExchangeMailboxRuleControl ctrlRule;
        protected ItemButtonPanel buttonPanel;
    }
}
