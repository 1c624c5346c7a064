using TalleRex.Providers.Base.Web;

namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// Website model specially for its migration process on other storage space.
    /// </summary>
    public class SpaceMigrationWebsite
    {
        public SpaceMigrationWebsite()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpaceMigrationWebsite"/> class.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <param name="storageSpaceId">The storage space identifier.</param>
        /// <param name="serviceId">The service identifier.</param>
        public SpaceMigrationWebsite(WebSite site, int storageSpaceId, int serviceId)
        {
            // StorageSpaceId keeps the site's current space, not the target passed in. The two are
            // compared only to set the statuses.
            Id = site.Id;
            Name = site.Name;
            StorageSpaceId = site.StorageSpaceId;
            ContentPath = site.ContentPath;
            LogsPath = site.LogsPath;
            DataPath = site.DataPath;
            PackageId = site.PackageId;
            // Same... means the site already sits on the target storage space or service. Each check
            // is independent, so one can be Same... while the other is not.
            StorageStatus = site.StorageSpaceId == storageSpaceId ? WebsiteMigrationStorageStatus.SameStorageSpace : WebsiteMigrationStorageStatus.DifferentStorageSpace;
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
