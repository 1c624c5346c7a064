/*
 * Declares the enterprise server's contract for storage spaces. It covers paged and id-based
 * queries over storage-space levels and spaces, their resource-group links, and folder creation,
 * sharing, renaming, quotas and NTFS permissions. It also covers file reads and deletes, and
 * rebuilding folder structures and shares in a destination space. Most mutators return
 * ResultObject, IntResult or BoolResult, while a few return void. These are SetFolderQuota,
 * DeleteFile, CreateFileStructure and the access-based-enumeration and encrypt-data-access
 * setters.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using TalleRex.Core.Common;
using TalleRex.Core.Common.OS;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.StorageSpaces;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    public interface IStorageSpacesController
    {
        /// <summary>
        /// Levels and spaces use the same paging shape: an optional filter column and value, a sort
        /// column, and a window of startRow plus maximumRows. The storage-space variant adds a
        /// loadUsage flag.
        /// </summary>
        StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows);

        StorageSpaceLevel GetStorageSpaceLevelById(int levelId);
        /// <summary>
        /// A level is saved together with its list of resource groups in one call.
        /// SaveLevelResourceGroups accepts a group list for an existing level by id alone.
        /// </summary>
        IntResult SaveStorageSpaceLevel(StorageSpaceLevel level, List<ResourceGroupInfo> groups);
        ResultObject RemoveStorageSpaceLevel(int id);
        List<ResourceGroupInfo> GetLevelResourceGroups(int levelId);
        ResultObject SaveLevelResourceGroups(int levelId, List<ResourceGroupInfo> newGroups);
        StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);
        List<StorageSpace> GetStorageSpacesByLevelId(int levelId);
        StorageSpace GetStorageSpaceById(int id);
        bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId);
        IntResult SaveStorageSpace(StorageSpace space);
        ResultObject RemoveStorageSpace(int id);

        /// <summary>
        /// The selection policy is passed in as an IStorageSpaceSelector, so the caller decides how
        /// a space is chosen. Note that the result here is an IntResult, not the StorageSpace the
        /// selector itself returns.
        /// </summary>
        IntResult FindBestStorageSpaceService(IStorageSpaceSelector selector, string groupName, long quotaSizeBytes,
            QuotaType quotaType);

        /// <summary>
        /// One call receives everything for the folder, its quota (bytes plus QuotaType) and its
        /// share permissions. It also takes the owning item id, an optional account id and a
        /// FolderType.
        /// </summary>
        IntResult CreateStorageSpaceFolder(int storageSpaceId, string organizationId,
            string folderName, long quotaInBytes, QuotaType quotaType, SharePermission[] shareAccountNames,
            string domain, int itemId, int? accountId, FolderType folderType);

        string GenerateShareName(string organizationId, string folderName);
        ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId, string administratorEmail, int? limitPercent, int storageSpaceId);
        /// <summary>
        /// Unlike creation, the update also carries a UNC path, an administrator email and an
        /// optional limit percentage. These are the same notification fields that
        /// UpdateStorageSpaceNotifications accepts on its own.
        /// </summary>
        ResultObject UpdateStorageSpaceFolder(int storageSpaceId, int storageSpaceFolderId, string organizationId,
            string folderName, string uncPath, long quotaInBytes, QuotaType quotaType, string administratorEmail, int? limitPercent,
            string domain, int itemId, int? accountId, FolderType folderType);

        StorageSpaceFolderShare ShareStorageSpaceFolderInternal(int storageSpaceId, string fullPath, string shareName,
            SharePermission[] sharePermissions);

        ResultObject DeleteStorageSpaceFolder(int storageSpaceId, int storageSpaceFolderId);
        ResultObject SetStorageSpaceFolderQuota(int storageSpaceId, int storageSpaceFolderId,
            long quotaInBytes, QuotaType quotaType);

        List<StorageSpaceFolder> GetStorageSpaceFoldersByStorageSpaceId(int storageSpaceId);

        UserPermission[] GetFolderNtfsPermissions(int storageSpaceId, string fullPath,
            UserPermission[] permissions);

        ResultObject SetFolderNtfsPermissions(int storageSpaceId, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance);
        BoolResult StorageSpaceFileOrFolderExist(int storageSpaceId, string fullPath);
        ResultObject RenameStorageSpaceFolder(int storageSpaceId, int folderId, string organizationId, string fullPath, string newName);
        StorageSpaceFolder GetStorageSpaceFolderById(int id);
        /// <summary>
        /// Argument order differs between this pair: GetFolderQuota takes the path before the
        /// storage-space id, while SetFolderQuota takes the id first. Check call sites carefully
        /// when editing either.
        /// </summary>
        Quota GetFolderQuota(string fullPath, int storageSpaceid);
        void SetFolderQuota(int storageSpaceid, string fullPath, long quotaSizeBytes, QuotaType type);
        /// <summary>
        /// Hands back Task objects rather than results. Callers have to await or wait on each one
        /// to get its SystemFile sequence.
        /// </summary>
        List<System.Threading.Tasks.Task<IEnumerable<SystemFile>>> SearchInStorageSpaceFolders(IEnumerable<StorageSpaceFolderSearchRequest> requests);

        void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled);
        bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId);
        void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled);
        bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId);
        SystemFile[] GetDriveLetters(int serviceId);
        SystemFile[] GetSystemSubFolders(int serviceId,string path);
        StorageSpaceServices GetStorageSpaceService(int serviceId);
        /// <summary>
        /// Produces a byte count as a long from a QuotaValueInfo, the same unit the quota
        /// parameters elsewhere in this contract use.
        /// </summary>
        long GetFsrmQuotaInBytes(QuotaValueInfo quotaInfo);
        /// <summary>
        /// Reads are windowed by a 64-bit offset and a 32-bit length. A caller fetching more than
        /// one window advances the offset across calls.
        /// </summary>
        byte[] GetFileBinaryChunk(int storageSpaceId, string path, long offset, int length);
        void DeleteFile(int storageSpaceId, string path);
        SystemFile GetFileInfo(int storageSpaceId, string path);
        SystemFile GetFileInfoWithAdditionalChecking(int storageSpaceId, string path);
        string GetParentUnc(string uncPath);
        void CreateFileStructure(int destinationSpaceId, string organizationId, StorageSpaceFolder dbFolder, UserPermission[] permissions);
        /// <summary>
        /// Unlike CreateFileStructure, which takes UserPermission, this takes permissions as
        /// ESPermission. It also takes a StringDictionary named destinationCloudServiceId.
        /// </summary>
        StorageSpaceFolderShare RecreateShare(StringDictionary destinationCloudServiceId, int destinationSpaceId, string organizationId,
            StorageSpaceFolder dbFolder, CoreEnterpriseServer.Base.HostedSolution.ESPermission[] permissions);
    }
}
