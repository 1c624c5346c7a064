// The storage-space contract that the server agent's "StorageSpaceServices" service (TalleRex.Providers.WebServices) casts its provider to;
// its members are the calls of TalleRex.Server's StorageSpaceServicesController. Files, quota types and the S2D values are
// TalleRex.Providers.Base's Base.OS / Base.HostedSolution.CynedexStorageSpaces classes.
using System;
using System.Collections.Generic;
using TalleRex.Providers.OS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;

namespace TalleRex.Providers.StorageSpaces
{
    public interface IStorageSpace
    {
        List<SystemFile> GetAllDriveLetters();
        List<SystemFile> GetSystemSubFolders(string path);
        void UpdateStorageSettings(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type);
        void ClearStorageSettings(string fileServer, string fullPath, string uncPath);
        void UpdateFolderQuota(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type, string administratorEmail, int? limitPercent);
        void CreateFolder(string fileServer, string fullPath);
        bool IsUserHasNtfsPermissionsOnFolder(string uncPath, string principalName);
        bool IsNtfsPermissionsHasIssues(string uncPath);
        StorageSpaceFolderShare ShareFolder(string fileServer, string fullPath, string shareName, SharePermission[] accounts);
        StorageSpaceFolderShare ShareFolderForAccounts(string fileServer, string fullPath, string shareName, string[] accountNames);
        Quota GetFolderQuota(string fileServer, string fullPath);
        void DeleteFolder(string fileServer, string fullPath);
        bool RenameFolder(string fileServer, string originalPath, string newName);
        bool FolderIsEmpty(string fileServer, string path);
        bool FileExists(string fileServer, string fullPath);
        bool FileOrDirectoryExists(string fileServer, string fullPath);
        UserPermission[] GetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions);
        string[] SetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance);
        SystemFile[] Search(string fileServer, string searchText, string[] searchPaths, bool recursive);
        byte[] GetFileBinaryChunk(string fileServer, string path, long offset, int length);
        SystemFile GetFile(string fileServer, string path);
        FileCheckResult[] GetFilesAndDirectoriesRecursive(string path);
        bool IsDirectoryReadable(string path);
        void DeleteFile(string fileServer, string path);
        void RemoveShare(string fileServer, string fullPath);
        void ShareSetAbeState(string fileServer, string path, bool enabled);
        void ShareSetEncyptDataAccess(string fileServer, string path, bool enabled);
        bool ShareGetEncyptDataAccessStatus(string fileServer, string path);
        bool ShareGetAbeState(string fileServer, string path);
        void TestRemoteConnection(string remoteServer);
        bool TestPoolName(string remoteServer, string poolName);
        List<StoragePool> GetStoragePools(string remoteServer, string namePattern);
        List<StorageTier> GetStorageTiers();
        List<StorageTier> GetVolumeStorageTiers(string name);
        StorageTierSize GetStorageTierSize(string name);
        VirtualDisk GetVirtualDisk(string name);
        Volume[] GetVolume(string name);
        void CreateVolume(string name, bool isCSV, string fileSystem, string storagePool, string size, string resiliency);
        void RemoveVirtualDisk(string name);
        void RenameVolume(string name, string newName);
        void ResizeStorageTiers(string name, long performanceSize, long capacitySize);
        void ResizeVirtualDisk(string name, long size);
        List<StoragePerformanceInfo> GetPerformanceInfo();
        bool IsFileServer(string remoteServer, string fileServer);
        List<ClusterResource> GetClusterResources();
        void MoveResourceToFileServer(string resourceName, string fileServer);
        string GetClusterStoragePath();
        bool IsClusterSharedVolume(string volumeName);
    }
}
