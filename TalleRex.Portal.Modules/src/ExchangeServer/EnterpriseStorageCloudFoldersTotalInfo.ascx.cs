/*
 * Fills five quota viewers with enterprise storage statistics for one organization. The figures
 * come from a single server call. Nothing is bound on load; the caller invokes
 * BindEnterpriseStorageStats and gets the statistics object back for its own use. An allocation of
 * -1 is treated as a marker: it suppresses the matching "available" figure, and for the combined
 * space viewer it makes the total -1 too.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStorageCloudFoldersTotalInfo : TalleRexModuleBase
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region Public Methods

        public OrganizationStatistics BindEnterpriseStorageStats(int organizationId)
        {
            var cloudFoldersStats = ES.Services.EnterpriseStorage.GetStatisticsByOrganization(organizationId);

            foldersQuota.QuotaUsedValue = cloudFoldersStats.CreatedEnterpriseStorageFoldersCurrentOrganization;
            // Others' usage is the total across organizations minus this organization's share. For
            // example, 12 folders in all with 5 here gives 7.
            foldersQuota.QuotaUsedOthersValue = cloudFoldersStats.CreatedEnterpriseStorageFolders - cloudFoldersStats.CreatedEnterpriseStorageFoldersCurrentOrganization;
            foldersQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStorageFolders;

            // Used space here includes this organization's folder space plus personal folder
            // space.
            spaceAvailableQuota.QuotaUsedValue = cloudFoldersStats.UsedEnterpriseStorageSpaceCurrentOrganization + cloudFoldersStats.UsedEnterpriseStoragePersonalFoldersSpaces;
            spaceAvailableQuota.QuotaUsedOthersValue = cloudFoldersStats.UsedEnterpriseStorageSpace - cloudFoldersStats.UsedEnterpriseStorageSpaceCurrentOrganization;

            spaceQuota.QuotaUsedValue = cloudFoldersStats.UsedEnterpriseStorageSpace;
            spaceQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStorageSpace;

            personalFoldersQuota.QuotaUsedValue = cloudFoldersStats.CreatedEnterpriseStoragePersonalFoldersCurrentOrganization;
            personalFoldersQuota.QuotaUsedOthersValue = cloudFoldersStats.CreatedEnterpriseStoragePersonalFolders - cloudFoldersStats.CreatedEnterpriseStoragePersonalFoldersCurrentOrganization;
            personalFoldersQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStoragePersonalFolders;

            personalFoldersSpaceQuota.QuotaUsedValue = cloudFoldersStats.UsedEnterpriseStoragePersonalFoldersSpaces;
            personalFoldersSpaceQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStoragePersonalFoldersSpaces;

            if (cloudFoldersStats.AllocatedEnterpriseStorageFolders != -1)
            {
                // For example, 20 allocated and 12 created gives 8 available.
                foldersQuota.QuotaAvailable = cloudFoldersStats.AllocatedEnterpriseStorageFolders - cloudFoldersStats.CreatedEnterpriseStorageFolders;
            }

            if (cloudFoldersStats.AllocatedEnterpriseStorageSpace != -1 && cloudFoldersStats.AllocatedEnterpriseStoragePersonalFoldersSpaces != -1)
            {
                // The combined figure covers folder and personal space. With 100 and 50 allocated
                // and 30 and 10 used, available is 150 − 40 = 110.
                spaceAvailableQuota.QuotaAvailable = (cloudFoldersStats.AllocatedEnterpriseStorageSpace + cloudFoldersStats.AllocatedEnterpriseStoragePersonalFoldersSpaces) - (cloudFoldersStats.UsedEnterpriseStorageSpace + cloudFoldersStats.UsedEnterpriseStoragePersonalFoldersSpaces);
            }

            // This is the exact complement of the condition above. When either allocation is -1,
            // the combined total is -1 and no available value is set.
            if (cloudFoldersStats.AllocatedEnterpriseStorageSpace == -1 || cloudFoldersStats.AllocatedEnterpriseStoragePersonalFoldersSpaces == -1)
            {
                spaceAvailableQuota.QuotaValue = -1;
            }
            else
            {
                spaceAvailableQuota.QuotaValue = cloudFoldersStats.AllocatedEnterpriseStorageSpace + cloudFoldersStats.AllocatedEnterpriseStoragePersonalFoldersSpaces;
            }

            return cloudFoldersStats;
        }

        #endregion
    }
}
