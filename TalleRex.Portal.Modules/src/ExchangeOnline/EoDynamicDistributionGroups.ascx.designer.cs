namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroups
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable dynamicDistributionListsDataTable;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreateNewDynamicDistributionList;
        protected global::System.Web.UI.WebControls.Localize locTotal;
        protected global::System.Web.UI.WebControls.Label lblTotal;
    }
}
