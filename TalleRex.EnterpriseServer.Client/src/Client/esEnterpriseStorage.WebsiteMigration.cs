using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The calls of the portal's step-by-step website migration (StorageMigrationWebsites): TalleRex.EnterpriseServer serves none of them (it
    /// lists by package and migrates in one call, esCynedexCloudFolders/MigrateWebsites), so they are posted on TalleRex.EnterpriseServer.WebServices's
    /// routes as esEnterpriseStorage/Method with the caller's argument names as body; each screen answers as the server answers.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public PackageServiceInfo[] GetUserWebServices(int userId) => PostMigration<PackageServiceInfo[]>("esEnterpriseStorage/GetUserWebServices", new { userId });

        public SpaceMigrationWebsite[] GetMigrationWebsites(int userId, int destinationSpaceId, int destServiceId)
            => PostMigration<SpaceMigrationWebsite[]>("esEnterpriseStorage/GetMigrationWebsites", new { userId, destinationSpaceId, destServiceId });

        public void MigrationWebSiteCreateStructure(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("esEnterpriseStorage/MigrationWebSiteCreateStructure", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteSwitchUp(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("esEnterpriseStorage/MigrationWebSiteSwitchUp", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyData(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("esEnterpriseStorage/MigrationWebSiteCopyData", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyContent(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("esEnterpriseStorage/MigrationWebSiteCopyContent", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyLogs(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("esEnterpriseStorage/MigrationWebSiteCopyLogs", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MoveWebsiteOnNewService(int[] siteIds, int destinationPackageId, int destinationServiceId) => PostMigrationStep("esEnterpriseStorage/MoveWebsiteOnNewService", new { siteIds, destinationPackageId, destinationServiceId });

        private T PostMigration<T>(string route, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(EnviromentHelper.GetUri(route), body));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        private void PostMigrationStep(string route, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(route), body));
            if (!response.IsSuccess) throw response.GetException();
        }
    }
}
