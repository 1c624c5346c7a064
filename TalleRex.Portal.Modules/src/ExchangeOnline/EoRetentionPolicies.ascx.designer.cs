namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicies
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable Table;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton Button1;
        protected global::System.Web.UI.WebControls.HiddenField EditUrlValue;
        protected global::System.Web.UI.WebControls.Localize locTotal;
        protected global::System.Web.UI.WebControls.Label lblTotal;
    }
}
