using System.Web;
using System.Web.Http;
using System.Collections.Generic;
using System.ComponentModel;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Providers.OS;
using TalleRex.Core;
using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esFiles
	/// </summary>
	[RoutePrefix("esFiles")]
	[ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	public class esFilesController : ApiController
	{
        private esFiles _service = new esFiles();

        [Route("GetFileManagerSettings")]
        [HttpGet]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public SystemSettings GetFileManagerSettings()
        {
            return this._service.GetFileManagerSettings();
        }

        [Route("GetHomeFolder/{packageId}")]
        [HttpGet]
        public string GetHomeFolder(int packageId)
        {
            return this._service.GetHomeFolder(
                packageId
            );
        }

        [Route("GetFiles/{packageId}/{includeFiles}")]
        [HttpPost]
        public System.Collections.Generic.List<TalleRex.Providers.OS.SystemFile> GetFiles(int packageId, [FromBody] string path, bool includeFiles)
        {
            return this._service.GetFiles(
                packageId,
                path,
                includeFiles
            );
        }

        [Route("GetFilesByMask")]
        [HttpPost]
        public System.Collections.Generic.List<TalleRex.Providers.OS.SystemFile> GetFilesByMask([FromBody] GetFilesByMaskArgs body)
        {
            return this._service.GetFilesByMask(
                body.packageId,
                body.path,
                body.filesMask
            );
        }

        [Route("GetFileBinaryContent/{packageId}")]
        [HttpPost]
        public byte[] GetFileBinaryContent(int packageId, [FromBody] string path)
        {
            return this._service.GetFileBinaryContent(
                packageId,
                path
            );
        }

        [Route("GetFileBinaryContentUsingEncoding")]
        [HttpPost]
        public byte[] GetFileBinaryContentUsingEncoding([FromBody] GetFileBinaryContentUsingEncodingArgs body)
        {
            return this._service.GetFileBinaryContentUsingEncoding(
                body.packageId,
                body.path,
                body.encoding
            );
        }

        [Route("UpdateFileBinaryContent")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateFileBinaryContent([FromBody] UpdateFileBinaryContentArgs body)
        {
            return this._service.UpdateFileBinaryContent(
                body.packageId,
                body.path,
                body.content
            );
        }

        [Route("UpdateFileBinaryContentUsingEncoding")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateFileBinaryContentUsingEncoding([FromBody] UpdateFileBinaryContentUsingEncodingArgs body)
        {
            return this._service.UpdateFileBinaryContentUsingEncoding(
                body.packageId,
                body.path,
                body.content,
                body.encoding
            );
        }

        [Route("GetFileBinaryChunk")]
        [HttpPost]
        public byte[] GetFileBinaryChunk([FromBody] GetFileBinaryChunkArgs body)
        {
            return this._service.GetFileBinaryChunk(
                body.packageId,
                body.path,
                body.offset,
                body.length
            );
        }

        [Route("AppendFileBinaryChunk")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int AppendFileBinaryChunk([FromBody] AppendFileBinaryChunkArgs body)
        {
            return this._service.AppendFileBinaryChunk(
                body.packageId,
                body.path,
                body.chunk
            );
        }

        [Route("DeleteFiles/{packageId}")]
        [HttpDelete]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Delete)]
        public int DeleteFiles(int packageId, [FromBody] string[] files)
        {
            return this._service.DeleteFiles(
                packageId,
                files
            );
        }

        [Route("CreateFile/{packageId}")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Add)]
        public int CreateFile(int packageId, [FromBody] string path)
        {
            return this._service.CreateFile(
                packageId,
                path
            );
        }

        [Route("CreateFolder/{packageId}")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Add)]
        public int CreateFolder(int packageId, [FromBody] string path)
        {
            return this._service.CreateFolder(
                packageId,
                path
            );
        }

        [Route("CopyFiles")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int CopyFiles([FromBody] CopyFilesArgs body)
        {
            return this._service.CopyFiles(
                body.packageId,
                body.files,
                body.destFolder
            );
        }

        [Route("MoveFiles")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int MoveFiles([FromBody] MoveFilesArgs body)
        {
            return this._service.MoveFiles(
                body.packageId,
                body.files,
                body.destFolder
            );
        }

        [Route("RenameFile")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int RenameFile([FromBody] RenameFileArgs body)
        {
            return this._service.RenameFile(
                body.packageId,
                body.oldPath,
                body.newPath
            );
        }

        [Route("UnzipFiles/{packageId}")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public void UnzipFiles(int packageId, [FromBody] string[] files)
        {
            this._service.UnzipFiles(
                packageId,
                files
            );
        }

        [Route("ZipFiles")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int ZipFiles([FromBody] ZipFilesArgs body)
        {
            return this._service.ZipFiles(
                body.packageId,
                body.files,
                body.archivePath
            );
        }

        [Route("ZipRemoteFiles")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int ZipRemoteFiles([FromBody] ZipRemoteFilesArgs body)
        {
            return this._service.ZipRemoteFiles(
                body.packageId,
                body.rootFolder,
                body.files,
                body.archivePath
            );
        }

        [Route("CreateAccessDatabase/{packageId}")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int CreateAccessDatabase(int packageId, [FromBody] string dbPath)
        {
            return this._service.CreateAccessDatabase(
                packageId,
                dbPath
            );
        }

        [Route("CalculatePackageDiskspace/{packageId}")]
        [HttpGet]
        public int CalculatePackageDiskspace(int packageId)
        {
            return this._service.CalculatePackageDiskspace(
                packageId
            );
        }

        [Route("GetFilePermissions/{packageId}")]
        [HttpPost]
        public TalleRex.Providers.OS.UserPermission[] GetFilePermissions(int packageId, [FromBody] string path)
        {
            return this._service.GetFilePermissions(
                packageId,
                path
            );
        }

        [Route("SetFilePermissions")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int SetFilePermissions([FromBody] SetFilePermissionsArgs body)
        {
            return this._service.SetFilePermissions(
                body.packageId,
                body.path,
                body.users,
                body.resetChildPermissions
            );
        }

        [Route("GetFolderGraph/{packageId}")]
        [HttpPost]
        public TalleRex.Providers.OS.FolderGraph GetFolderGraph(int packageId, [FromBody] string path)
        {
            return this._service.GetFolderGraph(
                packageId,
                path
            );
        }

        [Route("ExecuteSyncActions/{packageId}")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFileManager", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public void ExecuteSyncActions(int packageId, [FromBody] TalleRex.Core.FileSyncAction[] actions)
        {
            this._service.ExecuteSyncActions(
                packageId,
                actions
            );
        }

        [Route("ApplyEnableHardQuotaFeature/{packageId}")]
        [HttpGet]
        public int ApplyEnableHardQuotaFeature(int packageId)
        {
            return this._service.ApplyEnableHardQuotaFeature(
                packageId
            );
        }

        [FromBody]
        public class GetFilesByMaskArgs
        {
            public int packageId;
            public string path { get; set; }
            public string filesMask { get; set; }
        }
        [FromBody]
        public class GetFileBinaryContentUsingEncodingArgs
        {
            public int packageId;
            public string path { get; set; }
            public string encoding { get; set; }
        }
        [FromBody]
        public class UpdateFileBinaryContentArgs
        {
            public int packageId;
            public string path { get; set; }
            public byte[] content { get; set; }
        }
        [FromBody]
        public class UpdateFileBinaryContentUsingEncodingArgs
        {
            public int packageId;
            public string path { get; set; }
            public byte[] content { get; set; }
            public string encoding { get; set; }
        }
        [FromBody]
        public class GetFileBinaryChunkArgs
        {
            public int packageId;
            public string path { get; set; }
            public int offset;
            public int length;
        }
        [FromBody]
        public class AppendFileBinaryChunkArgs
        {
            public int packageId;
            public string path { get; set; }
            public byte[] chunk { get; set; }
        }
        [FromBody]
        public class CopyFilesArgs
        {
            public int packageId;
            public string[] files { get; set; }
            public string destFolder { get; set; }
        }
        [FromBody]
        public class MoveFilesArgs
        {
            public int packageId;
            public string[] files { get; set; }
            public string destFolder { get; set; }
        }
        [FromBody]
        public class RenameFileArgs
        {
            public int packageId;
            public string oldPath { get; set; }
            public string newPath { get; set; }
        }
        [FromBody]
        public class ZipFilesArgs
        {
            public int packageId;
            public string[] files { get; set; }
            public string archivePath { get; set; }
        }
        [FromBody]
        public class ZipRemoteFilesArgs
        {
            public int packageId;
            public string rootFolder { get; set; }
            public string[] files { get; set; }
            public string archivePath { get; set; }
        }
        [FromBody]
        public class SetFilePermissionsArgs
        {
            public int packageId;
            public bool resetChildPermissions;
            public string path { get; set; }
            public TalleRex.Providers.OS.UserPermission[] users { get; set; }
        }
	}
}
