/*
 * Takes a snapshot of a website's ids and paths from a WebSite. It adds two statuses that compare
 * the site's storage space and service with a target pair given to the constructor.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.Web;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public class SpaceMigrationWebsite
    {
        public SpaceMigrationWebsite()
        { }

        /// <summary>
        /// StorageSpaceId keeps the site's own value; storageSpaceId and serviceId are used only in
        /// the two comparisons. For example, a site on space 3 checked against target 5 gives
        /// DifferentStorageSpace.
        /// </summary>
        public SpaceMigrationWebsite(WebSite site, int storageSpaceId, int serviceId)
        {
            Id = site.Id;
            Name = site.Name;
            StorageSpaceId = site.StorageSpaceId;
            ContentPath = site.ContentPath;
            LogsPath = site.LogsPath;
            DataPath = site.DataPath;
            PackageId = site.PackageId;
            // SameStorageSpace when the site already sits on the target storage space, otherwise
            // DifferentStorageSpace.
            StorageStatus = site.StorageSpaceId == storageSpaceId ? WebsiteMigrationStorageStatus.SameStorageSpace : WebsiteMigrationStorageStatus.DifferentStorageSpace;
            // The service follows the same rule: equal ids give SameService, any other pair gives
            // DifferentService.
            ServiceStatus = site.ServiceId == serviceId ? WebsiteMigrationServiceStatus.SameService : WebsiteMigrationServiceStatus.DifferentService;
        }

        public int PackageId { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public int StorageSpaceId { get; set; }

        public string ContentPath { get; set; }

        public string LogsPath { get; set; }

        public string DataPath { get; set; }

        public WebsiteMigrationStorageStatus StorageStatus { get; set; }

        public WebsiteMigrationServiceStatus ServiceStatus { get; set; }
    }
}
