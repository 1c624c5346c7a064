namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStorageDashboard
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litOrganizationName;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.HiddenField hdnItemId;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable CloudFoldersDashboardTable;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.Chart chartCostByResources;
        protected global::System.Web.UI.WebControls.Localize locQuotaFolders;
        protected QuotaViewer foldersQuota;
        protected global::System.Web.UI.WebControls.Localize locQuotaAvailableSpace;
        protected QuotaViewer spaceAvailableQuota;
    }
}
