using TalleRex.Core.Web;
using TalleRex.Providers.OS;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Providers.StorageSpaces.WebServices;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Web.Http;
using System.ComponentModel;
using System.Diagnostics;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;

namespace TalleRex.Providers.StorageSpaces.WebServices
{
    /// <summary>
    /// WebApi service wrapper for class <see cref="StorageSpaceServices"/>        
    /// </summary>
    [RoutePrefix("StorageSpaceServices")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    public class StorageSpaceServicesController : ApiController
    {
        private readonly StorageSpaceServices _service = new StorageSpaceServices();
        
        /// <summary>
        /// GetAllDriveLetters
        /// </summary>
        [Route("GetAllDriveLetters")]
        [HttpGet]
        public List<SystemFile> GetAllDriveLetters()
        {
            return _service.GetAllDriveLetters();            
        }
        
        
        /// <summary>
        /// GetSystemSubFolders
        /// </summary>
        [HttpPost]
        [Route("GetSystemSubFolders")]
        public List<SystemFile> GetSystemSubFolders([FromBody] string path)
        {
            return _service.GetSystemSubFolders(path);            
        }
        
        
        /// <summary>
        /// UpdateStorageSettings
        /// </summary>
        [Route("UpdateStorageSettings")]
        [HttpPost]
        public void UpdateStorageSettings([FromBody] StorageSpaceServicesController.UpdateStorageSettingsArgs body)
        {
            _service.UpdateStorageSettings(body.fileServer, body.fullPath, body.qouteSizeBytes, body.type);            
        }
        [FromBody]
        public class UpdateStorageSettingsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public long qouteSizeBytes;
            public QuotaType type {get;set;}
        }
        
        
        /// <summary>
        /// ClearStorageSettings
        /// </summary>
        [HttpPost]
        [Route("ClearStorageSettings")]
        public void ClearStorageSettings([FromBody] StorageSpaceServicesController.ClearStorageSettingsArgs body)
        {
            _service.ClearStorageSettings(body.fileServer, body.fullPath, body.uncPath);            
        }
        [FromBody]
        public class ClearStorageSettingsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public string uncPath {get;set;}
        }
        
        
        /// <summary>
        /// UpdateFolderQuota
        /// </summary>
        [Route("UpdateFolderQuota")]
        [HttpPost]
        public void UpdateFolderQuota([FromBody] StorageSpaceServicesController.UpdateFolderQuotaArgs body)
        {
            _service.UpdateFolderQuota(body.fileServer, body.fullPath, body.qouteSizeBytes, body.type, body.administratorEmail, body.limitPercent);            
        }
        [FromBody]
        public class UpdateFolderQuotaArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public long qouteSizeBytes;
            public QuotaType type {get;set;}
            public string administratorEmail {get;set;}
            public int? limitPercent;
        }
        
        
        /// <summary>
        /// CreateFolder
        /// </summary>
        [HttpPost]
        [Route("CreateFolder")]
        public void CreateFolder([FromBody] StorageSpaceServicesController.CreateFolderArgs body)
        {
            _service.CreateFolder(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class CreateFolderArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// IsUserHasNtfsPermissionsOnFolder
        /// </summary>
        [Route("IsUserHasNtfsPermissionsOnFolder")]
        [HttpPost]
        public bool IsUserHasNtfsPermissionsOnFolder([FromBody] StorageSpaceServicesController.IsUserHasNtfsPermissionsOnFolderArgs body)
        {
            return _service.IsUserHasNtfsPermissionsOnFolder(body.uncPath, body.principalName);            
        }
        [FromBody]
        public class IsUserHasNtfsPermissionsOnFolderArgs
        {
            public string uncPath {get;set;}
            public string principalName {get;set;}
        }
        
        
        /// <summary>
        /// IsNtfsPermissionsHasIssues
        /// </summary>
        [HttpPost]
        [Route("IsNtfsPermissionsHasIssues")]
        public bool IsNtfsPermissionsHasIssues([FromBody] string uncPath)
        {
            return _service.IsNtfsPermissionsHasIssues(uncPath);            
        }
        
        
        /// <summary>
        /// ShareFolder
        /// </summary>
        [Route("ShareFolder")]
        [HttpPost]
        public StorageSpaceFolderShare ShareFolder([FromBody] StorageSpaceServicesController.ShareFolderArgs body)
        {
            return _service.ShareFolder(body.fileServer, body.fullPath, body.shareName, body.accounts);            
        }
        [FromBody]
        public class ShareFolderArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public string shareName {get;set;}
            public SharePermission[] accounts {get;set;}
        }
        
        
        /// <summary>
        /// ShareFolderForAccounts
        /// </summary>
        [Route("ShareFolderForAccounts")]
        [HttpPost]
        public StorageSpaceFolderShare ShareFolderForAccounts([FromBody] StorageSpaceServicesController.ShareFolderForAccountsArgs body)
        {
            return _service.ShareFolderForAccounts(body.fileServer, body.fullPath, body.shareName, body.accountNames);            
        }
        [FromBody]
        public class ShareFolderForAccountsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public string shareName {get;set;}
            public string[] accountNames {get;set;}
        }
        
        
        /// <summary>
        /// GetFolderQuota
        /// </summary>
        [Route("GetFolderQuota")]
        [HttpPost]
        public Quota GetFolderQuota([FromBody] StorageSpaceServicesController.GetFolderQuotaArgs body)
        {
            return _service.GetFolderQuota(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class GetFolderQuotaArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// DeleteFolder
        /// </summary>
        [HttpPost]
        [Route("DeleteFolder")]
        public void DeleteFolder([FromBody] StorageSpaceServicesController.DeleteFolderArgs body)
        {
            _service.DeleteFolder(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class DeleteFolderArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// RenameFolder
        /// </summary>
        [HttpPost]
        [Route("RenameFolder")]
        public bool RenameFolder([FromBody] StorageSpaceServicesController.RenameFolderArgs body)
        {
            return _service.RenameFolder(body.fileServer, body.originalPath, body.newName);            
        }
        [FromBody]
        public class RenameFolderArgs
        {
            public string fileServer {get;set;}
            public string originalPath {get;set;}
            public string newName {get;set;}
        }
        
        
        /// <summary>
        /// FolderIsEmpty
        /// </summary>
        [HttpPost]
        [Route("FolderIsEmpty")]
        public bool FolderIsEmpty([FromBody] StorageSpaceServicesController.FolderIsEmptyArgs body)
        {
            return _service.FolderIsEmpty(body.fileServer, body.path);            
        }
        [FromBody]
        public class FolderIsEmptyArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
        }
        
        
        /// <summary>
        /// FileExists
        /// </summary>
        [Route("FileExists")]
        [HttpPost]
        public bool FileExists([FromBody] StorageSpaceServicesController.FileExistsArgs body)
        {
            return _service.FileExists(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class FileExistsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// FileOrDirectoryExists
        /// </summary>
        [Route("FileOrDirectoryExists")]
        [HttpPost]
        public bool FileOrDirectoryExists([FromBody] StorageSpaceServicesController.FileOrDirectoryExistsArgs body)
        {
            return _service.FileOrDirectoryExists(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class FileOrDirectoryExistsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// GetFolderNtfsPermissions
        /// </summary>
        [Route("GetFolderNtfsPermissions")]
        [HttpPost]
        public UserPermission[] GetFolderNtfsPermissions([FromBody] StorageSpaceServicesController.GetFolderNtfsPermissionsArgs body)
        {
            return _service.GetFolderNtfsPermissions(body.fileServer, body.fullPath, body.permissions);            
        }
        [FromBody]
        public class GetFolderNtfsPermissionsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public UserPermission[] permissions {get;set;}
        }
        
        
        /// <summary>
        /// SetFolderNtfsPermissions
        /// </summary>
        [HttpPost]
        [Route("SetFolderNtfsPermissions")]
        public string[] SetFolderNtfsPermissions([FromBody] StorageSpaceServicesController.SetFolderNtfsPermissionsArgs body)
        {
            return _service.SetFolderNtfsPermissions(body.fileServer, body.fullPath, body.permissions, body.isProtected, body.preserveInheritance);            
        }
        [FromBody]
        public class SetFolderNtfsPermissionsArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
            public UserPermission[] permissions {get;set;}
            public bool isProtected;
            public bool preserveInheritance;
        }
        
        
        /// <summary>
        /// Search
        /// </summary>
        [HttpPost]
        [Route("Search")]
        public SystemFile[] Search([FromBody] StorageSpaceServicesController.SearchArgs body)
        {
            return _service.Search(body.fileServer, body.searchText, body.searchPaths, body.recursive);            
        }
        [FromBody]
        public class SearchArgs
        {
            public string fileServer {get;set;}
            public string searchText {get;set;}
            public string[] searchPaths {get;set;}
            public bool recursive;
        }
        
        
        /// <summary>
        /// GetFileBinaryChunk
        /// </summary>
        [HttpPost]
        [Route("GetFileBinaryChunk")]
        public byte[] GetFileBinaryChunk([FromBody] StorageSpaceServicesController.GetFileBinaryChunkArgs body)
        {
            return _service.GetFileBinaryChunk(body.fileServer, body.path, body.offset, body.length);            
        }
        [FromBody]
        public class GetFileBinaryChunkArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
            public long offset;
            public int length;
        }
        
        
        /// <summary>
        /// GetFile
        /// </summary>
        [HttpPost]
        [Route("GetFile")]
        public SystemFile GetFile([FromBody] StorageSpaceServicesController.GetFileArgs body)
        {
            return _service.GetFile(body.fileServer, body.path);            
        }
        [FromBody]
        public class GetFileArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
        }
        
        
        /// <summary>
        /// GetFilesAndDirectoriesRecursive
        /// </summary>
        [HttpPost]
        [Route("GetFilesAndDirectoriesRecursive")]
        public FileCheckResult[] GetFilesAndDirectoriesRecursive([FromBody] string path)
        {
            return _service.GetFilesAndDirectoriesRecursive(path);            
        }
        
        
        /// <summary>
        /// IsDirectoryReadable
        /// </summary>
        [Route("IsDirectoryReadable")]
        [HttpPost]
        public bool IsDirectoryReadable([FromBody] string path)
        {
            return _service.IsDirectoryReadable(path);            
        }
        
        
        /// <summary>
        /// DeleteFile
        /// </summary>
        [Route("DeleteFile")]
        [HttpPost]
        public void DeleteFile([FromBody] StorageSpaceServicesController.DeleteFileArgs body)
        {
            _service.DeleteFile(body.fileServer, body.path);            
        }
        [FromBody]
        public class DeleteFileArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
        }
        
        
        /// <summary>
        /// RemoveShare
        /// </summary>
        [HttpPost]
        [Route("RemoveShare")]
        public void RemoveShare([FromBody] StorageSpaceServicesController.RemoveShareArgs body)
        {
            _service.RemoveShare(body.fileServer, body.fullPath);            
        }
        [FromBody]
        public class RemoveShareArgs
        {
            public string fileServer {get;set;}
            public string fullPath {get;set;}
        }
        
        
        /// <summary>
        /// ShareSetAbeState
        /// </summary>
        [Route("ShareSetAbeState")]
        [HttpPost]
        public void ShareSetAbeState([FromBody] StorageSpaceServicesController.ShareSetAbeStateArgs body)
        {
            _service.ShareSetAbeState(body.fileServer, body.path, body.enabled);            
        }
        [FromBody]
        public class ShareSetAbeStateArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
            public bool enabled;
        }
        
        
        /// <summary>
        /// ShareSetEncyptDataAccess
        /// </summary>
        [HttpPost]
        [Route("ShareSetEncyptDataAccess")]
        public void ShareSetEncyptDataAccess([FromBody] StorageSpaceServicesController.ShareSetEncyptDataAccessArgs body)
        {
            _service.ShareSetEncyptDataAccess(body.fileServer, body.path, body.enabled);            
        }
        [FromBody]
        public class ShareSetEncyptDataAccessArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
            public bool enabled;
        }
        
        
        /// <summary>
        /// ShareGetEncyptDataAccessStatus
        /// </summary>
        [Route("ShareGetEncyptDataAccessStatus")]
        [HttpPost]
        public bool ShareGetEncyptDataAccessStatus([FromBody] StorageSpaceServicesController.ShareGetEncyptDataAccessStatusArgs body)
        {
            return _service.ShareGetEncyptDataAccessStatus(body.fileServer, body.path);            
        }
        [FromBody]
        public class ShareGetEncyptDataAccessStatusArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
        }
        
        
        /// <summary>
        /// ShareGetAbeState
        /// </summary>
        [HttpPost]
        [Route("ShareGetAbeState")]
        public bool ShareGetAbeState([FromBody] StorageSpaceServicesController.ShareGetAbeStateArgs body)
        {
            return _service.ShareGetAbeState(body.fileServer, body.path);            
        }
        [FromBody]
        public class ShareGetAbeStateArgs
        {
            public string fileServer {get;set;}
            public string path {get;set;}
        }
        
        
        /// <summary>
        /// TestRemoteConnection
        /// </summary>
        [Route("TestRemoteConnection")]
        [HttpPost]
        public void TestRemoteConnection([FromBody] string remoteServer)
        {
            _service.TestRemoteConnection(remoteServer);            
        }
        
        
        /// <summary>
        /// TestPoolName
        /// </summary>
        [HttpPost]
        [Route("TestPoolName")]
        public bool TestPoolName([FromBody] StorageSpaceServicesController.TestPoolNameArgs body)
        {
            return _service.TestPoolName(body.remoteServer, body.poolName);            
        }
        [FromBody]
        public class TestPoolNameArgs
        {
            public string remoteServer {get;set;}
            public string poolName {get;set;}
        }
        
        
        /// <summary>
        /// GetStoragePools
        /// </summary>
        [Route("GetStoragePools")]
        [HttpPost]
        public List<StoragePool> GetStoragePools([FromBody] StorageSpaceServicesController.GetStoragePoolsArgs body)
        {
            return _service.GetStoragePools(body.remoteServer, body.namePattern);            
        }
        [FromBody]
        public class GetStoragePoolsArgs
        {
            public string remoteServer {get;set;}
            public string namePattern {get;set;}
        }
        
        
        /// <summary>
        /// GetStorageTiers
        /// </summary>
        [HttpGet]
        [Route("GetStorageTiers")]
        public List<StorageTier> GetStorageTiers()
        {
            return _service.GetStorageTiers();            
        }
        
        
        /// <summary>
        /// GetVolumeStorageTiers
        /// </summary>
        [Route("GetVolumeStorageTiers/{name}")]
        [HttpGet]
        public List<StorageTier> GetVolumeStorageTiers(string name)
        {
            return _service.GetVolumeStorageTiers(name);            
        }
        
        
        /// <summary>
        /// GetStorageTierSize
        /// </summary>
        [Route("GetStorageTierSize/{name}")]
        [HttpGet]
        public StorageTierSize GetStorageTierSize(string name)
        {
            return _service.GetStorageTierSize(name);            
        }
        
        
        /// <summary>
        /// GetVirtualDisk
        /// </summary>
        [Route("GetVirtualDisk/{name}")]
        [HttpGet]
        public VirtualDisk GetVirtualDisk(string name)
        {
            return _service.GetVirtualDisk(name);            
        }
        
        
        /// <summary>
        /// GetVolume
        /// </summary>
        [Route("GetVolume/{name}")]
        [HttpGet]
        public Volume[] GetVolume(string name)
        {
            return _service.GetVolume(name);            
        }
        
        
        /// <summary>
        /// CreateVolume
        /// </summary>
        [Route("CreateVolume")]
        [HttpPost]
        public void CreateVolume([FromBody] StorageSpaceServicesController.CreateVolumeArgs body)
        {
            _service.CreateVolume(body.name, body.isCSV, body.fileSystem, body.storagePool, body.size, body.resiliency);            
        }
        [FromBody]
        public class CreateVolumeArgs
        {
            public string name {get;set;}
            public bool isCSV;
            public string fileSystem {get;set;}
            public string storagePool {get;set;}
            public string size {get;set;}
            public string resiliency {get;set;}
        }
        
        
        /// <summary>
        /// RemoveVirtualDisk
        /// </summary>
        [Route("RemoveVirtualDisk/{name}")]
        [HttpDelete]
        public void RemoveVirtualDisk(string name)
        {
            _service.RemoveVirtualDisk(name);            
        }
        
        
        /// <summary>
        /// RenameVolume
        /// </summary>
        [Route("RenameVolume/{name}/{newName}")]
        [HttpGet]
        public void RenameVolume(string name, string newName)
        {
            _service.RenameVolume(name, newName);            
        }
        
        
        /// <summary>
        /// ResizeStorageTiers
        /// </summary>
        [HttpGet]
        [Route("ResizeStorageTiers/{name}/{performanceSize}/{capacitySize}")]
        public void ResizeStorageTiers(string name, long performanceSize, long capacitySize)
        {
            _service.ResizeStorageTiers(name, performanceSize, capacitySize);            
        }
        
        
        /// <summary>
        /// ResizeVirtualDisk
        /// </summary>
        [HttpGet]
        [Route("ResizeVirtualDisk/{name}/{size}")]
        public void ResizeVirtualDisk(string name, long size)
        {
            _service.ResizeVirtualDisk(name, size);            
        }
        
        
        /// <summary>
        /// GetPerformanceInfo
        /// </summary>
        [HttpGet]
        [Route("GetPerformanceInfo")]
        public List<StoragePerformanceInfo> GetPerformanceInfo()
        {
            return _service.GetPerformanceInfo();            
        }
        
        
        /// <summary>
        /// IsFileServer
        /// </summary>
        [Route("IsFileServer")]
        [HttpPost]
        public bool IsFileServer([FromBody] StorageSpaceServicesController.IsFileServerArgs body)
        {
            return _service.IsFileServer(body.remoteServer, body.fileServer);            
        }
        [FromBody]
        public class IsFileServerArgs
        {
            public string remoteServer {get;set;}
            public string fileServer {get;set;}
        }
        
        
        /// <summary>
        /// GetClusterResources
        /// </summary>
        [Route("GetClusterResources")]
        [HttpGet]
        public List<ClusterResource> GetClusterResources()
        {
            return _service.GetClusterResources();            
        }
        
        
        /// <summary>
        /// MoveResourceToFileServer
        /// </summary>
        [HttpPost]
        [Route("MoveResourceToFileServer")]
        public void MoveResourceToFileServer([FromBody] StorageSpaceServicesController.MoveResourceToFileServerArgs body)
        {
            _service.MoveResourceToFileServer(body.resourceName, body.fileServer);            
        }
        [FromBody]
        public class MoveResourceToFileServerArgs
        {
            public string resourceName {get;set;}
            public string fileServer {get;set;}
        }
        
        
        /// <summary>
        /// GetClusterStoragePath
        /// </summary>
        [HttpGet]
        [Route("GetClusterStoragePath")]
        public string GetClusterStoragePath()
        {
            return _service.GetClusterStoragePath();            
        }
        
        
        /// <summary>
        /// IsClusterSharedVolume
        /// </summary>
        [Route("IsClusterSharedVolume/{volumeName}")]
        [HttpGet]
        public bool IsClusterSharedVolume(string volumeName)
        {
            return _service.IsClusterSharedVolume(volumeName);            
        }
        
    }
}
