/*
 * Exposes file-management operations for a hosting package as HTTP POST actions under the route
 * esFiles/{action}. Each action is a single-expression pass-through to the injected
 * IFilesController, with arguments forwarded unchanged except where fixed null arguments are
 * added. Every action carries a PeerRolesSecurity.Access attribute naming VirtualServerMain and
 * the access type it needs. Read covers listings, content reads, permissions reads and disk space;
 * Write covers edits, copies, moves, archives and permission changes; Delete covers removals;
 * Create covers new files and folders. Where an action takes a package id it is marked
 * PackageId(false), except in ApplyEnableHardQuotaFeature.
 */
using System.Collections.Generic;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.System;

using Microsoft.AspNetCore.Mvc;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Authorize makes ASP.NET Core reject unauthenticated callers before any action runs. The route
/// template turns each public method into esFiles/MethodName, so renaming a method changes its URL.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize]
[Route("[controller]/[action]")]
 public class esFilesController : ControllerBase
 {
     /// <summary>
     /// All actions delegate to this reference, and the action bodies do no work beyond forwarding
     /// to it.
     /// </summary>
     private readonly IFilesController _filesController;

     private readonly SecurityContext _securityContext;

     private readonly ISystemController _systemController;

     /// <summary>
     /// Filled by the ASP.NET Core dependency container; every action dereferences filesController
     /// directly.
     /// </summary>
     public esFilesController(IFilesController filesController, SecurityContext securityContext, ISystemController systemController)
     {
         _filesController = filesController;
         _securityContext = securityContext;
         _systemController = systemController;
     }
     /// <summary>
     /// The only action here without a package id, so no package parameter is marked for the access
     /// rule.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public SystemSettings GetFileManagerSettings() => _filesController.GetFileManagerSettings();

     /// <summary>
     /// The two trailing null arguments are fixed by this endpoint, so callers can supply only the
     /// package id.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public string GetHomeFolder([PackageId(false)] int packageId) => _filesController.GetHomeFolder(packageId, null, null);

     /// <summary>
     /// The middle argument is always null here; the paths array is handed on as given.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public string[] GetFullPackagePaths([PackageId(false)] int packageId, string[] paths) => _filesController.GetFullPackagePaths(packageId,null, paths);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public List<SystemFile> GetFiles([PackageId(false)] int packageId, string path, bool includeFiles) => _filesController.GetFiles(packageId, path, includeFiles);

     /// <summary>
     /// startRows and maxRows are not validated in this class and reach the files controller
     /// exactly as posted.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public SystemFile[] GetFilesPaged([PackageId(false)] int packageId, string path, int startRows, int maxRows) => _filesController.GetFilesPaged(packageId, path, startRows, maxRows);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public int GetFilesPagedCount([PackageId(false)] int packageId, string path) => _filesController.GetFilesPagedCount(packageId, path);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public int GetFilesCountRecursive([PackageId(false)] int packageId) => _filesController.GetFilesCountRecursive(packageId);

     /// <summary>
     /// AiExposed is absent from this action onward, except on GetFilePermissions and
     /// GetFolderGraph further down.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public List<SystemFile> GetFilesByMask([PackageId(false)] int packageId, string path, string filesMask) => _filesController.GetFilesByMask(packageId, path, filesMask);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public List<SystemFileData> GetFilesByPaths([PackageId(false)] int packageId, string[] paths) => _filesController.GetFilesByPaths(packageId, paths);

    /// <summary>
    /// The whole file content comes back in one byte array, while GetFileBinaryChunk below reads
    /// only the part at offset and length.
    /// </summary>
    [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public byte[] GetFileBinaryContent([PackageId(false)] int packageId, string path) => _filesController.GetFileBinaryContent(packageId, path);

    /// <summary>
    /// encoding is a plain string forwarded as is, so accepted values are decided by the files
    /// controller.
    /// </summary>
    [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public byte[] GetFileBinaryContentUsingEncoding([PackageId(false)] int packageId, string path, string encoding) => _filesController.GetFileBinaryContentUsingEncoding(packageId, path, encoding);

    /// <summary>
    /// Needs Write rather than Read access, and the int from the files controller is returned
    /// untouched.
    /// </summary>
    [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int UpdateFileBinaryContent([PackageId(false)] int packageId, string path, byte[] content) => _filesController.UpdateFileBinaryContent(packageId, path, content);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int UpdateFileBinaryContentUsingEncoding([PackageId(false)] int packageId, string path, byte[] content,string encoding) => _filesController.UpdateFileBinaryContentUsingEncoding(packageId, path, content, encoding);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public byte[] GetFileBinaryChunk([PackageId(false)] int packageId, string path, int offset, int length) => _filesController.GetFileBinaryChunk(packageId, path, offset, length);

     /// <summary>
     /// Each chunk is forwarded as received, so the order of successive appends is set entirely by
     /// the caller's call order.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int AppendFileBinaryChunk([PackageId(false)] int packageId, string path, byte[] chunk) => _filesController.AppendFileBinaryChunk(packageId, path, chunk);

     /// <summary>
     /// Deleting files here and emptying a directory below are the only actions that require Delete
     /// access.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Delete)]
     public int DeleteFiles([PackageId(false)] int packageId, string[] files) => _filesController.DeleteFiles(packageId, files);

     /// <summary>
     /// ignoreSuspendStatus is forwarded unchanged alongside the path.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Delete)]
     public int CleanDirectory([PackageId(false)] int packageId, string path, bool ignoreSuspendStatus) => _filesController.CleanDirectory(packageId, path, ignoreSuspendStatus);

     /// <summary>
     /// Create access guards only the two actions that make new items: the file here and the folder
     /// below.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Create)]
     public int CreateFile([PackageId(false)] int packageId, string path) => _filesController.CreateFile(packageId, path);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Create)]
     public int CreateFolder([PackageId(false)] int packageId, string path) => _filesController.CreateFolder(packageId, path);

     /// <summary>
     /// Copy, move and rename are classed as Write, not Create, even though copying adds files
     /// under destFolder.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int CopyFiles([PackageId(false)] int packageId, string[] files, string destFolder) => _filesController.CopyFiles(packageId, files, destFolder);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int MoveFiles([PackageId(false)] int packageId, string[] files, string destFolder) => _filesController.MoveFiles(packageId, files, destFolder);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int RenameFile([PackageId(false)] int packageId, string oldPath, string newPath) => _filesController.RenameFile(packageId, oldPath, newPath);

     /// <summary>
     /// UnzipFiles returns nothing while ZipFiles returns an int; both Task variants below return
     /// void.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public void UnzipFiles([PackageId(false)] int packageId, string[] files) => _filesController.UnzipFiles(packageId, files);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int ZipFiles([PackageId(false)] int packageId, string[] files, string archivePath) => _filesController.ZipFiles(packageId, files, archivePath);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public void ZipFilesTask([PackageId(false)] int packageId, string[] files, string archivePath) => _filesController.ZipFilesTask(packageId, files, archivePath);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public void UnzipFilesTask([PackageId(false)] int packageId, string[] files) => _filesController.UnzipFilesTask(packageId, files);

     /// <summary>
     /// Unlike ZipFiles, this also takes rootFolder, which is forwarded before the file list.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int ZipRemoteFiles([PackageId(false)] int packageId, string rootFolder, string[] files, string archivePath) => _filesController.ZipRemoteFiles(packageId, rootFolder, files, archivePath);

     /// <summary>
     /// Creating the database file is classed as Write here rather than Create.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int CreateAccessDatabase([PackageId(false)] int packageId, string dbPath) => _filesController.CreateAccessDatabase(packageId, dbPath);

     /// <summary>
     /// Needs only Read access and returns the files controller's int unchanged.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     public int CalculatePackageDiskspace([PackageId(false)] int packageId) => _filesController.CalculatePackageDiskspace(packageId);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public UserPermission[] GetFilePermissions([PackageId(false)] int packageId, string path) => _filesController.GetFilePermissions(packageId, path);

     /// <summary>
     /// resetChildPermissions is forwarded together with the user list. GetFilePermissions above
     /// returns the same UserPermission type, so its output can be posted back here.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public int SetFilePermissions([PackageId(false)] int packageId, string path, UserPermission[] users, bool resetChildPermissions) => _filesController.SetFilePermissions(packageId, path, users, resetChildPermissions);

     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Read)]
     [AiExposed]
     public FolderGraph GetFolderGraph([PackageId(false)] int packageId, string path) => _filesController.GetFolderGraph(packageId, path);

     /// <summary>
     /// The actions array is handed over whole, with no ordering or filtering in this class.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write)]
     public void ExecuteSyncActions([PackageId(false)] int packageId, FileSyncAction[] actions) => _filesController.ExecuteSyncActions(packageId, actions);

     /// <summary>
     /// This is the only package-id parameter without a PackageId attribute, and the only action
     /// whose access rule also restricts AccountTypes to ServiceOnly.
     /// </summary>
     [HttpPost]
     [PeerRolesSecurity.Access(PeerPerm.VirtualServerMain, RoleAccessType.Write, AccountTypes = PeerPermContext.ServiceOnly)]
     public int ApplyEnableHardQuotaFeature(int packageId) => this._filesController.ApplyEnableHardQuotaFeature(packageId);
 }
