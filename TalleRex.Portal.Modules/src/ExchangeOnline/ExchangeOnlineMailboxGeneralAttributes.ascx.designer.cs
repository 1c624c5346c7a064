namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxGeneralAttributes
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::System.Web.UI.WebControls.Image imgVipUser;
        protected global::System.Web.UI.WebControls.Label litServiceLevel;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected global::System.Web.UI.WebControls.Panel General;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineTextBoxList AttributesList;
        protected ItemButtonPanel buttonPanel;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
