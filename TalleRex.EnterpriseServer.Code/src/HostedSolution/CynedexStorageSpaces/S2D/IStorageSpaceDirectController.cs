/*
 * Declares the contract for Storage Spaces Direct volumes. It probes a remote server, its storage
 * pools and file servers through a serviceId, and lists, creates, resizes, renames, removes and
 * imports storage volumes. It also reports pool, tier and resiliency details of a service.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.S2D
{
    public interface IStorageSpaceDirectController : IController
    {
        ServiceInfo[] GetStorageVolumesSupportedServices();

        /// <summary>
        /// Tests the connection with the storage space direct server
        /// </summary>
        /// <param name="remoteServer">The fqdn of the remote server</param>
        bool TestRemoteConnection(int serviceId, string remoteServer);

        /// <summary>
        /// The probe and pool methods pair serviceId with remoteServer, which is given as the fqdn
        /// noted on TestRemoteConnection.
        /// </summary>
        bool TestPoolName(int serviceId, string remoteServer, string poolName);

        bool IsFileServer(int serviceId, string remoteServer, string fileServer);

        StoragePool GetSuitableStoragePool(int serviceId, string remoteServer);

        StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName);

        bool IsParityResiliencySupported(int serviceId);

        /// <summary>
        /// Uses the same filter, sort and paging arguments as the other paged lists, plus
        /// loadUsage.
        /// </summary>
        StorageVolumesPaged GetStorageVolumesPaged(string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);

        StorageVolume GetStorageVolumeById(int id);

        /// <summary>
        /// ImportStorageVolumes takes volume names as strings and reports through a
        /// StringResultObject.
        /// </summary>
        Volume[] GetStorageVolumeForImport(int serviceId);

        IntResult CreateStorageVolume(StorageVolume volume);

        /// <summary>
        /// The performance and capacity sizes are separate long values. GetStorageTiersInfo returns
        /// the tier information for a service.
        /// </summary>
        IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity);

        IntResult RenameStorageVolume(int id, string newName);

        IntResult RemoveStorageVolume(int id);

        StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId);

        StorageTiersInfo GetStorageTiersInfo(int serviceId);

        StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames);
    }
}
