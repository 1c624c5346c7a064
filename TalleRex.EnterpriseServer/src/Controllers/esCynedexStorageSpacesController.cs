using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The storage spaces of the servers (the portal's storage pages): their levels, the spaces and their folders,
/// and the Storage Spaces Direct volumes. The storage pages' own reads and changes need the storage permission;
/// the rest is the server administrator's.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esCynedexStorageSpacesController(ICynedexStorageSpacesController storageSpaces, IStorageSpaceDirectController storageSpaceDirect) : ControllerBase
{
    private readonly ICynedexStorageSpacesController _storageSpaces = storageSpaces;
    private readonly IStorageSpaceDirectController _storageSpaceDirect = storageSpaceDirect;

    #region Storage space levels

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        => _storageSpaces.GetStorageSpaceLevelsPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Read)]
    public StorageSpaceLevel GetStorageSpaceLevelById(int id) => _storageSpaces.GetStorageSpaceLevelById(id);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Update)]
    public IntResult SaveStorageSpaceLevel(StorageSpaceLevel level, List<ResourceGroupInfo> groups)
        => _storageSpaces.SaveStorageSpaceLevel(level, groups);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Delete)]
    public ResultObject RemoveStorageSpaceLevel(int id) => _storageSpaces.RemoveStorageSpaceLevel(id);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public List<ResourceGroupInfo> GetLevelResourceGroups(int id) => _storageSpaces.GetLevelResourceGroups(id);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Update)]
    public ResultObject SaveLevelResourceGroups(int levelId, List<ResourceGroupInfo> newGroups)
        => _storageSpaces.SaveLevelResourceGroups(levelId, newGroups);

    #endregion

    #region Storage spaces

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        => _storageSpaces.GetStorageSpacesPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows, loadUsage);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public List<StorageSpace> GetStorageSpacesByLevelId(int levelId) => _storageSpaces.GetStorageSpacesByLevelId(levelId);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Read)]
    public StorageSpace GetStorageSpaceById(int id) => _storageSpaces.GetStorageSpaceById(id);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId)
        => _storageSpaces.CheckIsStorageSpacePathInUse(serverId, path, currentServiceId);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Update)]
    public IntResult SaveStorageSpace(StorageSpace space) => _storageSpaces.SaveStorageSpace(space);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Delete)]
    public ResultObject RemoveStorageSpace(int id) => _storageSpaces.RemoveStorageSpace(id);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public IEnumerable<StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId)
        => _storageSpaces.GetAvailableStorageSpaces(groupName, destinationServiceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageSpaceUssage GetStorageSpaceUssage(int storageSpaceId)
        => _storageSpaces.GetStorageSpaceUssage(storageSpaceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public SystemFile[] GetDriveLetters(int serviceId) => _storageSpaces.GetDriveLetters(serviceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public SystemFile[] GetSystemSubFolders(int serviceId, string path)
        => _storageSpaces.GetSystemSubFolders(serviceId, path);

    #endregion

    #region Storage space folders

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public List<StorageSpaceFolder> GetStorageSpaceFoldersByStorageSpaceId(int id)
        => _storageSpaces.GetStorageSpaceFoldersByStorageSpaceId(id);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageSpaceFolder GetStorageSpaceFolderById(int folderId) => _storageSpaces.GetStorageSpaceFolderById(folderId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
    public ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId, string administratorEmail, int? limitPercent, int storageSpaceId)
        => _storageSpaces.UpdateStorageSpaceNotifications(storageSpaceFolderId, administratorEmail, limitPercent, storageSpaceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
    public void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled)
        => _storageSpaces.SetStorageSpaceFolderAbeStatus(storageSpaceFolderId, enabled);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId)
        => _storageSpaces.GetStorageSpaceFolderAbeStatus(storageSpaceFolderId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
    public void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled)
        => _storageSpaces.SetStorageSpaceFolderEncryptDataAccessStatus(storageSpaceFolderId, enabled);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId)
        => _storageSpaces.GetStorageSpaceFolderEncryptDataAccessStatus(storageSpaceFolderId);

    #endregion

    #region Storage Spaces Direct volumes

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public ServiceInfo[] GetStorageVolumesSupportedServices() => _storageSpaceDirect.GetStorageVolumesSupportedServices();

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool TestRemoteConnection(int serviceId, string remoteServer)
        => _storageSpaceDirect.TestRemoteConnection(serviceId, remoteServer);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool TestPoolName(int serviceId, string remoteServer, string poolName)
        => _storageSpaceDirect.TestPoolName(serviceId, remoteServer, poolName);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool IsFileServer(int serviceId, string remoteServer, string fileServer)
        => _storageSpaceDirect.IsFileServer(serviceId, remoteServer, fileServer);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StoragePool GetSuitableStoragePool(int serviceId, string remoteServer)
        => _storageSpaceDirect.GetSuitableStoragePool(serviceId, remoteServer);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName)
        => _storageSpaceDirect.GetStoragePool(serviceId, remoteServer, poolName);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public bool IsParityResiliencySupported(int serviceId) => _storageSpaceDirect.IsParityResiliencySupported(serviceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        => _storageSpaceDirect.GetStorageVolumesPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows, loadUsage);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Read)]
    public StorageVolume GetStorageVolumeById(int id) => _storageSpaceDirect.GetStorageVolumeById(id);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Read)]
    public Volume[] GetStorageVolumeForImport(int serviceId) => _storageSpaceDirect.GetStorageVolumeForImport(serviceId);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Read)]
    public StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames)
        => _storageSpaceDirect.ImportStorageVolumes(serviceId, volumeNames);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Add)]
    public IntResult CreateStorageVolume(StorageVolume volume) => _storageSpaceDirect.CreateStorageVolume(volume);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Update)]
    public IntResult RenameStorageVolume(int id, string newName) => _storageSpaceDirect.RenameStorageVolume(id, newName);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Update)]
    public IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity)
        => _storageSpaceDirect.ResizeStorageVolume(id, newSizePerformance, newSizeCapacity);

    [HttpPost]
    [Access(PeerPerm.StorageModule, RoleAccessType.Delete)]
    public IntResult RemoveStorageVolume(int id) => _storageSpaceDirect.RemoveStorageVolume(id);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId)
        => _storageSpaceDirect.GetStorageSpaceDirectInfo(serviceId);

    [HttpPost]
    [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
    public StorageTiersInfo GetStorageTiersInfo(int serviceId) => _storageSpaceDirect.GetStorageTiersInfo(serviceId);

    #endregion
}
