using TalleRex.Core.Common.Providers.Base.StorageSpaces.S2D;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.StorageSpaces.S2D;

namespace TalleRex.CoreEnterpriseServer.StorageSpaces.S2D;

/// <summary>
/// Methods to control Windows Server Storage Spaces Direct functionality in EnterpriseServer.
/// </summary>
public interface IStorageSpaceDirectController
{
    #region StorageSpaceDirect

    /// <summary>
    /// Get list of all SSD services with Pool Name information.
    /// </summary>
    /// <returns>Agrgegare array of all services inside the group (inside the selected reseller scope if provided).</returns>
    ServiceInfo[] GetStorageVolumesSupportedServices();

    /// <summary>
    /// Test connection to remote server.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <returns>True if connection could be established and uses winrm command.</returns>
    bool TestRemoteConnection(int serviceId, string remoteServer);

    /// <summary>
    /// Test if pool exists.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="poolName">Pool Name.</param>
    /// <returns>True if pool exists on cluster and uses get-storagepool command.</returns>
    bool TestPoolName(int serviceId, string remoteServer, string poolName);

    /// <summary>
    /// Test if remote server is File Server.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="fileServer">file server name.</param>
    /// <returns>True if file server exists on cluster.</returns>
    bool IsFileServer(int serviceId, string remoteServer, string fileServer);

    /// <summary>
    /// Returns first storage pool that starts with S2D.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <returns>S2D storage pool object.</returns>
    StoragePool GetSuitableStoragePool(int serviceId, string remoteServer);

    /// <summary>
    /// Returns storage pool object.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="poolName">Pool Name.</param>
    /// <returns>Storage pool object.</returns>
    StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName);

    /// <summary>
    /// Returns true if parity resiliency settings are supported by the cluster.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <returns>True if parity resiliency is supported</returns>
    bool IsParityResiliencySupported(int serviceId);

    #endregion

    #region Storage Volumes

    /// <summary>
    /// Gets Storage Volumes for given service id.
    /// </summary>
    /// <param name="filterColumn">Filter column.</param>
    /// <param name="filterValue">Filter value.</param>
    /// <param name="sortColumn">Sort column.</param>
    /// <param name="startRow">Start row.</param>
    /// <param name="maximumRows">Maximum rows.</param>
    /// <param name="loadUsage">Need to load Usage data.</param>
    /// <returns>Storage Volumes.</returns>
    StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);

    /// <summary>
    /// Gets Storage Volume from DB by id.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <returns>Storage Volume object.</returns>
    StorageVolume GetStorageVolumeById(int id);

    #endregion

    #region Import Storage Volume

    /// <summary>
    /// Returns Storage Volumes that can be imported to Storage Space object by combining the result of Get-StorageVolume and Get-Volume commands.
    /// This method requires File Server role on Hyper-V enabled cluster membe since it has a powershell module for FailoverClusters.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Volumes.</returns>
    Volume[] GetStorageVolumeForImport(int serviceId);

    /// <summary>
    /// Import List of Volumes to database for easy storage space enrollment.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <param name="volumeNames">Volume Names.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames);

    #endregion

    #region Storage Volume Management

    /// <summary>
    /// Create new Storage Volume.
    /// </summary>
    /// <param name="volume">Storage Volume.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    IntResult CreateStorageVolume(StorageVolume volume);

    /// <summary>
    /// Resize Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="newSizePerformance">Size of performance tier.</param>
    /// <param name="newSizeCapacity">Size of capacity tier.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity);

    /// <summary>
    /// Rename Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="newName">New Volume Name.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    IntResult RenameStorageVolume(int id, string newName);

    /// <summary>
    /// Remove Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    IntResult RemoveStorageVolume(int id);

    #endregion

    #region Server Usage

    /// <summary>
    /// Returns Storage Space Direct Usage Info.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Space Direct Usage Info.</returns>
    StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId);

    /// <summary>
    /// Returns Storage Tiers Usage Info.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Tiers Usage Info.</returns>
    StorageTiersInfo GetStorageTiersInfo(int serviceId);

    #endregion
}
