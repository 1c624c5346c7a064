using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The storage migration wizard's calls (TalleRex.Portal.Modules StorageSpaces/StorageMigrationFolders) that the portal makes through
    /// ES.EnterpriseStorage: the enterprise server serves them as esCynedexCloudFolders/&lt;method&gt;.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public SpaceMigrationFolder[] GetMigrationFolders(int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SpaceMigrationFolder[], object>(EnviromentHelper.GetUri("esCynedexCloudFolders/GetMigrationFolders"),
                new { orgId, destinationCloudServiceId, destinationSpaceId, filter, sort }));
            return response.EnsureSuccessWithData();
        }

        public void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep1FileStructure"),
                new { folderIds, destinationCloudServiceId, destinationSpaceId }));
            response.EnsureSuccess();
        }

        public void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep2ShareAndWebapp"),
                new { folderIds, destinationCloudServiceId, destinationSpaceId }));
            response.EnsureSuccess();
        }
    }
}
