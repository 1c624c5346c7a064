/*
 * Declares Storage Spaces Direct volume operations. It tests connections, pool names and file
 * servers on a remote server, and finds storage pools. It also creates, lists, resizes, renames,
 * removes and imports volumes. Create, resize, rename and remove return IntResult, and the last
 * three find the volume by its int id. The discovery methods take a serviceId and a remote server
 * name.
 */
using TalleRex.Core.Common.Providers.Base.StorageSpaces.S2D;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.StorageSpaces.S2D;

namespace TalleRex.EnterpriseServer.Code.StorageSpaces.S2D
{
    public interface IStorageSpaceDirectController : IController
    {
        ServiceInfo[] GetStorageVolumesSupportedServices();

        bool TestRemoteConnection(int serviceId, string remoteServer);

        bool TestPoolName(int serviceId, string remoteServer, string poolName);

        bool IsFileServer(int serviceId, string remoteServer, string fileServer);

        StoragePool GetSuitableStoragePool(int serviceId, string remoteServer);

        StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName);

        bool IsParityResiliencySupported(int serviceId);

        StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);

        StorageVolume GetStorageVolumeById(int id);

        /// <summary>
        /// Returns Volume objects, while ImportStorageVolumes takes volume names as strings.
        /// </summary>
        Volume[] GetStorageVolumeForImport(int serviceId);

        IntResult CreateStorageVolume(StorageVolume volume);

        /// <summary>
        /// Takes separate new sizes for the performance tier and the capacity tier, both as long.
        /// </summary>
        IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity);

        IntResult RenameStorageVolume(int id, string newName);

        IntResult RemoveStorageVolume(int id);

        StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId);

        StorageTiersInfo GetStorageTiersInfo(int serviceId);

        StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames);
    }
}
