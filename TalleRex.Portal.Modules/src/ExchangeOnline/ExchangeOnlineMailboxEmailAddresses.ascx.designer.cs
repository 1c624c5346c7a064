namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxEmailAddresses
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls.EoEmailAddressesList eoAddresses;
        protected ItemButtonPanel buttonPanel;
    }
}
