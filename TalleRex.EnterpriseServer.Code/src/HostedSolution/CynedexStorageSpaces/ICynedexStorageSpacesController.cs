/*
 * Declares the contract for storage spaces and the folders placed on them. It covers storage space
 * levels and their resource groups, storage spaces and choosing a space for a quota, and creating,
 * updating, sharing, resizing and deleting folders. It also covers NTFS and share permissions,
 * reads of file chunks and archives, and copying folder content and shares to another space.
 * Folders are addressed either by a storageSpaceId with a path or by a storage space folder id.
 * Quota sizes travel as long byte counts with a QuotaType.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using Quota = TalleRex.Providers.OS.Quota;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces
{
    /// <summary>
    /// Manages the storage spaces
    /// </summary>
    public interface ICynedexStorageSpacesController
    {
        #region Storage Space Levels

        /// <summary>
        /// The string filterColumn and filterValue narrow the list before startRow and maximumRows
        /// select the page.
        /// </summary>
        StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Gets a storage space level by its id
        /// </summary>
        /// <param name="levelId">The storage space level to retrieve</param>
        StorageSpaceLevel GetStorageSpaceLevelById(int levelId);

        /// <summary>
        /// The level and its resource group list are passed together. SaveLevelResourceGroups takes
        /// a group list for an existing level id alone.
        /// </summary>
        IntResult SaveStorageSpaceLevel(StorageSpaceLevel level, List<ResourceGroupInfo> groups);

        ResultObject RemoveStorageSpaceLevel(int id);

        List<ResourceGroupInfo> GetLevelResourceGroups(int levelId);

        ResultObject SaveLevelResourceGroups(int levelId, List<ResourceGroupInfo> newGroups);

        #endregion

        #region Storage Spaces

        StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, bool loadUsage);

        List<StorageSpace> GetStorageSpacesByLevelId(int levelId);

        StorageSpace GetStorageSpaceById(int id);

        /// <summary>
        /// Takes a serverId, the path and a currentServiceId.
        /// </summary>
        bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId);

        IntResult SaveStorageSpace(StorageSpace space);

        ResultObject RemoveStorageSpace(int id);

        /// <summary>
        /// Takes the same packageId, groupName, quota size in bytes and QuotaType as
        /// IStorageSpaceSelector.FindBest, but returns an IntResult instead of a StorageSpace.
        /// </summary>
        IntResult FindBestStorageSpaceService(int packageId, string groupName,
            long quotaSizeBytes, QuotaType quotaType);

        /// <summary>
        /// Has exactly the signature of IStorageSpaceSelector.GetAvailableStorageSpaces.
        /// </summary>
        IEnumerable<StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId);

        #endregion
        
        #region CRUD Storage Space Folders

        /// <summary>
        /// accountId is nullable and useStorageSpaceWithUnc defaults to true. UpdatePermission and
        /// IOrganizationFoldersManager.CreatePackageFolder take the same flag with no default.
        /// </summary>
        IntResult CreateStorageSpaceFolder(int storageSpaceId, string organizationId,
            string folderName, long quotaInBytes, QuotaType quotaType, SharePermission[] shareAccountNames, string domain,
            int itemId, int? accountId, FolderType folderType, bool useStorageSpaceWithUnc = true);

        /// <summary>
        /// Takes organizationId and folderName and returns a string, the same type as the shareName
        /// of ShareStorageSpaceFolderInternal.
        /// </summary>
        string GenerateShareName(string organizationId, string folderName);

        ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId,
            string administratorEmail, int? limitPercent, int storageSpaceId);

        /// <summary>
        /// itemId is nullable here, although CreateStorageSpaceFolder requires it. Both uncPath and
        /// path are passed.
        /// </summary>
        ResultObject UpdateStorageSpaceFolder(int storageSpaceId,
            int storageSpaceFolderId, string organizationId, string folderName,
            string uncPath, long quotaInBytes, QuotaType quotaType,
            string administratorEmail, int? limitPercent, string domain,
            int? itemId, int? accountId, FolderType folderType, string path);

        /// <summary>
        /// Takes SharePermission values, the type that
        /// ICynedexCloudFoldersController.ConvertToSharePermission produces.
        /// </summary>
        StorageSpaceFolderShare ShareStorageSpaceFolderInternal(int storageSpaceId, string fullPath,
            string shareName, SharePermission[] sharePermissions);

        void UpdatePermission(StorageSpaceFolder spaceFolder, SharePermission[] permissions, bool useStorageSpaceWithUnc);

        ResultObject DeleteStorageSpaceFolder(int storageSpaceId,
            int storageSpaceFolderId);

        ResultObject SetStorageSpaceFolderQuota(int storageSpaceId, int storageSpaceFolderId,
            long quotaInBytes, QuotaType quotaType);

        List<StorageSpaceFolder> GetStorageSpaceFoldersByStorageSpaceId(int storageSpaceId);

        #endregion
        
        #region Level CRUD Actions

        UserPermission[] GetFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions);

        /// <summary>
        /// RemoveFolderNtfsPermissions has the same parameters. The Grant and Revoke methods below
        /// take neither isProtected nor preserveInheritance and return void.
        /// </summary>
        ResultObject SetFolderNtfsPermissions(int storageSpaceId, string fullPath,
            UserPermission[] permissions, bool isProtected, bool preserveInheritance);

        ResultObject RemoveFolderNtfsPermissions(int storageSpaceId, string fullPath,
            UserPermission[] permissions, bool isProtected, bool preserveInheritance);

        void GrantFolderNtfsPermissions(int storageSpaceId, string fullPath,
            UserPermission[] permissions);

        /// <summary>
        /// Revoking takes plain account name strings, while granting takes UserPermission objects.
        /// </summary>
        void RevokeFolderNtfsPermissions(int storageSpaceId, string fullPath,
            string[] accountNames);

        void GrantFolderSharedPermissions(int storageSpaceId, string fullPath,
            ShareAccessPermission[] permissions);

        void RevokeFolderSharedPermissions(int storageSpaceId, string fullPath,
            string[] accountNames);

        /// <summary>
        /// Returns the same ShareAccessPermission type that GrantFolderSharedPermissions accepts.
        /// </summary>
        ShareAccessPermission[] GetSharedPermissions(int storageSpaceId, string fullPath);

        void ResetFolderNtfsPermissions(int storageSpaceId, string fullPath);

        /// <summary>
        /// Returns a BoolResult rather than a bare bool.
        /// </summary>
        BoolResult StorageSpaceFileOrFolderExist(int storageSpaceId, string fullPath);

        ResultObject RenameStorageSpaceFolder(int storageSpaceId, int folderId,
            string organizationId, string fullPath, string newName);

        StorageSpaceFolder GetStorageSpaceFolderById(int id);

        /// <summary>
        /// fullPath comes before storageSpaceid here and in GetFolderStats and GetFolderFilesCount,
        /// but after it in SetFolderQuota. One is a string and the other an int, so swapped
        /// arguments fail to compile.
        /// </summary>
        Quota GetFolderQuota(string fullPath, int storageSpaceid);

        void SetFolderQuota(int storageSpaceid, string fullPath,
            long quotaSizeBytes, QuotaType type);

        /// <summary>
        /// Each list entry is a task that the caller must await to get that task's files.
        /// </summary>
        List<global::System.Threading.Tasks.Task<IEnumerable<SystemFile>>> SearchInStorageSpaceFolders(
            IEnumerable<StorageSpaceFolderSearchRequest> requests);

        /// <summary>
        /// The ABE and encrypt-data-access statuses each have a setter and getter pair keyed by
        /// storageSpaceFolderId.
        /// </summary>
        void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled);

        bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId);

        void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled);

        bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId);

        /// <summary>
        /// Gets the drive letters of Storage space service;
        /// </summary>
        /// <param name="serviceId">Storage space service ID</param>
        /// <returns>Collection of available SystemFiles of type :Directory and Name: Drive Letter or Empty Collection</returns>
        SystemFile[] GetDriveLetters(int serviceId);

        /// <summary>
        /// Gets Subfolders of existing path
        /// </summary>
        /// <param name="serviceId">Storage Space Service ID</param>
        /// <param name="path">Path to be analized</param>
        SystemFile[] GetSystemSubFolders(int serviceId, string path);

        /// <summary>
        /// Returns the proxy for the given serviceId.
        /// </summary>
        Core.Server.Client.CynedexStorageSpacesProxy GetStorageSpaceService(int serviceId);

        /// <summary>
        /// Returns a long, the same type as the quotaInBytes parameters of CreateStorageSpaceFolder
        /// and SetStorageSpaceFolderQuota.
        /// </summary>
        long GetFsrmQuotaInBytes(QuotaValueInfo quotaInfo);

        #endregion

        #region Back-End CRUD

        /// <summary>
        /// offset is a long, so a large file can be addressed past the int range, while each chunk
        /// length is an int. For example, offsets 0 and 65536 with length 65536 return two
        /// consecutive pieces.
        /// </summary>
        byte[] GetFileBinaryChunk(int storageSpaceId, string path, long offset, int length);

        void DeleteFile(int storageSpaceId, string path);

        /// <summary>
        /// GetArchivesFileInfo takes the same arguments and returns an array. The overload further
        /// down takes a StorageSpaceLite instead of an id.
        /// </summary>
        SystemFile GetArchiveFileInfo(int storageSpaceId, string path);

        SystemFile[] GetArchivesFileInfo(int storageSpaceId, string path);

        #endregion

        #region Migrate

        /// <summary>
        /// Takes a UNC path and returns a string.
        /// </summary>
        string GetParentUnc(string uncPath);

        /// <summary>
        /// Copies <paramref name="dbFolder"/> content to the destination space and service.
        /// </summary>
        /// <param name="destinationSpaceId"></param>
        /// <param name="organizationId"></param>
        /// <param name="dbFolder"></param>
        /// <param name="permissions"></param>
        void CreateFileStructure(int destinationSpaceId, string organizationId, StorageSpaceFolder dbFolder,
            UserPermission[] permissions);

        /// <summary>
        /// Takes ESPermission values, while ShareStorageSpaceFolderInternal takes SharePermission
        /// values.
        /// </summary>
        StorageSpaceFolderShare RecreateShare(StringDictionary destinationCloudServiceId,
            int destinationSpaceId, string organizationId, StorageSpaceFolder dbFolder, ESPermission[] permissions);

        #endregion

        StorageSpaceUssage GetStorageSpaceUssage(int storageSpaceId);

        FolderStats GetFolderStats(string fullPath, int storageSpaceid);

        int GetFolderFilesCount(string fullPath, int storageSpaceid);

        /// <summary>
        /// Takes the StorageSpaceLite that GetStorageSpaceLiteById returns instead of an id.
        /// </summary>
        SystemFile GetArchiveFileInfo(StorageSpaceLite storageSpace, string path);
        
        string GetFileServer(int volumeId);

        /// <summary>
        /// The old path is passed alongside the account and the FTP settings dictionary.
        /// </summary>
        void CreateOrUpdateFtpFolder(FtpAccount account, string oldPath, StringDictionary ftpSettings);

        StorageSpaceLite GetStorageSpaceLiteById(int id);
    }
}
