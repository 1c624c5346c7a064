/*
 * Data shapes for uploading Sentinel watchlists to Log Analytics workspaces. The top model carries
 * an admin-level flag, the admin-level watchlists already present, the organization, two workspace
 * lists and the watchlist data to upload. That data groups named watchlists per organization
 * location, each holding IP address entries.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.Azure
{
    public class AzureUploadSentinelSyncWatchListsForWorkspacesModel
    {
        public bool SyncForAdminLevel { get; set; }
        public List<SentinelWatchlist> ExisitngSentinelWatchlistsForAdminLevel { get; set; }
        public Organization Organization { get; set; }
        public List<AzureLogAnalyticsWorkspace> Workspaces { get; set; }
        public List<AzureUploadSentinelWatchlistWorkspaceModel> AzureWorkspaces { get; set; }
        public AzureUploadSentinelWatchListOrganizationDataModel WatchlistsData { get; set; }
    }

    public class AzureUploadSentinelWatchListOrganizationDataModel
    {
        public Organization Organization { get; set; }
        public List<AzureUploadSentinelWatchListDataModel> Items { get; set; }
    }

    public class AzureUploadSentinelWatchListDataModel
    {
        public int OrganizationLocationId { get; set; }
        public string Name { get; set; }
        public List<AzureUploadSentinelWatchListDataItemModel> Items { get; set; }

        public AzureUploadSentinelWatchListDataModel()
        {
            // Only this list starts out empty so IP entries can be added at once; every other list
            // in these models stays null until assigned.
            Items = new List<AzureUploadSentinelWatchListDataItemModel>();
        }
    }

    public class AzureUploadSentinelWatchListDataItemModel
    {
        public string IPAddress { get; set; }
    }
}
