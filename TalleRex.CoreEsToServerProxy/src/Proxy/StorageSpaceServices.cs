/*
 * Exposes file, folder, share, quota, NTFS permission and Storage Spaces volume operations as
 * blocking methods, each forwarded as a single request through the ServiceProxy base class. Every
 * method follows the same path. EnviromentHelper supplies the endpoint, either as a fixed member
 * or as a method that folds the arguments into the endpoint value. The matching Send*RequestAsync
 * call is run to completion through AsyncHelpers.RunSync, and an unsuccessful ApiResponse becomes
 * an Exception carrying resp.Error; otherwise resp.Data is returned. Yes/no answers arrive as
 * strings and are converted with the ToBool extension. The class declares no fields, so its
 * methods can be called in any order.
 */
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.OS;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// To add an operation, repeat the pattern used by every method: pick the EnviromentHelper
    /// endpoint, choose the Send variant that matches the verb and the response type, check
    /// IsSuccess before touching Data, and throw with resp.Error.
    /// </summary>
    public class StorageSpaceServices: ServiceProxy
    {
        public bool IsNtfsPermissionsHasIssues(string uncPath)
        {
            // uncPath is sent as the whole request body rather than wrapped in an anonymous
            // object, unlike the calls that take two or more arguments. The reply is a string that
            // ToBool turns into the result.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.IsNtfsPermissionsHasIssuesSSP, uncPath));
            // Data is never read when the call failed. The remote error text becomes the message
            // of a plain Exception, so callers can tell failures apart only by that message.
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }
        /// <summary>
        /// Recursive scan of files and directories in a path on the file server
        /// </summary>
        /// <param name="path">Path to scan</param>
        /// <returns>Array of files and directories in a path on the file server</returns>
        public FileCheckResult[] GetFilesAndDirectoriesRecursive(string path)
        {
            // The method takes no paging arguments, so the full result of the scan arrives in one
            // response as a single FileCheckResult array.
            ApiResponse<FileCheckResult[]> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<FileCheckResult[], object>(EnviromentHelper.GetFilesAndDirectoriesRecursive, path));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }
        /// <summary>
        /// Checks if the principalName has permissions to the uncPath
        /// </summary>
        /// <param name="uncPath">UNC path UNC path (for the example \\myServer\c$\Data)</param>
        /// <param name="principalName">Principal name in one of the following formats: name, domain\name, user@domain or distinguished name </param>
        /// <returns>true if permissions were detected, otherwise - false</returns>
        public bool IsUserHasNtfsPermissionsOnFolder(string uncPath, string principalName)
        {
            // The anonymous object's member names come from the parameter names. Renaming uncPath
            // or principalName therefore also renames the members handed to SendPostRequestAsync.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.IsUserHasNtfsPermissionsOnFolderSSP, new { uncPath, principalName }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }
        /// <summary>
        /// Is Cluster Shared Volume (CSV)
        /// </summary>
        public bool IsClusterSharedVolume(string volumeName)
        {
            // This is a GET call. volumeName is passed to EnviromentHelper.IsClusterSharedVolume,
            // which builds the endpoint value, so the name travels with the endpoint rather than
            // in a body.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsClusterSharedVolume(volumeName)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }
        /// <summary>
        /// Returns true if file is exist
        /// </summary>
        public bool FileExists(string fileServer, string fullPath)
        {
            // fileServer and fullPath are sent together in one body object, and the reply string
            // is converted with ToBool.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.StorageSpaceServicesFileExists, new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        /// <summary>
        /// Get path to cluster share file server directory
        /// </summary>
        /// <returns>Path to cluster storage</returns>
        public string GetClusterStoragePath()
        {
            // var here is the same ApiResponse<string> that SendGetRequestAsync<string> yields,
            // and the path string is returned unchanged.
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetClusterStoragePath));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public SystemFile[] GetAllDriveLetters()
        {
            // This takes no arguments; the endpoint alone identifies the request, and the response
            // is typed as a SystemFile array.
            ApiResponse<SystemFile[]> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<SystemFile[]>(EnviromentHelper.GetAllDriveLetters));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public bool IsDirectoryReadable(string path)
        {
            // As with IsNtfsPermissionsHasIssues, path is the entire body rather than a member of
            // an object.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.IsDirectoryReadable, path));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public SystemFile[] GetSystemSubFolders(string path)
        {
            // The path is posted as the whole body, and the SystemFile array from the response is
            // returned as received.
            ApiResponse<SystemFile[]> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.GetSystemSubFolders, path));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        /// <summary>
        /// Update storage settings
        /// </summary>
        /// <param name="fileServer">DNS name of file server</param>
        /// <param name="fullPath">Full path to object to update</param>
        /// <param name="qouteSizeBytes">Quota size in bytes</param>
        /// <param name="type">Quota type</param>
        public void UpdateStorageSettings(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type)
        {
            // For example, a call with fullPath "D:\Shares\Team" and qouteSizeBytes 10737418240
            // (10 × 1024³) builds an object with members fileServer, fullPath, qouteSizeBytes and
            // type. Because the size is a long, a value above int.MaxValue (2147483647) like this
            // one is carried without overflow. Renaming qouteSizeBytes would change the member
            // name sent.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateStorageSettings,
                new { fileServer, fullPath, qouteSizeBytes, type }));
            // Nothing is returned on success, so the only failure signal is the thrown Exception.
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        /// <summary>
        /// Clears storage settings for folder 
        /// </summary>
        /// <param name="fileServer">DNS name of file server</param>
        /// <param name="fullPath">Full path to object to update</param>
        /// <param name="uncPath">UNC path to the folder</param>
        public void ClearStorageSettings(string fileServer, string fullPath, string uncPath)
        {
            // uncPath is sent alongside fileServer and fullPath in the same body. The method
            // passes all three as given and does not check that they name the same folder.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ClearStorageSettings,
                new { fileServer, fullPath, uncPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        /// <summary>
        /// This extends the UpdateStorageSettings payload with administratorEmail and limitPercent.
        /// limitPercent is an int? and is placed in the object even when it is null, so a null
        /// value is passed on with the request.
        /// </summary>
        public void UpdateFolderQuota(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type, string administratorEmail, int? limitPercent)
        {
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateFolderQuota,
                new { fileServer, fullPath, qouteSizeBytes, type, administratorEmail, limitPercent }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        /// <summary>
        /// No value is returned, so the absence of an exception is the only confirmation that the
        /// request succeeded.
        /// </summary>
        public void CreateFolder(string fileServer, string fullPath)
        {
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateFolder,
                new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public UserPermission[] GetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions)
        {
            // The caller's permissions array travels in the body, and the method returns the
            // UserPermission array from the response, not the array that was passed in.
            ApiResponse<UserPermission[]> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserPermission[], object>(EnviromentHelper.GetFolderNtfsPermissions, new { fileServer, fullPath, permissions }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public StorageSpaceFolderShare ShareFolder(string fileServer, string fullPath, string shareName, SharePermission[] accounts)
        {
            // ShareFolder sends SharePermission entries, while ShareFolderForAccounts below sends
            // plain account name strings. Both return the StorageSpaceFolderShare taken from the
            // response.
            ApiResponse<StorageSpaceFolderShare> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<StorageSpaceFolderShare, object>(EnviromentHelper.ShareFolder, new { fileServer, fullPath, shareName, accounts }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public StorageSpaceFolderShare ShareFolderForAccounts(string fileServer, string fullPath, string shareName, string[] accountNames)
        {
            ApiResponse<StorageSpaceFolderShare> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<StorageSpaceFolderShare, object>(EnviromentHelper.ShareFolderForAccounts, new { fileServer, fullPath, shareName, accountNames }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public Quota GetFolderQuota(string fileServer, string fullPath)
        {
            // The Quota object is returned exactly as the response carried it.
            ApiResponse<Quota> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<Quota, object>(EnviromentHelper.GetFolderQuota, new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public void DeleteFolder(string fileServer, string fullPath)
        {
            // DeleteFolder and DeleteFile post their target in a body. SendDeleteRequestAsync is
            // used in this class only by RemoveVirtualDisk.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteFolder, new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public bool RenameFolder(string fileServer, string originalPath, string newName)
        {
            // Unlike CreateFolder and DeleteFolder, this returns an outcome. The bool comes from
            // ToBool on the reply string, separately from IsSuccess, so request success and the
            // returned value are two distinct signals.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RenameFolder, new { fileServer, originalPath, newName }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public bool FolderIsEmpty(string fileServer, string path)
        {
            // The body member here is named path, not fullPath as in most calls in this class. The
            // members of these anonymous objects therefore differ from method to method and must
            // match each endpoint.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.FolderIsEmpty, new { fileServer, path }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public bool FileOrDirectoryExist(string fileServer, string fullPath)
        {
            // This posts to EnviromentHelper.FileOrDirectoryExist, which is a different endpoint
            // member from the one used by FileOrDirectoryExists further down.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.FileOrDirectoryExist, new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public string[] SetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance)
        {
            // isProtected and preserveInheritance travel as separate booleans next to the
            // permission list. The string array in the reply is returned unchanged.
            ApiResponse<string[]> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.SetFolderNtfsPermissions, new { fileServer, fullPath, permissions, isProtected, preserveInheritance }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public SystemFile[] Search(string fileServer, string searchText, string[] searchPaths, bool recursive)
        {
            // searchText, searchPaths and recursive are sent as given. An empty searchPaths array
            // is passed through like any other value.
            ApiResponse<SystemFile[]> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.Search, new { fileServer, searchText, searchPaths, recursive }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public byte[] GetFileBinaryChunk(string fileServer, string path, long offset, int length)
        {
            // SendPostContentRequestAsync yields the raw bytes as ApiResponse<byte[]>. offset is a
            // long, so positions at or past 2147483648 can be requested, while length is an int,
            // so one call asks for at most int.MaxValue bytes. For example, reading in 65536-byte
            // chunks means offsets 0, 65536, 131072 and so on.
            ApiResponse<byte[]> resp = AsyncHelpers.RunSync(() => SendPostContentRequestAsync(EnviromentHelper.StorageSpaceGetFileBinaryChunk, new { fileServer, path, offset, length }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public SystemFile GetFile(string fileServer, string path)
        {
            // This is the single-entry counterpart of the array-returning calls and returns one
            // SystemFile for the given path.
            ApiResponse<SystemFile> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile, object>(EnviromentHelper.GetFile, new { fileServer, path }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public void DeleteFile(string fileServer, string path)
        {
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteFile, new { fileServer, path }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void RemoveShare(string fileServer, string fullPath)
        {
            // The share is identified by fileServer and fullPath rather than by a share name.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveShare, new { fileServer, fullPath }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void ShareSetAbeState(string fileServer, string path, bool enabled)
        {
            // This is paired with ShareGetAbeState below. Both address the share by fileServer and
            // path, and the getter reads the state back through ToBool.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ShareSetAbeState, new { fileServer, path, enabled }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }
        public void ShareSetEncyptDataAccess(string fileServer, string path, bool enabled)
        {
            // This is paired with ShareGetEncyptDataAccessStatus, which reads the flag back as a
            // bool from the reply string.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ShareSetEncyptDataAccess, new { fileServer, path, enabled }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }
        public bool ShareGetEncyptDataAccessStatus(string fileServer, string path)
        {
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ShareGetEncyptDataAccessStatus, new { fileServer, path }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public bool ShareGetAbeState(string fileServer, string path)
        {
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ShareGetAbeState, new { fileServer, path }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public void TestRemoteConnection(string remoteServer)
        {
            // remoteServer is the entire body. A normal return only means the response reported
            // success; any failure is thrown with the remote error text.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.TestRemoteConnection, remoteServer));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public bool TestPoolName(string remoteServer, string poolName)
        {
            // remoteServer and poolName are sent together, and the result is ToBool of the reply
            // string.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.TestPoolName, new { remoteServer, poolName }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public List<StoragePool> GetStoragePools(string remoteServer, string namePattern)
        {
            // namePattern is sent unchanged, and the list of StoragePool entries is returned as
            // received.
            ApiResponse<List<StoragePool>> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<StoragePool>, object>(EnviromentHelper.GetStoragePools, new { remoteServer, namePattern }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public List<StorageTier> GetStorageTiers()
        {
            // From here through GetVolume every call is a GET. It either takes no argument or
            // passes its arguments to an EnviromentHelper method that builds the endpoint value.
            ApiResponse<List<StorageTier>> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<StorageTier>>(EnviromentHelper.GetStorageTiers));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public StorageTier[] GetVolumeStorageTiers(string name)
        {
            ApiResponse<StorageTier[]> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<StorageTier[]>(EnviromentHelper.GetVolumeStorageTiers(name)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public StorageTierSize GetStorageTierSize(string name)
        {
            // name is folded into the endpoint by EnviromentHelper.GetStorageTierSize, and the
            // StorageTierSize from the response is returned directly.
            ApiResponse<StorageTierSize> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<StorageTierSize>(EnviromentHelper.GetStorageTierSize(name)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public VirtualDisk GetVirtualDisk(string name)
        {
            ApiResponse<VirtualDisk> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualDisk>(EnviromentHelper.GetVirtualDisk(name)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public List<ClusterResource> GetClusterResources()
        {
            ApiResponse<List<ClusterResource>> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<ClusterResource>>(EnviromentHelper.GetClusterResources));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public Volume[] GetVolume(string name)
        {
            // The result is typed as an array even though one name is given, so callers handle
            // zero or more Volume entries rather than exactly one.
            ApiResponse<Volume[]> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<Volume[]>(EnviromentHelper.GetVolume(name)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public void CreateVolume(string name, bool isCSV, string fileSystem, string storagePool, string size, string resiliency)
        {
            // size is a string rather than a number, so whatever format the caller supplies is
            // sent unchanged. isCSV, fileSystem, storagePool and resiliency go in the same body.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateVolume, new { name, isCSV, fileSystem, storagePool, size, resiliency }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void RemoveVirtualDisk(string name)
        {
            // This is the only delete-verb request in this class. name goes into the endpoint
            // value built by EnviromentHelper.RemoveVirtualDisk.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.RemoveVirtualDisk(name)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void RenameVolume(string name, string newName)
        {
            // This uses the non-generic SendGetRequestAsync. Both names are folded into the
            // endpoint value, and only success or failure comes back.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.RenameVolume(name, newName)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void ResizeStorageTiers(string name, long performanceSize, long capacitySize)
        {
            // performanceSize and capacitySize are longs passed to
            // EnviromentHelper.ResizeStorageTiers, and no response data is read.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.ResizeStorageTiers(name, performanceSize, capacitySize)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public void ResizeVirtualDisk(string name, long size)
        {
            // As with ResizeStorageTiers, the size goes into the endpoint value and nothing but
            // success or failure is returned.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.ResizeVirtualDisk(name, size)));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        public List<StoragePerformanceInfo> GetPerformanceInfo()
        {
            // There is no filter argument, so the list holds every entry the endpoint reports.
            ApiResponse<List<StoragePerformanceInfo>> resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<StoragePerformanceInfo>>(EnviromentHelper.GetPerformanceInfo));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data;
        }

        public bool IsFileServer(string remoteServer, string fileServer)
        {
            // remoteServer and fileServer are sent together, and the bool comes from ToBool on the
            // reply string.
            ApiResponse<string> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.IsFileServer, new { remoteServer, fileServer }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }

        public void MoveResourceToFileServer(string resourceName, string fileServer)
        {
            // resourceName and fileServer are posted in one body. No data is returned, and a
            // failure is thrown with resp.Error.
            ApiResponse resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MoveResourceToFileServer, new { resourceName, fileServer }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
        }

        /// <summary>
        /// The same call as FileOrDirectoryExist above. The anonymous object lists fullPath first,
        /// but the JSON is matched on property names, so the order does not matter.
        /// </summary>
        public bool FileOrDirectoryExists(string fileServer, string fullPath)
        {
            // String here is the System.String alias for string, so the response type is the same
            // ApiResponse<string> used by the other boolean calls. The endpoint member is
            // EnviromentHelper.FileOrDirectoryExists.
            ApiResponse<String> resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.FileOrDirectoryExists, new { fullPath, fileServer }));
            if (!resp.IsSuccess)
            {
                throw new Exception(resp.Error);
            }
            return resp.Data.ToBool();
        }
    }
}
