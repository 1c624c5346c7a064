using System;
using System.ComponentModel;
using System.Web.Http;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.OS;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Providers.StorageSpaces.S2D;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.StorageSpaces;


namespace TalleRex.EnterpriseServer.WebServices {
    /// <summary>
    /// Summary description for esStorageSpaces
    /// </summary>
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefix("esStorageSpaces")]
    public class esStorageSpacesController : ApiController {
        
        [FromBody]
        public class GetStorageSpaceLevelsPagedArgs {
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        
        
        [Route("GetStorageSpaceLevelsPaged")]
        [HttpPost]
        public TalleRex.Providers.StorageSpaces.StorageSpaceLevelPaged GetStorageSpaceLevelsPaged([FromBody] GetStorageSpaceLevelsPagedArgs body) {
            return _service.GetStorageSpaceLevelsPaged(body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
        
        [Route("GetStorageSpaceLevelById/{id}")]
        [HttpGet]
        [MethodAccess("SpaceStorageLevels", RoleAccessType.User)]
        public TalleRex.Providers.StorageSpaces.StorageSpaceLevel GetStorageSpaceLevelById(int id) {
            return _service.GetStorageSpaceLevelById(id);
        }

        [Route("CheckIsStorageSpacePathInUse/{serverId}/{currentServiceId}")]
        [HttpPost]
        public bool CheckIsStorageSpacePathInUse(int serverId, [FromBody] string path, int currentServiceId) {
            return _service.CheckIsStorageSpacePathInUse(serverId, path, currentServiceId);
        }

        [FromBody]
        public class SaveStorageSpaceLevelArgs {
            public TalleRex.Providers.StorageSpaces.StorageSpaceLevel level;
            public System.Collections.Generic.List<ResourceGroupInfo> groups { get; set; }
        }
        
        [Route("SaveStorageSpaceLevel")]
        [MethodAccess("SpaceStorageLevels", RoleAccessType.Admin)]
        [HttpPost]
        public TalleRex.Providers.ResultObjects.IntResult SaveStorageSpaceLevel([FromBody] SaveStorageSpaceLevelArgs body) {
            return _service.SaveStorageSpaceLevel(body.level, body.groups);
        }
        
        [Route("GetStorageSpaceFoldersByStorageSpaceId/{id}")]
        [HttpGet]
        public System.Collections.Generic.List<TalleRex.Providers.StorageSpaces.StorageSpaceFolder> GetStorageSpaceFoldersByStorageSpaceId(int id) {
            return _service.GetStorageSpaceFoldersByStorageSpaceId(id);
        }
        
        [Route("GetLevelResourceGroups/{id}")]
        [HttpGet]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.ResourceGroupInfo> GetLevelResourceGroups(int id) {
            return _service.GetLevelResourceGroups(id);
        }
        
        [Route("SaveLevelResourceGroups/{levelId}")]
        [HttpPost]
        [MethodAccess("SpaceStorageLevels", RoleAccessType.Admin)]
        public TalleRex.Providers.Common.ResultObject SaveLevelResourceGroups(int levelId, [FromBody] List<ResourceGroupInfo> newGroups) {
            return _service.SaveLevelResourceGroups(levelId, newGroups);
        }
        
        [Route("RemoveStorageSpaceLevel/{id}")]
        [HttpDelete]
        [MethodAccess("SpaceStorageLevels", RoleAccessType.Delete)]
        public TalleRex.Providers.Common.ResultObject RemoveStorageSpaceLevel(int id) {
            return _service.RemoveStorageSpaceLevel(id);
        }
        
        [FromBody]
        public class GetStorageSpacesPagedArgs {
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool loadUsage;
        }
        
        [Route("GetStorageSpacesPaged")]
        [HttpPost]
        public TalleRex.Providers.StorageSpaces.StorageSpacesPaged GetStorageSpacesPaged([FromBody] GetStorageSpacesPagedArgs body) {
            return _service.GetStorageSpacesPaged(body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.loadUsage);
        }
        
        [Route("GetStorageSpacesByLevelId/{levelId}")]
        [HttpGet]
        public System.Collections.Generic.List<TalleRex.Providers.StorageSpaces.StorageSpace> GetStorageSpacesByLevelId(int levelId) {
            return _service.GetStorageSpacesByLevelId(levelId);
        }
        
        [Route("GetStorageSpaceById/{id}")]
        [HttpGet]
        [MethodAccess("SpaceStorages", RoleAccessType.User)]
        public TalleRex.Providers.StorageSpaces.StorageSpace GetStorageSpaceById(int id) {
            return _service.GetStorageSpaceById(id);
        }
        
        [Route("SaveStorageSpace")]
        [MethodAccess("SpaceStorages", RoleAccessType.Admin)]
        [HttpPost]
        public TalleRex.Providers.ResultObjects.IntResult SaveStorageSpace([FromBody] TalleRex.Providers.StorageSpaces.StorageSpace space) {
            return _service.SaveStorageSpace(space);
        }
        
        [Route("RemoveStorageSpace/{id}")]
        [HttpDelete]
        [MethodAccess("SpaceStorages", RoleAccessType.Delete)]
        public TalleRex.Providers.Common.ResultObject RemoveStorageSpace(int id) {
            return _service.RemoveStorageSpace(id);
        }
        
        [Route("GetDriveLetters/{serviceId}")]
        [HttpGet]
        public TalleRex.Providers.OS.SystemFile[] GetDriveLetters(int serviceId) {
            return _service.GetDriveLetters(serviceId);
        }
        
        [Route("GetSystemSubFolders/{serviceId}")]
        [HttpPost]
        public TalleRex.Providers.OS.SystemFile[] GetSystemSubFolders(int serviceId, [FromBody] string path) {
            return _service.GetSystemSubFolders(serviceId, path);
        }
        
        [Route("SetStorageSpaceFolderAbeStatus/{storageSpaceFolderId}/{enabled}")]
        [HttpPatch]
        public void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled) {
            _service.SetStorageSpaceFolderAbeStatus(storageSpaceFolderId, enabled);
        }
        
        [Route("GetStorageSpaceFolderAbeStatus/{storageSpaceFolderId}")]
        [HttpGet]
        public bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId) {
            return _service.GetStorageSpaceFolderAbeStatus(storageSpaceFolderId);
        }
        
        [Route("SetStorageSpaceFolderEncryptDataAccessStatus/{storageSpaceFolderId}/{enabled}")]
        [HttpPatch]
        public void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled) {
            _service.SetStorageSpaceFolderEncryptDataAccessStatus(storageSpaceFolderId, enabled);
        }
        
        [Route("GetStorageSpaceFolderEncryptDataAccessStatus/{storageSpaceFolderId}")]
        [HttpGet]
        public bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId) {
            return _service.GetStorageSpaceFolderEncryptDataAccessStatus(storageSpaceFolderId);
        }
        
        [Route("GetStorageSpaceFolderById/{folderId}")]
        [HttpGet]
        public TalleRex.Providers.StorageSpaces.StorageSpaceFolder GetStorageSpaceFolderById(int folderId) {
            return _service.GetStorageSpaceFolderById(folderId);
        }
        
        [FromBody]
        public class UpdateStorageSpaceNotificationsArgs {
            public string administratorEmail { get; set; }
            public int storageSpaceFolderId;
            public System.Nullable<int> limitPercent;
            public int storageSpaceId;
        }

        [Route("UpdateStorageSpaceNotifications")]
        [HttpPost]
        public TalleRex.Providers.Common.ResultObject UpdateStorageSpaceNotifications([FromBody] UpdateStorageSpaceNotificationsArgs body) {
            return _service.UpdateStorageSpaceNotifications(body.storageSpaceFolderId, body.administratorEmail, body.limitPercent, body.storageSpaceId);
        }
        
        [Route("DeleteFile/{storageSpaceFolderId}")]
        [HttpDelete]
        public void DeleteFile(int storageSpaceFolderId, [FromBody] string path) {
            _service.DeleteFile(storageSpaceFolderId, path);
        }
        
        [Route("GetFileInfo/{storageSpaceFolderId}")]
        [HttpPost]
        public TalleRex.Providers.OS.SystemFile GetFileInfo(int storageSpaceFolderId, [FromBody] string path) {
            return _service.GetFileInfo(storageSpaceFolderId, path);
        }
        
        [Route("GetStorageVolumesSupportedServices")]
        [HttpGet]
        public TalleRex.EnterpriseServer.ServiceInfo[] GetStorageVolumesSupportedServices() {
            return _service.GetStorageVolumesSupportedServices();
        }
        
        [Route("GetSuitableStoragePool/{serviceId}")]
        [HttpPost]
        public TalleRex.Providers.StorageSpaces.S2D.StoragePool GetSuitableStoragePool(int serviceId, [FromBody] string remoteServer) {
            return _service.GetSuitableStoragePool(serviceId, remoteServer);
        }

        [Route("TestRemoteConnection/{serviceId}")]
        [HttpPost]
        public bool TestRemoteConnection(int serviceId, [FromBody] string remoteServer) {
            return _service.TestRemoteConnection(serviceId, remoteServer);
        }

        [Route("TestPoolName/{serviceId}/{poolName}")]
        [HttpPost]
        public bool TestPoolName(int serviceId, [FromBody] string remoteServer, string poolName) {
            return _service.TestPoolName(serviceId, remoteServer, poolName);
        }

        [FromBody]
        public class IsFileServerArgs {
            public int serviceId;
            public string remoteServer { get; set; }
            public string fileServer { get; set; }
        }
        
        [Route("IsFileServer")]
        [HttpPost]
        public bool IsFileServer([FromBody] IsFileServerArgs body) {
            return _service.IsFileServer(body.serviceId, body.remoteServer, body.fileServer);
        }
        
        [Route("GetStoragePool/{serviceId}/{poolName}")]
        [HttpPost]
        public TalleRex.Providers.StorageSpaces.S2D.StoragePool GetStoragePool(int serviceId, [FromBody] string remoteServer, string poolName) {
            return _service.GetStoragePool(serviceId, remoteServer, poolName);
        }
        
        [Route("IsParityResiliencySupported/{serviceId}")]
        [HttpGet]
        public bool IsParityResiliencySupported(int serviceId) {
            return _service.IsParityResiliencySupported(serviceId);
        }
        
        [FromBody]
        public class GetStorageVolumesPagedArgs {
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool loadUsage;
        }
        
        [Route("GetStorageVolumesPaged")]
        [HttpPost]
        public TalleRex.EnterpriseServer.Base.StorageVolumesPaged GetStorageVolumesPaged([FromBody] GetStorageVolumesPagedArgs body) {
            return _service.GetStorageVolumesPaged(body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.loadUsage);
        }
        
        [Route("GetStorageVolumeById/{id}")]
        [HttpGet]
        [MethodAccess("StorageVolumes", RoleAccessType.User)]
        public TalleRex.Providers.StorageSpaces.S2D.StorageVolume GetStorageVolumeById(int id) {
            return _service.GetStorageVolumeById(id);
        }
        
        [Route("GetStorageVolumeForImport/{serviceId}")]
        [HttpGet]
        [MethodAccess("StorageVolumes", RoleAccessType.User)]
        public TalleRex.Providers.StorageSpaces.S2D.Volume[] GetStorageVolumeForImport(int serviceId) {
            return _service.GetStorageVolumeForImport(serviceId);
        }
        
        [Route("ImportStorageVolumes/{serviceId}")]
        [HttpPost]
        [MethodAccess("StorageVolumes", RoleAccessType.User)]
        public TalleRex.Providers.ResultObjects.StringResultObject ImportStorageVolumes(int serviceId, [FromBody] string[] volumeNames) {
            return _service.ImportStorageVolumes(serviceId, volumeNames);
        }
        
        [Route("CreateStorageVolume")]
        [MethodAccess("StorageVolumes", RoleAccessType.Create)]
        [HttpPost]
        public TalleRex.Providers.ResultObjects.IntResult CreateStorageVolume([FromBody] TalleRex.Providers.StorageSpaces.S2D.StorageVolume volume) {
            return _service.CreateStorageVolume(volume);
        }
        
        [Route("RenameStorageVolume/{id}/{newName}")]
        [HttpGet]
        [MethodAccess("StorageVolumes", RoleAccessType.Admin)]
        public TalleRex.Providers.ResultObjects.IntResult RenameStorageVolume(int id, string newName) {
            return _service.RenameStorageVolume(id, newName);
        }
        
        [Route("ResizeStorageVolume/{id}/{newSizePerformance}/{newSizeCapacity}")]
        [HttpGet]
        [MethodAccess("StorageVolumes", RoleAccessType.Admin)]
        public TalleRex.Providers.ResultObjects.IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity) {
            return _service.ResizeStorageVolume(id, newSizePerformance, newSizeCapacity);
        }
        
        [Route("RemoveStorageVolume/{id}")]
        [HttpDelete]
        [MethodAccess("StorageVolumes", RoleAccessType.Delete)]
        public TalleRex.Providers.ResultObjects.IntResult RemoveStorageVolume(int id) {
            return _service.RemoveStorageVolume(id);
        }
        
        [Route("GetStorageSpaceDirectInfo/{serviceId}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId) {
            return _service.GetStorageSpaceDirectInfo(serviceId);
        }
        
        [Route("GetStorageTiersInfo/{serviceId}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo GetStorageTiersInfo(int serviceId) {
            return _service.GetStorageTiersInfo(serviceId);
        }
        
        private esStorageSpaces _service = new esStorageSpaces();
    }
}
