namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditEmailOptions
    {
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl editTabsSection;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoDynamicDistributionGroupEditTabs editTabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected global::TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls.EoEmailAddressesList eoAddresses;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateAndExit;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnClose;
        protected global::System.Web.UI.WebControls.ValidationSummary ValSummary;
    }
}
