namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditDeliveryManagement
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editTabsSection;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoDynamicDistributionGroupEditTabs editTabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel sectionSenders;
        protected global::System.Web.UI.WebControls.Panel SendersPanel;
        protected global::System.Web.UI.WebControls.Localize locOrgInfo;
        protected global::System.Web.UI.WebControls.RadioButton rbOrgTypeInside;
        protected global::System.Web.UI.WebControls.RadioButton rbOrgTypeInsideOutside;
        protected CollapsiblePanel sectionAcceptMessagesFrom;
        protected global::System.Web.UI.WebControls.Panel AcceptMessagesFromPanel;
        protected global::System.Web.UI.WebControls.Localize locAcceptInfo;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList acceptAccounts;
        protected CollapsiblePanel sectionRejectMessagesFrom;
        protected global::System.Web.UI.WebControls.Panel RejectMessagesFromPanel;
        protected global::System.Web.UI.WebControls.Localize locRejectInfo;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList rejectAccounts;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateAndExit;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnClose;
        protected global::System.Web.UI.WebControls.ValidationSummary ValSummary;
    }
}
