namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditGroupDelegation
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;

        protected EnableAsyncTasksSupport asyncTasks;

        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editTabsSection;

        protected global::TalleRex.Portal.ExchangeServer.UserControls.ExchangeDynamicDistributionGroupEditTabs editTabs;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected CollapsiblePanel sectionSendAsAccounts;

        protected global::System.Web.UI.WebControls.Panel SendAsAccountsPanel;

        protected global::System.Web.UI.WebControls.Localize locSendAsAccounts;

        protected global::TalleRex.Portal.ExchangeServer.UserControls.AccountsList sendAsAccounts;

        protected CollapsiblePanel sectionSendOnBehalfAccounts;

        protected global::System.Web.UI.WebControls.Panel SendOnBehalfAccountsPanel;

        protected global::System.Web.UI.WebControls.Localize locSendOnBehalfAccounts;

        protected global::TalleRex.Portal.ExchangeServer.UserControls.AccountsList sendOnBehalfAccounts;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateAndExit;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnClose;

        protected global::System.Web.UI.WebControls.ValidationSummary ValSummary;
    }
}
