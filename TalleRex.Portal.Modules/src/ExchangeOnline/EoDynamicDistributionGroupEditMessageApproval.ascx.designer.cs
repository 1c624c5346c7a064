namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditMessageApproval
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editTabsSection;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoDynamicDistributionGroupEditTabs editTabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected CollapsiblePanel sectionModerationEnabled;
        protected global::System.Web.UI.WebControls.Panel ModerationEnabledPanel;
        protected global::System.Web.UI.WebControls.Localize locModerationInfo;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox scbModerationEnabled;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl moderationBlock;
        protected CollapsiblePanel sectionGroupModerators;
        protected global::System.Web.UI.WebControls.Panel GroupModeratorsPanel;
        protected global::System.Web.UI.WebControls.Localize locGroupModerators;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList groupModeratorsAccounts;
        protected CollapsiblePanel sectionSendersWithoutApproval;
        protected global::System.Web.UI.WebControls.Panel SendersWithoutApprovalPanel;
        protected global::System.Web.UI.WebControls.Localize locSendersWithoutApproval;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList sendersAccountsWithoutApproval;
        protected CollapsiblePanel sectionModerationNotifications;
        protected global::System.Web.UI.WebControls.Panel ModerationNotificationsPanel;
        protected global::System.Web.UI.WebControls.RadioButton rbModerationNotificationsAlways;
        protected global::System.Web.UI.WebControls.RadioButton rbModerationNotificationsInternal;
        protected global::System.Web.UI.WebControls.RadioButton rbModerationNotificationsNever;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateAndExit;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnClose;
        protected global::System.Web.UI.WebControls.ValidationSummary ValSummary;
    }
}
