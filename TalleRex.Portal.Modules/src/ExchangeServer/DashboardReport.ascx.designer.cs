namespace TalleRex.Portal.ExchangeServer
{
    public partial class DashboardReport
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlPeriods;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlCustomers;
        protected global::TalleRex.Portal.SkinControls.Chosen chResourceGroups;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetGroups;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor anchorConsumptionReport;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDownloadReport;
        protected global::System.Web.UI.WebControls.Localize locCostByResourcesTitle;
        protected global::System.Web.UI.WebControls.Localize locBurnRateTitle;
        protected global::System.Web.UI.WebControls.Localize Localize2;
        protected global::TalleRex.Portal.SkinControls.Chart chartCostByResources;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl chartPerOrgsTitle;
        protected global::System.Web.UI.WebControls.Localize locPerDaysPerOrgs;
        protected global::TalleRex.Portal.SkinControls.Chart chartPerDaysPerOrgs;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl chartPerResourcesTitle;
        protected global::System.Web.UI.WebControls.Localize locPerDaysPerResources;
        protected global::TalleRex.Portal.SkinControls.Chart chartPerDaysPerResources;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.Chart chartBurnRate;
    }
}
