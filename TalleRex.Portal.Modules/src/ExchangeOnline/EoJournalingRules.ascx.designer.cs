namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoJournalingRules
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.UpdatePanel MainUpdatePanel;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddRule;
        protected global::System.Web.UI.WebControls.Localize locTotal;
        protected global::System.Web.UI.WebControls.Label lblTotal;
    }
}
