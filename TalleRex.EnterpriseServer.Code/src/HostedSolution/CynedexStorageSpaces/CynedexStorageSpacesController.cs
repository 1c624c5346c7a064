using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using Quota = TalleRex.Providers.OS.Quota;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces
{
    /// <summary>
    /// Storage spaces: levels (which resource groups a level serves), spaces (a root folder with an
    /// FSRM quota on a storage-space service, optionally on a volume's file server) and the folders
    /// held in them, kept through the storage-space procedures and carried out on the file server
    /// through the server agent's StorageSpaceServices proxy.
    /// </summary>
    public class CynedexStorageSpacesController : ICynedexStorageSpacesController
    {
        private const string TaskSource = "STORAGE_SPACES";

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IServerController> _serverController;
        private readonly Data.StorageSpaceDirectDataProvider _storageSpaceDirectDataProvider;
        private readonly IStorageSpaceSelector _storageSpaceSelector;
        private readonly ITaskManager _taskManager;

        public CynedexStorageSpacesController(IDataProvider dataProvider, ITaskManager taskManager,
            Defer<IServerController> serverController, ApiEnviromentHelper apiEnviromentHelper,
            IStorageSpaceSelector storageSpaceSelector, Data.StorageSpaceDirectDataProvider storageSpaceDirectDataProvider)
        {
            _storageSpaceDirectDataProvider = storageSpaceDirectDataProvider;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _serverController = serverController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _storageSpaceSelector = storageSpaceSelector;
        }

        #region Storage Space Levels

        public StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var ds = _dataProvider.GetStorageSpaceLevelsPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows);
            var levels = new List<StorageSpaceLevel>();
            if (ds.Tables.Count > 1)
                ObjectUtils.FillCollectionFromDataView(levels, ds.Tables[1].DefaultView);

            return new StorageSpaceLevelPaged { RecordsCount = GetRecordsCount(ds), Levels = levels.ToArray() };
        }

        public StorageSpaceLevel GetStorageSpaceLevelById(int levelId)
        {
            return _dataProvider.GetStorageSpaceLevelById(levelId).FillObjectFromDataReader<StorageSpaceLevel>();
        }

        /// <summary>Inserts a new level (Id 0) or updates it, then replaces its resource groups.</summary>
        public IntResult SaveStorageSpaceLevel(StorageSpaceLevel level, List<ResourceGroupInfo> groups)
        {
            var result = new IntResult { IsSuccess = true };
            try
            {
                if (level.Id > 0)
                {
                    _dataProvider.UpdateStorageSpaceLevel(level);
                    result.Value = level.Id;
                }
                else
                {
                    result.Value = _dataProvider.InsertStorageSpaceLevel(level);
                }

                var groupsResult = SaveLevelResourceGroups(result.Value, groups ?? new List<ResourceGroupInfo>());
                if (!groupsResult.IsSuccess)
                    result.AddError("Error saving the storage space level's resource groups");
            }
            catch (Exception ex)
            {
                result.AddError("Error saving storage space level", ex);
            }

            return result;
        }

        public ResultObject RemoveStorageSpaceLevel(int id)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                _dataProvider.RemoveStorageSpaceLevel(id);
            }
            catch (Exception ex)
            {
                result.AddError("Error removing storage space level", ex);
            }

            return result;
        }

        public List<ResourceGroupInfo> GetLevelResourceGroups(int levelId)
        {
            return _dataProvider.GetStorageSpaceLevelResourceGroups(levelId).CreateListFromDataReader<ResourceGroupInfo>();
        }

        /// <summary>Replaces the level's resource groups with newGroups.</summary>
        public ResultObject SaveLevelResourceGroups(int levelId, List<ResourceGroupInfo> newGroups)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                _dataProvider.RemoveStorageSpaceLevelResourceGroups(levelId);
                foreach (var group in newGroups ?? new List<ResourceGroupInfo>())
                    _dataProvider.AddStorageSpaceLevelResourceGroup(levelId, group.GroupId);
            }
            catch (Exception ex)
            {
                result.AddError("Error saving storage space level resource groups", ex);
            }

            return result;
        }

        #endregion

        #region Storage Spaces

        /// <summary>
        /// With loadUsage, each space also carries what its root folder holds and its disk's free
        /// space, read from its service (a space whose service does not answer keeps zeros).
        /// </summary>
        public StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            var ds = _dataProvider.GetStorageSpacesPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows);
            var spaces = new List<StorageSpace>();
            if (ds.Tables.Count > 1)
                ObjectUtils.FillCollectionFromDataView(spaces, ds.Tables[1].DefaultView);

            if (loadUsage)
            {
                foreach (var space in spaces)
                {
                    try
                    {
                        var usage = ((ICynedexStorageSpacesController)this).GetStorageSpaceUssage(space.Id);
                        space.ActuallyUsedInBytes = usage.ActuallyUsedInBytes;
                        space.DiskFreeSpaceInBytes = usage.DiskFreeSpaceInBytes;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(ex, "Storage space {0}: usage not read", space.Id.ToString());
                    }
                }
            }

            return new StorageSpacesPaged { RecordsCount = GetRecordsCount(ds), Spaces = spaces.ToArray() };
        }

        public List<StorageSpace> GetStorageSpacesByLevelId(int levelId)
        {
            return ObjectUtils.CreateListFromDataSet<StorageSpace>(_dataProvider.GetStorageSpacesByLevelId(levelId));
        }

        public StorageSpace GetStorageSpaceById(int id)
        {
            return _dataProvider.GetStorageSpaceById(id).FillObjectFromDataReader<StorageSpace>();
        }

        public StorageSpaceLite GetStorageSpaceLiteById(int id)
        {
            return GetStorageSpaceById(id);
        }

        /// <summary>True when a space of another service on the server already uses the path.</summary>
        public bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId)
        {
            var space = _dataProvider.GetStorageSpaceByServiceAndPath(serverId, path).FillObjectFromDataReader<StorageSpace>();
            return space != null && space.ServiceId != currentServiceId;
        }

        /// <summary>
        /// Inserts a new space (Id 0) or updates it, and sets its FSRM quota on its root folder.
        /// </summary>
        public IntResult SaveStorageSpace(StorageSpace space)
        {
            var result = new IntResult { IsSuccess = true };
            try
            {
                if (space.Id > 0)
                {
                    _dataProvider.UpdateStorageSpace(space);
                    result.Value = space.Id;
                }
                else
                {
                    result.Value = _dataProvider.InsertStorageSpace(space);
                    space.Id = result.Value;
                }

                GetStorageSpaceService(space.ServiceId)
                    .UpdateStorageSettings(GetFileServer(space.VolumeId), space.Path, space.FsrmQuotaSizeBytes, space.FsrmQuotaType);
            }
            catch (Exception ex)
            {
                result.AddError("Error saving storage space", ex);
            }

            return result;
        }

        /// <summary>
        /// Removes a space that holds no folders: its quota settings are cleared on the file server,
        /// then its row is removed.
        /// </summary>
        public ResultObject RemoveStorageSpace(int id)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                if (_dataProvider.AnyStorageSpaceFolderBySpaceId(id))
                {
                    result.AddError("Storage space has folders and cannot be removed");
                    return result;
                }

                var space = GetStorageSpaceById(id);
                if (space != null)
                    GetStorageSpaceService(space.ServiceId).ClearStorageSettings(GetFileServer(space.VolumeId), space.Path, space.UncPath);

                _dataProvider.RemoveStorageSpace(id);
            }
            catch (Exception ex)
            {
                result.AddError("Error removing storage space", ex);
            }

            return result;
        }

        /// <summary>The id of the space FindBest picks; an error when no space of the group can take the quota.</summary>
        public IntResult FindBestStorageSpaceService(int packageId, string groupName, long quotaSizeBytes, QuotaType quotaType)
        {
            var result = new IntResult { IsSuccess = true };
            var space = _storageSpaceSelector.FindBest(packageId, groupName, quotaSizeBytes, quotaType);
            if (space == null)
                result.AddError("No storage space can hold the quota");
            else
                result.Value = space.Id;

            return result;
        }

        public IEnumerable<StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId)
        {
            return _storageSpaceSelector.GetAvailableStorageSpaces(groupName, destinationServiceId);
        }

        #endregion

        #region CRUD Storage Space Folders

        /// <summary>
        /// Creates the folder under the space's root (organizationId\folderName), sets its quota,
        /// shares it for the given accounts and records it. Returns the new folder's id.
        /// </summary>
        public IntResult CreateStorageSpaceFolder(int storageSpaceId, string organizationId, string folderName, long quotaInBytes, QuotaType quotaType,
            SharePermission[] shareAccountNames, string domain, int itemId, int? accountId, FolderType folderType, bool useStorageSpaceWithUnc = true)
        {
            var result = new IntResult { IsSuccess = true };
            using (_taskManager.StartTask(TaskSource, "CREATE_FOLDER", folderName))
            {
                try
                {
                    var space = GetStorageSpaceById(storageSpaceId);
                    if (space == null)
                    {
                        result.AddError("Storage space not found");
                        return result;
                    }

                    var ss = GetStorageSpaceService(space.ServiceId);
                    var fileServer = GetFileServer(space.VolumeId);
                    var fullPath = Path.Combine(space.Path ?? string.Empty, organizationId ?? string.Empty, folderName);

                    ss.CreateFolder(fileServer, fullPath);
                    ss.UpdateFolderQuota(fileServer, fullPath, quotaInBytes, quotaType, null, null);

                    string uncPath = null;
                    if (useStorageSpaceWithUnc)
                    {
                        var share = ss.ShareFolder(fileServer, fullPath, GenerateShareName(organizationId, folderName), shareAccountNames ?? new SharePermission[0]);
                        uncPath = share?.UncPath;
                    }

                    result.Value = _dataProvider.CreateStorageSpaceFolder(folderName, storageSpaceId, fullPath, uncPath, quotaType, quotaInBytes, domain, itemId, accountId, folderType);
                }
                catch (Exception ex)
                {
                    result.AddError("Error creating storage space folder", ex);
                    _taskManager.WriteError(ex);
                }
            }

            return result;
        }

        /// <summary>The share name of an organization's folder: "organizationId-folderName" with blanks removed.</summary>
        public string GenerateShareName(string organizationId, string folderName)
        {
            var name = string.IsNullOrEmpty(organizationId) ? folderName : organizationId + "-" + folderName;
            return (name ?? string.Empty).Replace(" ", string.Empty);
        }

        /// <summary>Keeps the folder's quota and size, and stores the notification address and limit.</summary>
        public ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId, string administratorEmail, int? limitPercent, int storageSpaceId)
        {
            var folder = GetStorageSpaceFolderById(storageSpaceFolderId);
            if (folder == null)
            {
                var notFound = new ResultObject { IsSuccess = true };
                notFound.AddError("Storage space folder not found");
                return notFound;
            }

            return UpdateStorageSpaceFolder(storageSpaceId, storageSpaceFolderId, null, folder.Name, folder.UncPath, folder.FsrmQuotaSizeBytes,
                folder.FsrmQuotaType, administratorEmail, limitPercent, folder.Domain, folder.ItemID, folder.AccountID, folder.FolderType, folder.Path);
        }

        /// <summary>Sets the folder's quota (with its notification) on the file server and stores the folder.</summary>
        public ResultObject UpdateStorageSpaceFolder(int storageSpaceId, int storageSpaceFolderId, string organizationId, string folderName, string uncPath,
            long quotaInBytes, QuotaType quotaType, string administratorEmail, int? limitPercent, string domain, int? itemId, int? accountId,
            FolderType folderType, string path)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                var space = GetStorageSpaceById(storageSpaceId);
                if (space == null)
                {
                    result.AddError("Storage space not found");
                    return result;
                }

                GetStorageSpaceService(space.ServiceId).UpdateFolderQuota(GetFileServer(space.VolumeId), path, quotaInBytes, quotaType, administratorEmail, limitPercent);

                _dataProvider.UpdateStorageSpaceFolder(storageSpaceFolderId, folderName, storageSpaceId, path, uncPath, quotaType, quotaInBytes,
                    administratorEmail, limitPercent, domain, itemId ?? 0, accountId, folderType);
            }
            catch (Exception ex)
            {
                result.AddError("Error updating storage space folder", ex);
            }

            return result;
        }

        public StorageSpaceFolderShare ShareStorageSpaceFolderInternal(int storageSpaceId, string fullPath, string shareName, SharePermission[] sharePermissions)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            return GetStorageSpaceService(space.ServiceId).ShareFolder(GetFileServer(space.VolumeId), fullPath, shareName, sharePermissions);
        }

        /// <summary>
        /// Shares the folder again for the given accounts (the share's permissions become those
        /// given); without the UNC form only the folder's own path is shared.
        /// </summary>
        public void UpdatePermission(StorageSpaceFolder spaceFolder, SharePermission[] permissions, bool useStorageSpaceWithUnc)
        {
            var space = GetStorageSpaceById(spaceFolder.StorageSpaceId);
            var share = GetStorageSpaceService(space.ServiceId).ShareFolder(GetFileServer(space.VolumeId), spaceFolder.Path,
                Path.GetFileName((spaceFolder.UncPath ?? spaceFolder.Path ?? string.Empty).TrimEnd('\\')), permissions ?? new SharePermission[0]);

            if (useStorageSpaceWithUnc && share != null && !string.IsNullOrEmpty(share.UncPath) && share.UncPath != spaceFolder.UncPath)
            {
                _dataProvider.UpdateStorageSpaceFolder(spaceFolder.Id, spaceFolder.Name, spaceFolder.StorageSpaceId, spaceFolder.Path, share.UncPath,
                    spaceFolder.FsrmQuotaType, spaceFolder.FsrmQuotaSizeBytes, spaceFolder.AdministratorEmail, spaceFolder.LimitPercent,
                    spaceFolder.Domain, spaceFolder.ItemID, spaceFolder.AccountID, spaceFolder.FolderType);
            }
        }

        /// <summary>Removes the folder's share and the folder itself from the file server, then its row.</summary>
        public ResultObject DeleteStorageSpaceFolder(int storageSpaceId, int storageSpaceFolderId)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                var folder = GetStorageSpaceFolderById(storageSpaceFolderId);
                var space = GetStorageSpaceById(storageSpaceId);
                if (folder != null && space != null)
                {
                    var ss = GetStorageSpaceService(space.ServiceId);
                    var fileServer = GetFileServer(space.VolumeId);
                    if (!string.IsNullOrEmpty(folder.UncPath))
                        ss.RemoveShare(fileServer, folder.Path);
                    if (ss.FileOrDirectoryExist(fileServer, folder.Path))
                        ss.DeleteFolder(fileServer, folder.Path);
                }

                _dataProvider.RemoveStorageSpaceFolder(storageSpaceFolderId);
            }
            catch (Exception ex)
            {
                result.AddError("Error deleting storage space folder", ex);
            }

            return result;
        }

        public ResultObject SetStorageSpaceFolderQuota(int storageSpaceId, int storageSpaceFolderId, long quotaInBytes, QuotaType quotaType)
        {
            var folder = GetStorageSpaceFolderById(storageSpaceFolderId);
            if (folder == null)
            {
                var notFound = new ResultObject { IsSuccess = true };
                notFound.AddError("Storage space folder not found");
                return notFound;
            }

            return UpdateStorageSpaceFolder(storageSpaceId, storageSpaceFolderId, null, folder.Name, folder.UncPath, quotaInBytes, quotaType,
                folder.AdministratorEmail, folder.LimitPercent, folder.Domain, folder.ItemID, folder.AccountID, folder.FolderType, folder.Path);
        }

        public List<StorageSpaceFolder> GetStorageSpaceFoldersByStorageSpaceId(int storageSpaceId)
        {
            return _dataProvider.GetStorageSpaceFoldersByStorageSpaceId(storageSpaceId).CreateListFromDataReader<StorageSpaceFolder>();
        }

        #endregion

        #region Level CRUD Actions

        public UserPermission[] GetFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            return GetStorageSpaceService(space.ServiceId).GetFolderNtfsPermissions(GetFileServer(space.VolumeId), fullPath, permissions);
        }

        /// <summary>The agent's answer lists the accounts it could not set: each becomes an error.</summary>
        public ResultObject SetFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                var space = GetStorageSpaceById(storageSpaceId);
                var errors = GetStorageSpaceService(space.ServiceId)
                    .SetFolderNtfsPermissions(GetFileServer(space.VolumeId), fullPath, permissions, isProtected, preserveInheritance);
                foreach (var error in errors ?? new string[0])
                    result.AddError(error);
            }
            catch (Exception ex)
            {
                result.AddError("Error setting folder permissions", ex);
            }

            return result;
        }

        public ResultObject RemoveFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance)
        {
            var result = new ResultObject { IsSuccess = true };
            result.AddError("The server agent has no call that removes folder permissions");
            return result;
        }

        public void RevokeFolderNtfsPermissions(int storageSpaceId, string fullPath, string[] accountNames)
        {
            throw new NotSupportedException("Revoking folder permissions by account name is reached by nothing.");
        }

        public void GrantFolderSharedPermissions(int storageSpaceId, string fullPath, ShareAccessPermission[] permissions)
        {
            throw new NotSupportedException("The server agent has no call that grants share permissions.");
        }

        public void RevokeFolderSharedPermissions(int storageSpaceId, string fullPath, string[] accountNames)
        {
            throw new NotSupportedException("The server agent has no call that revokes share permissions.");
        }

        public ShareAccessPermission[] GetSharedPermissions(int storageSpaceId, string fullPath)
        {
            throw new NotSupportedException("The server agent has no call that reads share permissions.");
        }

        /// <summary>Sets the given entries on the folder and keeps the inherited ones.</summary>
        public void GrantFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            GetStorageSpaceService(space.ServiceId).SetFolderNtfsPermissions(GetFileServer(space.VolumeId), fullPath, permissions, false, true);
        }

        /// <summary>Drops the folder's own entries and lets it inherit its parent's again.</summary>
        public void ResetFolderNtfsPermissions(int storageSpaceId, string fullPath)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            GetStorageSpaceService(space.ServiceId).SetFolderNtfsPermissions(GetFileServer(space.VolumeId), fullPath, new UserPermission[0], false, true);
        }

        public BoolResult StorageSpaceFileOrFolderExist(int storageSpaceId, string fullPath)
        {
            var result = new BoolResult { IsSuccess = true };
            try
            {
                var space = GetStorageSpaceById(storageSpaceId);
                result.Value = GetStorageSpaceService(space.ServiceId).FileOrDirectoryExist(GetFileServer(space.VolumeId), fullPath);
            }
            catch (Exception ex)
            {
                result.AddError("Error checking the path", ex);
            }

            return result;
        }

        /// <summary>Renames the folder on the file server and stores its new name and path.</summary>
        public ResultObject RenameStorageSpaceFolder(int storageSpaceId, int folderId, string organizationId, string fullPath, string newName)
        {
            var result = new ResultObject { IsSuccess = true };
            try
            {
                var space = GetStorageSpaceById(storageSpaceId);
                var folder = GetStorageSpaceFolderById(folderId);
                if (space == null || folder == null)
                {
                    result.AddError("Storage space folder not found");
                    return result;
                }

                if (!GetStorageSpaceService(space.ServiceId).RenameFolder(GetFileServer(space.VolumeId), fullPath, newName))
                {
                    result.AddError("Folder was not renamed");
                    return result;
                }

                var newPath = Path.Combine(Path.GetDirectoryName(fullPath.TrimEnd('\\')) ?? string.Empty, newName);
                _dataProvider.UpdateStorageSpaceFolder(folderId, newName, storageSpaceId, newPath, folder.UncPath, folder.FsrmQuotaType,
                    folder.FsrmQuotaSizeBytes, folder.AdministratorEmail, folder.LimitPercent, folder.Domain, folder.ItemID, folder.AccountID, folder.FolderType);
            }
            catch (Exception ex)
            {
                result.AddError("Error renaming storage space folder", ex);
            }

            return result;
        }

        public StorageSpaceFolder GetStorageSpaceFolderById(int id)
        {
            return _dataProvider.GetStorageSpaceFolderById(id).FillObjectFromDataReader<StorageSpaceFolder>();
        }

        public Quota GetFolderQuota(string fullPath, int storageSpaceid)
        {
            var space = GetStorageSpaceById(storageSpaceid);
            return GetStorageSpaceService(space.ServiceId).GetFolderQuota(GetFileServer(space.VolumeId), fullPath);
        }

        public void SetFolderQuota(int storageSpaceid, string fullPath, long quotaSizeBytes, QuotaType type)
        {
            var space = GetStorageSpaceById(storageSpaceid);
            GetStorageSpaceService(space.ServiceId).UpdateFolderQuota(GetFileServer(space.VolumeId), fullPath, quotaSizeBytes, type, null, null);
        }

        /// <summary>
        /// One search task per request, each searching its folder (and the folders below it) for
        /// the request's value; a request whose folder is not found gives no files.
        /// </summary>
        public List<global::System.Threading.Tasks.Task<IEnumerable<SystemFile>>> SearchInStorageSpaceFolders(IEnumerable<StorageSpaceFolderSearchRequest> requests)
        {
            return (requests ?? Enumerable.Empty<StorageSpaceFolderSearchRequest>())
                .Select(request => global::System.Threading.Tasks.Task.Run<IEnumerable<SystemFile>>(() =>
                {
                    var space = GetStorageSpaceById(request.StorageSpaceId);
                    var folder = GetStorageSpaceFolderById(request.StorageSpaceFolderId);
                    if (space == null || folder == null)
                        return Enumerable.Empty<SystemFile>();

                    var searchPath = string.IsNullOrEmpty(request.SearchPath) ? folder.Path : request.SearchPath;
                    return GetStorageSpaceService(space.ServiceId)
                        .Search(GetFileServer(space.VolumeId), request.SearchValue, new[] { searchPath }, true) ?? new SystemFile[0];
                }))
                .ToList();
        }

        public void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled)
        {
            var (ss, fileServer, folder) = GetFolderService(storageSpaceFolderId);
            ss.ShareSetAbeState(fileServer, folder.Path, enabled);
        }

        public bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId)
        {
            var (ss, fileServer, folder) = GetFolderService(storageSpaceFolderId);
            return ss.ShareGetAbeState(fileServer, folder.Path);
        }

        public void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled)
        {
            var (ss, fileServer, folder) = GetFolderService(storageSpaceFolderId);
            ss.ShareSetEncyptDataAccess(fileServer, folder.Path, enabled);
        }

        public bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId)
        {
            var (ss, fileServer, folder) = GetFolderService(storageSpaceFolderId);
            return ss.ShareGetEncyptDataAccessStatus(fileServer, folder.Path);
        }

        public SystemFile[] GetDriveLetters(int serviceId)
        {
            return GetStorageSpaceService(serviceId).GetAllDriveLetters() ?? new SystemFile[0];
        }

        public SystemFile[] GetSystemSubFolders(int serviceId, string path)
        {
            return GetStorageSpaceService(serviceId).GetSystemSubFolders(path) ?? new SystemFile[0];
        }

        public CynedexStorageSpacesProxy GetStorageSpaceService(int serviceId)
        {
            return ServiceProviderHelper.Setup(new CynedexStorageSpacesProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        /// <summary>
        /// The quota's value in bytes: QuotaAllocatedValue is in megabytes; an unlimited (-1) or
        /// missing quota gives 0.
        /// </summary>
        public long GetFsrmQuotaInBytes(QuotaValueInfo quotaInfo)
        {
            if (quotaInfo == null || quotaInfo.QuotaAllocatedValue <= 0)
                return 0;

            return (long)quotaInfo.QuotaAllocatedValue * 1024 * 1024;
        }

        #endregion

        #region Back-End CRUD

        public byte[] GetFileBinaryChunk(int storageSpaceId, string path, long offset, int length)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            return GetStorageSpaceService(space.ServiceId).GetFileBinaryChunk(GetFileServer(space.VolumeId), path, offset, length);
        }

        public void DeleteFile(int storageSpaceId, string path)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            GetStorageSpaceService(space.ServiceId).DeleteFile(GetFileServer(space.VolumeId), path);
        }

        public SystemFile GetArchiveFileInfo(int storageSpaceId, string path)
        {
            return GetArchiveFileInfo(GetStorageSpaceLiteById(storageSpaceId), path);
        }

        public SystemFile GetArchiveFileInfo(StorageSpaceLite storageSpace, string path)
        {
            return GetStorageSpaceService(storageSpace.ServiceId).GetFile(GetFileServer(storageSpace.VolumeId), path);
        }

        /// <summary>The files directly in the folder (its sub-folders are not searched).</summary>
        public SystemFile[] GetArchivesFileInfo(int storageSpaceId, string path)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            return (GetStorageSpaceService(space.ServiceId).Search(GetFileServer(space.VolumeId), "*", new[] { path }, false) ?? new SystemFile[0])
                .Where(f => !f.IsDirectory)
                .ToArray();
        }

        #endregion

        #region Migrate

        /// <summary>The UNC path one level up: "\\srv\share\org\folder" gives "\\srv\share\org".</summary>
        public string GetParentUnc(string uncPath)
        {
            if (string.IsNullOrEmpty(uncPath))
                return uncPath;

            var trimmed = uncPath.TrimEnd('\\');
            var index = trimmed.LastIndexOf('\\');
            return index <= 1 ? trimmed : trimmed.Substring(0, index);
        }

        #endregion

        /// <summary>
        /// Copies the folder's structure to the destination space: the folder
        /// (destination root\organizationId\folder name) and every directory below it, with the
        /// folder's quota and the given NTFS entries. The agent has no call that writes a file's
        /// content, so files are not carried over.
        /// </summary>
        public void CreateFileStructure(int destinationSpaceId, string organizationId, StorageSpaceFolder dbFolder, UserPermission[] permissions)
        {
            var source = GetStorageSpaceById(dbFolder.StorageSpaceId);
            var destination = GetStorageSpaceById(destinationSpaceId);
            var sourceService = GetStorageSpaceService(source.ServiceId);
            var destinationService = GetStorageSpaceService(destination.ServiceId);
            var destinationServer = GetFileServer(destination.VolumeId);
            var destinationPath = Path.Combine(destination.Path ?? string.Empty, organizationId ?? string.Empty, dbFolder.Name);

            destinationService.CreateFolder(destinationServer, destinationPath);
            var sourceRoot = dbFolder.Path.TrimEnd('\\');
            foreach (var directory in (sourceService.Search(GetFileServer(source.VolumeId), "*", new[] { dbFolder.Path }, true) ?? new SystemFile[0])
                .Where(f => f.IsDirectory && f.FullName != null && f.FullName.StartsWith(sourceRoot, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.FullName.Length))
            {
                destinationService.CreateFolder(destinationServer, destinationPath + directory.FullName.Substring(sourceRoot.Length));
            }

            destinationService.UpdateFolderQuota(destinationServer, destinationPath, dbFolder.FsrmQuotaSizeBytes, dbFolder.FsrmQuotaType, dbFolder.AdministratorEmail, dbFolder.LimitPercent);
            if (permissions != null && permissions.Length > 0)
                destinationService.SetFolderNtfsPermissions(destinationServer, destinationPath, permissions, false, true);
        }

        /// <summary>
        /// Shares the folder's copy in the destination space (destination root\organizationId\folder
        /// name) for the permissions' accounts (ESPermission.Account), under GenerateShareName's name,
        /// through the agent's ShareFolderForAccounts; the cloud service's settings are not read.
        /// </summary>
        public StorageSpaceFolderShare RecreateShare(global::System.Collections.Specialized.StringDictionary destinationCloudServiceId, int destinationSpaceId,
            string organizationId, StorageSpaceFolder dbFolder, TalleRex.EnterpriseServer.Base.HostedSolution.ESPermission[] permissions)
        {
            var destination = GetStorageSpaceById(destinationSpaceId);
            var destinationPath = Path.Combine(destination.Path ?? string.Empty, organizationId ?? string.Empty, dbFolder.Name);
            var accounts = (permissions ?? new TalleRex.EnterpriseServer.Base.HostedSolution.ESPermission[0])
                .Select(p => p.Account).Where(a => !string.IsNullOrEmpty(a)).ToArray();

            return GetStorageSpaceService(destination.ServiceId)
                .ShareFolderForAccounts(GetFileServer(destination.VolumeId), destinationPath, GenerateShareName(organizationId, dbFolder.Name), accounts);
        }

        /// <summary>
        /// Used: the size of the files below the space's root; free: what its FSRM quota leaves.
        /// The agent has no call that reads a disk's free space.
        /// </summary>
        public StorageSpaceUssage GetStorageSpaceUssage(int storageSpaceId)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            var used = GetFilesRecursive(space.Path, storageSpaceId).Sum(f => f.Size);
            return new StorageSpaceUssage
            {
                ActuallyUsedInBytes = used,
                DiskFreeSpaceInBytes = Math.Max(0, space.FsrmQuotaSizeBytes - used)
            };
        }

        public void CreateOrUpdateFtpFolder(TalleRex.Providers.Base.FTP.FtpAccount account, string oldPath, global::System.Collections.Specialized.StringDictionary ftpSettings)
        {
            throw new NotSupportedException("No storage space is named for an FTP account's folder.");
        }

        /// <summary>Files and total size below the folder, from a recursive listing of its file server.</summary>
        public FolderStats GetFolderStats(string fullPath, int storageSpaceid)
        {
            var files = GetFilesRecursive(fullPath, storageSpaceid);
            return new FolderStats { FilesCount = files.Length, SizeInBytes = files.Sum(f => f.Size) };
        }

        public int GetFolderFilesCount(string fullPath, int storageSpaceid)
        {
            return GetFilesRecursive(fullPath, storageSpaceid).Length;
        }

        /// <summary>The file server of the space's volume; null for a space on no volume (the service's own disks).</summary>
        public string GetFileServer(int volumeId)
        {
            if (volumeId <= 0)
                return null;

            return _storageSpaceDirectDataProvider.GetStorageVolumeById(volumeId)
                .FillObjectFromDataReader<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume>()?.FileServer;
        }

        private SystemFile[] GetFilesRecursive(string fullPath, int storageSpaceId)
        {
            var space = GetStorageSpaceById(storageSpaceId);
            return (GetStorageSpaceService(space.ServiceId).Search(GetFileServer(space.VolumeId), "*", new[] { fullPath }, true) ?? new SystemFile[0])
                .Where(f => !f.IsDirectory)
                .ToArray();
        }

        private (CynedexStorageSpacesProxy, string, StorageSpaceFolder) GetFolderService(int storageSpaceFolderId)
        {
            var folder = GetStorageSpaceFolderById(storageSpaceFolderId);
            var space = GetStorageSpaceById(folder.StorageSpaceId);
            return (GetStorageSpaceService(space.ServiceId), GetFileServer(space.VolumeId), folder);
        }

        private static int GetRecordsCount(DataSet ds)
        {
            return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? Convert.ToInt32(ds.Tables[0].Rows[0][0]) : 0;
        }
    }
}
