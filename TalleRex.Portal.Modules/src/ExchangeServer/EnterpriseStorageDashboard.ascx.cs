/*
 * Shows an organization's enterprise storage dashboard on the first request only. It enables the
 * table filter and points the cost chart at the item. It shows the organization ID, then binds
 * folder and space quotas when the users' domain exists, or shows a warning otherwise. The quota
 * figures follow the same pattern as the total-info control, but cover only shared folders and
 * space.
 */
using System;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStorageDashboard : TalleRexModuleBase
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
                return;

            CloudFoldersDashboardTable.HideFilter = false;
            
            // Appends the item ID to the existing URL as plain text, so "x" with item 42 becomes
            // "x42". Running only on the first request keeps the ID from being appended twice.
            chartCostByResources.ChartDataUrl = chartCostByResources.ChartDataUrl + PanelRequest.ItemID;

            var organization = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            litOrganizationName.Text = organization.OrganizationId; 
            
            if (ES.Services.EnterpriseStorage.CheckUsersDomainExists(PanelRequest.ItemID))
            {
                BindSharedFoldersStats();
                // The hidden field gets the item ID only when the statistics were bound.
                hdnItemId.Value = PanelRequest.ItemID.ToString();
            }
            else
            {
                messageBox.ShowWarningMessage("WEB_SITE_IS_NOT_CREATED");
            }
        }

        #endregion

        #region Private

        private void BindSharedFoldersStats()
        {
            var cloudFoldersStats = ES.Services.EnterpriseStorage.GetStatisticsByOrganization(PanelRequest.ItemID);

            foldersQuota.QuotaUsedValue = cloudFoldersStats.CreatedEnterpriseStorageFoldersCurrentOrganization;
            foldersQuota.QuotaUsedOthersValue = cloudFoldersStats.CreatedEnterpriseStorageFolders - cloudFoldersStats.CreatedEnterpriseStorageFoldersCurrentOrganization;
            foldersQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStorageFolders;

            spaceAvailableQuota.QuotaUsedValue = cloudFoldersStats.UsedEnterpriseStorageSpaceCurrentOrganization;
            // Others' space is the total used across organizations minus this organization's
            // usage.
            spaceAvailableQuota.QuotaUsedOthersValue = cloudFoldersStats.UsedEnterpriseStorageSpace- cloudFoldersStats.UsedEnterpriseStorageSpaceCurrentOrganization;
            spaceAvailableQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStorageSpace;
        }
        #endregion
    }
}
