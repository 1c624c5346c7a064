using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The calls of the portal's step-by-step website migration (StorageMigrationWebsites): 023 serves none of them (it
    /// lists by package and migrates in one call, esCynedexCloudFolders/MigrateWebsites), so they are posted on 036's
    /// routes as esEnterpriseStorage/Method with the caller's argument names as body; each screen answers as the server answers.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public PackageServiceInfo[] GetUserWebServices(int userId) => PostMigration<PackageServiceInfo[]>("GetUserWebServices", new { userId });

        public SpaceMigrationWebsite[] GetMigrationWebsites(int userId, int destinationSpaceId, int destServiceId)
            => PostMigration<SpaceMigrationWebsite[]>("GetMigrationWebsites", new { userId, destinationSpaceId, destServiceId });

        public void MigrationWebSiteCreateStructure(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("MigrationWebSiteCreateStructure", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteSwitchUp(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("MigrationWebSiteSwitchUp", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyData(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("MigrationWebSiteCopyData", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyContent(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("MigrationWebSiteCopyContent", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MigrationWebSiteCopyLogs(int[] siteIds, int destinationSpaceId, int destinationPackageId) => PostMigrationStep("MigrationWebSiteCopyLogs", new { siteIds, destinationSpaceId, destinationPackageId });

        public void MoveWebsiteOnNewService(int[] siteIds, int destinationPackageId, int destinationServiceId) => PostMigrationStep("MoveWebsiteOnNewService", new { siteIds, destinationPackageId, destinationServiceId });

        private T PostMigration<T>(string method, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(EnviromentHelper.GetUri("esEnterpriseStorage/" + method), body));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        private void PostMigrationStep(string method, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEnterpriseStorage/" + method), body));
            if (!response.IsSuccess) throw response.GetException();
        }
    }
}
