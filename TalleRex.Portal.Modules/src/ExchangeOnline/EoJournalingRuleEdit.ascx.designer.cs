namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoJournalingRuleEdit
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litDisplayName;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Label lblAddSmtp;
        protected global::System.Web.UI.WebControls.Localize locSmtp;
        protected global::System.Web.UI.WebControls.TextBox smartHost;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddSmtp;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireSmartHost;
        protected CollapsiblePanel secExistingAddresses;
        protected global::System.Web.UI.WebControls.Panel ExistingAddresses;
        protected global::System.Web.UI.WebControls.GridView gvSmartHosts;
        protected global::System.Web.UI.WebControls.Localize locTotal;
        protected global::System.Web.UI.WebControls.Label lblTotal;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteAddresses;
    }
}
