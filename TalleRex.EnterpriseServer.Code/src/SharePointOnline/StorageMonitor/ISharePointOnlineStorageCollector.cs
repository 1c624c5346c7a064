using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// Enumerates values that indicate the action of a SharePoint Online storage episode.
    /// </summary>
    public enum SharePointOnlineStorageEpisodeAction
    {
        /// <summary>
        /// Zero is the enum's default, so an unassigned action reads as None.
        /// </summary>
        None = 0,
        CreateOpportunity,
        EndEpisode
    }

    /// <summary>
    /// Defines a contract for collecting and processing SharePoint Online storage data across tenants.
    /// </summary>
    public interface ISharePointOnlineStorageCollector
    {
        /// <summary>
        /// Scoped by both the root package and the organization item. Returns the collected items
        /// for that pair.
        /// </summary>
        List<SharePointOnlineStorageItem> Collect(int rootPackageId, int organizationItemId);
    }
}
