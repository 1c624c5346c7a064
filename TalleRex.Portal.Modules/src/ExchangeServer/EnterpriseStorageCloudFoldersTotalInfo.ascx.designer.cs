namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStorageCloudFoldersTotalInfo
    {
        protected global::System.Web.UI.WebControls.Localize locQuotaFolders;
        protected QuotaViewer foldersQuota;
        protected global::System.Web.UI.WebControls.Localize locQuotaSpace;
        protected QuotaViewer spaceQuota;
        protected global::System.Web.UI.WebControls.Localize locQuotaPersonalFolders;
        protected QuotaViewer personalFoldersQuota;
        protected global::System.Web.UI.WebControls.Localize locQuotaPersonalFoldersSpace;
        protected QuotaViewer personalFoldersSpaceQuota;
        protected global::System.Web.UI.WebControls.Localize locQuotaAvailableSpace;
        protected QuotaViewer spaceAvailableQuota;
    }
}
