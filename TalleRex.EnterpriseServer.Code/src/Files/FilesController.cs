using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Files;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.Files
{
    /// <summary>
    /// The file manager of hosting spaces: every path a caller gives is relative to the space's
    /// home folder and resolved inside it by PackagePathResolver (a path that leaves the folder is
    /// refused); the file work is done on the space's OS service through the server agent's
    /// OperatingSystem proxy. Changes need an active account that is no demo and an active space.
    /// </summary>
    public class FilesController : IFilesController
    {
        private const string OsGroup = "OS";
        private const string TaskSource = "FILES";

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly Defer<IOrganizationFoldersManager> _organizationFoldersManager;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;

        public FilesController(SecurityContext securityContext, ITaskManager taskManager, Defer<IPackageController> packageController,
            Defer<IServerController> serverController, Defer<ISystemController> systemController, ApiEnviromentHelper apiEnviromentHelper,
            Defer<IOrganizationFoldersManager> organizationFoldersManager)
        {
            _organizationFoldersManager = organizationFoldersManager;
            _securityContext = securityContext;
            _taskManager = taskManager;
            _packageController = packageController;
            _serverController = serverController;
            _systemController = systemController;
            _apiEnviromentHelper = apiEnviromentHelper;
        }

        public SystemSettings GetFileManagerSettings()
        {
            return _systemController.Value.GetSystemSettings(SystemSettings.FILEMANAGER_SETTINGS);
        }

        /// <summary>The space's home folder: its package folder's UNC path, else its local path.</summary>
        public string GetHomeFolder(int packageId, bool? isStorageSpace, Microsoft.AspNetCore.Http.HttpContext context = null)
        {
            return ResolvePackageFolder(packageId, isStorageSpace)?.FinalPath;
        }

        public string GetFullPackagePath(int packageId, bool? isStorageSpace, string path)
        {
            return PackagePathResolver.Resolve(GetHomeFolder(packageId, isStorageSpace), path);
        }

        public string[] GetFullPackagePaths(int packageId, bool? isStorageSpace, string[] paths)
        {
            var home = GetHomeFolder(packageId, isStorageSpace);
            return (paths ?? new string[0]).Select(p => PackagePathResolver.Resolve(home, p)).ToArray();
        }

        public string GetFullUncPackagePath(int packageId, bool? isStorageSpace, int serviceId, string path)
        {
            return ConvertToUncPath(serviceId, GetFullPackagePath(packageId, isStorageSpace, path));
        }

        /// <summary>A path inside the web site's content folder (a site of the space).</summary>
        public string GetWebsitePath(int siteId, int packageId, bool? isStorageSpace, string path)
        {
            if (_packageController.Value.GetPackageItem(siteId) is not TalleRex.Providers.Base.Web.WebSite site || site.PackageId != packageId)
                throw new UnauthorizedAccessException(PackagePathResolver.AccessDeniedMessage);

            return PackagePathResolver.Resolve(site.ContentPath, path);
        }

        /// <summary>
        /// The space-relative form ("\dir\file") of a full path inside the home folder; "\" for the
        /// home folder itself. A path outside the home folder is refused.
        /// </summary>
        public string GetVirtualPackagePath(int packageId, bool? isStorageSpace, string fullPath)
        {
            var home = GetHomeFolder(packageId, isStorageSpace);
            if (!PackagePathResolver.TryResolve(home, fullPath, out var resolved))
                throw new UnauthorizedAccessException(PackagePathResolver.AccessDeniedMessage);

            var root = PackagePathResolver.Resolve(home, @"\").TrimEnd('\\');
            return CorrectRelativePath(resolved.Length > root.Length ? resolved.Substring(root.Length) : string.Empty);
        }

        /// <summary>Backslashes only, one leading backslash, no trailing one ("" and null give "\").</summary>
        public string CorrectRelativePath(string relativePath)
        {
            var path = (relativePath ?? string.Empty).Replace('/', '\\').Trim('\\');
            return @"\" + path;
        }

        /// <summary>The folders of the path and, with includeFiles, its files.</summary>
        public List<SystemFile> GetFiles(int packageId, bool? isStorageSpace, string path, bool includeFiles)
        {
            var files = GetOS(packageId).GetFiles(GetFullPackagePath(packageId, isStorageSpace, path)) ?? new SystemFile[0];
            return files.Where(f => includeFiles || f.IsDirectory).ToList();
        }

        /// <summary>One page of the path's entries, folders first, each group by name.</summary>
        public SystemFile[] GetFilesPaged(int packageId, string path, int startRows, int maxRows)
        {
            return GetFiles(packageId, null, path, true)
                .OrderByDescending(f => f.IsDirectory)
                .ThenBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                .Skip(Math.Max(0, startRows))
                .Take(maxRows > 0 ? maxRows : int.MaxValue)
                .ToArray();
        }

        public int GetFilesPagedCount(int packageId, string path)
        {
            return GetFiles(packageId, null, path, true).Count;
        }

        /// <summary>The files (not folders) below the home folder at any depth.</summary>
        public int GetFilesCountRecursive(int packageId)
        {
            var home = GetHomeFolder(packageId, null);
            return (GetOS(packageId).GetFilesRecursive(PackagePathResolver.Resolve(home, @"\"), string.Empty) ?? new SystemFile[0])
                .Count(f => !f.IsDirectory);
        }

        /// <summary>The path's files whose names match the mask (* and ? wildcards, case ignored).</summary>
        public List<SystemFile> GetFilesByMask(int packageId, string path, string filesMask)
        {
            var pattern = "^" + Regex.Escape(string.IsNullOrEmpty(filesMask) ? "*" : filesMask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            return GetFiles(packageId, null, path, true).Where(f => !f.IsDirectory && regex.IsMatch(f.Name ?? string.Empty)).ToList();
        }

        public byte[] GetFileBinaryContent(int packageId, bool? isStorageSpace, string path)
        {
            return GetOS(packageId).GetFileBinaryContent(GetFullPackagePath(packageId, isStorageSpace, path));
        }

        public byte[] GetFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, string encoding)
        {
            return GetOS(packageId).GetFileBinaryContentUsingEncoding(GetFullPackagePath(packageId, isStorageSpace, path), encoding);
        }

        public int UpdateFileBinaryContent(int packageId, bool? isStorageSpace, string path, byte[] content)
        {
            return Change(packageId, "UPDATE_BINARY_CONTENT", path, os =>
                os.UpdateFileBinaryContent(GetFullPackagePath(packageId, isStorageSpace, path), content));
        }

        /// <summary>Writes to a UNC path, which must lie inside the space's home folder.</summary>
        public int UpdateFileBinaryContentUnc(int packageId, bool? isStorageSpace, string uncPath, byte[] content)
        {
            return Change(packageId, "UPDATE_BINARY_CONTENT", uncPath, os =>
                os.UpdateFileBinaryContent(PackagePathResolver.Resolve(GetHomeFolder(packageId, isStorageSpace), uncPath), content));
        }

        public int UpdateFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, byte[] content, string encoding)
        {
            return Change(packageId, "UPDATE_BINARY_CONTENT", path, os =>
                os.UpdateFileBinaryContentUsingEncoding(GetFullPackagePath(packageId, isStorageSpace, path), content, encoding));
        }

        public byte[] GetFileBinaryChunk(int packageId, bool? isStorageSpace, string path, int offset, int length)
        {
            return GetOS(packageId).GetFileBinaryChunk(GetFullPackagePath(packageId, isStorageSpace, path), offset, length);
        }

        public int AppendFileBinaryChunk(int packageId, bool? isStorageSpace, string path, byte[] chunk)
        {
            return Change(packageId, "APPEND_BINARY_CONTENT", path, os =>
                os.AppendFileBinaryContent(GetFullPackagePath(packageId, isStorageSpace, path), chunk));
        }

        public int DeleteFiles(int packageId, bool? isStorageSpace, string[] files)
        {
            return Change(packageId, "DELETE_FILES", string.Join(", ", files ?? new string[0]), os =>
                os.DeleteFiles(GetFullPackagePaths(packageId, isStorageSpace, files)));
        }

        public int CreateFile(int packageId, bool? isStorageSpace, string path)
        {
            return Change(packageId, "CREATE_FILE", path, os => os.CreateFile(GetFullPackagePath(packageId, isStorageSpace, path)));
        }

        public int CreateFileUnc(int packageId, bool? isStorageSpace, string uncPath)
        {
            return Change(packageId, "CREATE_FILE", uncPath, os =>
                os.CreateFile(PackagePathResolver.Resolve(GetHomeFolder(packageId, isStorageSpace), uncPath)));
        }

        public bool FileExists(int packageId, bool? isStorageSpace, string path)
        {
            return GetOS(packageId).FileExists(GetFullPackagePath(packageId, isStorageSpace, path));
        }

        public bool FileExistsUnc(int packageId, bool? isStorageSpace, string uncPath)
        {
            return GetOS(packageId).FileExists(PackagePathResolver.Resolve(GetHomeFolder(packageId, isStorageSpace), uncPath));
        }

        public bool DirectoryExists(int packageId, bool? isStorageSpace, string path)
        {
            return GetOS(packageId).DirectoryExists(GetFullPackagePath(packageId, isStorageSpace, path));
        }

        public int CreateFolder(int packageId, bool? isStorageSpace, string path)
        {
            return Change(packageId, "CREATE_FOLDER", path, os => os.CreateDirectory(GetFullPackagePath(packageId, isStorageSpace, path)));
        }

        /// <summary>Each file or folder is copied into destFolder under its own name.</summary>
        public int CopyFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder)
        {
            return Change(packageId, "COPY_FILES", destFolder, os =>
            {
                var destination = GetFullPackagePath(packageId, isStorageSpace, destFolder);
                foreach (var source in GetFullPackagePaths(packageId, isStorageSpace, files))
                    os.CopyFile(source, Path.Combine(destination, GetName(source)));
            });
        }

        /// <summary>Each file or folder is moved into destFolder under its own name.</summary>
        public int MoveFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder)
        {
            return Change(packageId, "MOVE_FILES", destFolder, os =>
            {
                var destination = GetFullPackagePath(packageId, isStorageSpace, destFolder);
                foreach (var source in GetFullPackagePaths(packageId, isStorageSpace, files))
                    os.MoveFile(source, Path.Combine(destination, GetName(source)));
            });
        }

        public int RenameFile(int packageId, bool? isStorageSpace, string oldPath, string newPath)
        {
            return Change(packageId, "RENAME_FILE", oldPath, os =>
                os.MoveFile(GetFullPackagePath(packageId, isStorageSpace, oldPath), GetFullPackagePath(packageId, isStorageSpace, newPath)));
        }

        /// <summary>Each archive is unpacked into its own folder; the files written come back space-relative.</summary>
        public string[] UnzipFiles(int packageId, bool? isStorageSpace, string[] files)
        {
            var accountCheck = CheckChange(packageId);
            if (accountCheck < 0)
                return new string[0];

            using (_taskManager.StartTask(TaskSource, "UNZIP_FILES", string.Join(", ", files ?? new string[0])))
            {
                try
                {
                    var os = GetOS(packageId);
                    var written = new List<string>();
                    foreach (var zip in GetFullPackagePaths(packageId, isStorageSpace, files))
                        written.AddRange(os.UnzipFiles(zip, GetParent(zip)) ?? new string[0]);

                    return written.Select(f => GetVirtualPackagePath(packageId, isStorageSpace, f)).ToArray();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>The files, named relative to the home folder, go into the archive.</summary>
        public int ZipFiles(int packageId, bool? isStorageSpace, string[] files, string archivePath)
        {
            return ZipRemoteFiles(packageId, isStorageSpace, @"\", files, archivePath);
        }

        /// <summary>The files, named relative to rootFolder (a folder of the space), go into the archive.</summary>
        public int ZipRemoteFiles(int packageId, bool? isStorageSpace, string rootFolder, string[] files, string archivePath)
        {
            return Change(packageId, "ZIP_FILES", archivePath, os =>
            {
                var root = GetFullPackagePath(packageId, isStorageSpace, rootFolder);
                var names = (files ?? new string[0])
                    .Select(f => PackagePathResolver.Resolve(root, f).Substring(root.TrimEnd('\\').Length).TrimStart('\\'))
                    .ToArray();
                os.ZipFiles(GetFullPackagePath(packageId, isStorageSpace, archivePath), root, names);
            });
        }

        public int CreateAccessDatabase(int packageId, bool? isStorageSpace, string dbPath)
        {
            return Change(packageId, "CREATE_ACCESS_DATABASE", dbPath, os => os.CreateAccessDatabase(GetFullPackagePath(packageId, isStorageSpace, dbPath)));
        }

        public FolderGraph GetFolderGraph(int packageId, bool? isStorageSpace, string path)
        {
            return GetOS(packageId).GetFolderGraph(GetFullPackagePath(packageId, isStorageSpace, path));
        }

        /// <summary>
        /// "C:\dir" on the service's server as "\\server\C$\dir"; a UNC path, or one without a
        /// drive, stays as it is.
        /// </summary>
        public string ConvertToUncPath(int serviceId, string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\", StringComparison.Ordinal) || path.Length < 2 || path[1] != ':')
                return path;

            var serverName = _serverController.Value.GetServiceInfo(serviceId)?.ServerName;
            if (string.IsNullOrEmpty(serverName))
                return path;

            return $@"\\{serverName}\{path[0]}$" + path.Substring(2);
        }

        /// <summary>Deletes the folder with all it holds; a suspended space is refused unless asked to ignore that.</summary>
        public int DeleteDirectoryRecursive(int packageId, bool? isStorageSpace, string rootPath, bool ignoreSuspendStatus = false)
        {
            return Change(packageId, "DELETE_DIRECTORY_RECURSIVE", rootPath,
                os => os.DeleteDirectoryRecursive(GetFullPackagePath(packageId, isStorageSpace, rootPath)), ignoreSuspendStatus);
        }

        /// <summary>Empties the folder: its files and its folders (with all they hold) are deleted, the folder stays.</summary>
        public int CleanDirectory(int packageId, string path, bool ignoreSuspendStatus = false)
        {
            return Change(packageId, "CLEAN_DIRECTORY", path, os =>
            {
                var entries = os.GetFiles(GetFullPackagePath(packageId, null, path)) ?? new SystemFile[0];
                var files = entries.Where(e => !e.IsDirectory).Select(e => e.FullName).ToArray();
                if (files.Length > 0)
                    os.DeleteFiles(files);
                foreach (var folder in entries.Where(e => e.IsDirectory))
                    os.DeleteDirectoryRecursive(folder.FullName);
            }, ignoreSuspendStatus);
        }

        /// <summary>
        /// The space's home folder. A storage-space folder (isStorageSpace true, or not said and the
        /// space has one) is the space's FolderType.Package folder; else the folder named by the
        /// space's id under its OS service's UsersHome setting (TalleRex.EnterpriseServer.DataBase Migration4728), as
        /// OrganizationFoldersManager.CreatePackageFolder names package folders.
        /// </summary>
        public PackageFolder GetPackageFolder(int packageId, bool? isStorageSpace)
        {
            if (isStorageSpace != false)
            {
                var folder = _organizationFoldersManager.Value.GetPackageFolder(packageId);
                if (folder != null)
                    return new PackageFolder { PackageId = packageId, Path = folder.Path, UncPath = folder.UncPath, StorageSpaceId = folder.StorageSpaceId };
                if (isStorageSpace == true)
                    return null;
            }

            var serviceId = _packageController.Value.GetPackageServiceId(packageId, OsGroup);
            var usersHome = serviceId > 0 ? _serverController.Value.GetServiceSettings(serviceId)?["UsersHome"] : null;
            if (string.IsNullOrEmpty(usersHome))
                return null;

            return new PackageFolder { PackageId = packageId, Path = usersHome.TrimEnd('\\') + "\\" + packageId };
        }

        /// <summary>The files at those paths of the space (relative to its home folder), each with its content.</summary>
        public List<SystemFileData> GetFilesByPaths(int packageId, string[] paths)
        {
            return (paths ?? new string[0]).Select(path => new SystemFileData
            {
                Path = path,
                Name = path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1),
                Content = GetFileBinaryContent(packageId, null, path)
            }).ToList();
        }

        /// <summary>
        /// The folder's permission entries as the OS service reads them (the agent's
        /// GetGroupPermissions; a hosting space has no OU, so no users and no OU are sent).
        /// </summary>
        public UserPermission[] GetFilePermissions(int packageId, bool? isStorageSpace, string path)
        {
            return GetOS(packageId).GetGroupPermissions(GetFullPackagePath(packageId, isStorageSpace, path), new UserPermission[0], null) ?? new UserPermission[0];
        }

        /// <summary>
        /// Grants the users' entries on the folder through the agent's GrantGroupPermissions (a
        /// hosting space has no OU, so none is sent).
        /// </summary>
        public int SetFilePermissions(int packageId, bool? isStorageSpace, string path, UserPermission[] users, bool resetChildPermissions)
        {
            return Change(packageId, "SET_PERMISSIONS", path, os =>
                os.GrantGroupPermissions(GetFullPackagePath(packageId, isStorageSpace, path), users ?? new UserPermission[0], null, resetChildPermissions));
        }

        public void ExecuteSyncActions(int packageId, bool? isStorageSpace, FileSyncAction[] actions)
        {
            throw new NotSupportedException("File sync actions hold no paths that can be kept inside the space.");
        }

        /// <summary>
        /// Sets a hard quota of "quotas" megabytes (the agent's quota limit) on the folder, in update
        /// mode with the agent's own credentials.
        /// </summary>
        public int SetFolderQuota(int packageId, bool? isStorageSpace, string path, string quotas)
        {
            return Change(packageId, "SET_QUOTA", path, os =>
                os.SetQuotaLimitOnFolder(GetFullPackagePath(packageId, isStorageSpace, path), QuotaType.Hard, quotas, 1, null, null));
        }

        /// <summary>
        /// Puts the space's OS.Diskspace quota as a hard quota on its home folder (an unlimited quota
        /// sets none).
        /// </summary>
        public int ApplyEnableHardQuotaFeature(int packageId)
        {
            var quota = _packageController.Value.GetPackageQuota(packageId, "OS.Diskspace");
            if (quota == null || quota.QuotaAllocatedValue < 0)
                return 0;

            return SetFolderQuota(packageId, null, @"\", quota.QuotaAllocatedValue.ToString());
        }

        /// <summary>
        /// The size of the files below the space's home folder, stored as the space's OS disk space.
        /// (InsertPackageDiskSpace, the row of the OS group).
        /// </summary>
        public int CalculatePackageDiskspace(int packageId)
        {
            var home = GetHomeFolder(packageId, null);
            var size = (GetOS(packageId).GetFilesRecursive(home, string.Empty) ?? new SystemFile[0]).Where(f => !f.IsDirectory).Sum(f => f.Size);
            var group = _serverController.Value.GetResourceGroupByName(OsGroup);
            return _packageController.Value.InsertPackageDiskSpace(packageId, group.GroupId, size);
        }

        // The single object is the space's id.
        public void CalculatePackageDiskspaceAsync(object objPrms)
        {
            var packageId = Convert.ToInt32(objPrms);
            using (_taskManager.StartTask(TaskSource, "CALCULATE_DISKSPACE", packageId.ToString()))
            {
                try
                {
                    CalculatePackageDiskspace(packageId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        #region Public functions without isStorageSpace parametr

        public string GetFullPackagePath(int packageId, string path) => GetFullPackagePath(packageId, null, path);

        public string GetFullUncPackagePath(int packageId, int serviceId, string path) => GetFullUncPackagePath(packageId, null, serviceId, path);

        public List<SystemFile> GetFiles(int packageId, string path, bool includeFiles) => GetFiles(packageId, null, path, includeFiles);

        public byte[] GetFileBinaryContent(int packageId, string path) => GetFileBinaryContent(packageId, null, path);

        public byte[] GetFileBinaryContentUsingEncoding(int packageId, string path, string encoding) => GetFileBinaryContentUsingEncoding(packageId, null, path, encoding);

        public int UpdateFileBinaryContent(int packageId, string path, byte[] content) => UpdateFileBinaryContent(packageId, null, path, content);

        public int UpdateFileBinaryContentUsingEncoding(int packageId, string path, byte[] content, string encoding) => UpdateFileBinaryContentUsingEncoding(packageId, null, path, content, encoding);

        public byte[] GetFileBinaryChunk(int packageId, string path, int offset, int length) => GetFileBinaryChunk(packageId, null, path, offset, length);

        public int AppendFileBinaryChunk(int packageId, string path, byte[] chunk) => AppendFileBinaryChunk(packageId, null, path, chunk);

        public int DeleteFiles(int packageId, string[] files) => DeleteFiles(packageId, null, files);

        public int CreateFile(int packageId, string path) => CreateFile(packageId, null, path);

        public bool FileExists(int packageId, string path) => FileExists(packageId, null, path);

        public bool DirectoryExists(int packageId, string path) => DirectoryExists(packageId, null, path);

        public int CreateFolder(int packageId, string path) => CreateFolder(packageId, null, path);

        public int CopyFiles(int packageId, string[] files, string destFolder) => CopyFiles(packageId, null, files, destFolder);

        public int MoveFiles(int packageId, string[] files, string destFolder) => MoveFiles(packageId, null, files, destFolder);

        public int RenameFile(int packageId, string oldPath, string newPath) => RenameFile(packageId, null, oldPath, newPath);

        public string[] UnzipFiles(int packageId, string[] files) => UnzipFiles(packageId, null, files);

        public int ZipFiles(int packageId, string[] files, string archivePath) => ZipFiles(packageId, null, files, archivePath);

        public int ZipRemoteFiles(int packageId, string rootFolder, string[] files, string archivePath) => ZipRemoteFiles(packageId, null, rootFolder, files, archivePath);

        public int CreateAccessDatabase(int packageId, string dbPath) => CreateAccessDatabase(packageId, null, dbPath);

        public FolderGraph GetFolderGraph(int packageId, string path) => GetFolderGraph(packageId, null, path);

        public UserPermission[] GetFilePermissions(int packageId, string path) => GetFilePermissions(packageId, null, path);

        public int SetFilePermissions(int packageId, string path, UserPermission[] users, bool resetChildPermissions) => SetFilePermissions(packageId, null, path, users, resetChildPermissions);

        public void ExecuteSyncActions(int packageId, FileSyncAction[] actions) => ExecuteSyncActions(packageId, null, actions);

        /// <summary>ZipFiles run as its own task; a failure is written to the task's log.</summary>
        public void ZipFilesTask(int packageId, string[] files, string archivePath)
        {
            using (_taskManager.StartTask(TaskSource, "ZIP_FILES_TASK", archivePath))
            {
                try
                {
                    ZipFiles(packageId, null, files, archivePath);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>UnzipFiles run as its own task; a failure is written to the task's log.</summary>
        public void UnzipFilesTask(int packageId, string[] files)
        {
            using (_taskManager.StartTask(TaskSource, "UNZIP_FILES_TASK", string.Join(", ", files ?? new string[0])))
            {
                try
                {
                    UnzipFiles(packageId, null, files);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        private OperatingSystemProxy GetOS(int packageId)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, OsGroup);
            return ServiceProviderHelper.Setup(new OperatingSystemProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        private PackageFolder ResolvePackageFolder(int packageId, bool? isStorageSpace)
        {
            return ((IFilesController)this).GetPackageFolder(packageId, isStorageSpace);
        }

        /// <summary>The account and space checks of a change: a negative code when one fails.</summary>
        private int CheckChange(int packageId, bool ignoreSuspendStatus = false)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
            if (accountCheck < 0)
                return accountCheck;

            return ignoreSuspendStatus ? 0 : Math.Min(0, _securityContext.CheckPackage(packageId, DemandPackage.IsActive));
        }

        /// <summary>Runs a change on the space's OS service as a task after the checks; returns 0 or the failed check's code.</summary>
        private int Change(int packageId, string taskName, string itemName, Action<OperatingSystemProxy> action, bool ignoreSuspendStatus = false)
        {
            var check = CheckChange(packageId, ignoreSuspendStatus);
            if (check < 0)
                return check;

            using (_taskManager.StartTask(TaskSource, taskName, itemName ?? string.Empty))
            {
                try
                {
                    action(GetOS(packageId));
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        private static string GetName(string path)
        {
            var trimmed = path.TrimEnd('\\');
            return trimmed.Substring(trimmed.LastIndexOf('\\') + 1);
        }

        private static string GetParent(string path)
        {
            var trimmed = path.TrimEnd('\\');
            var index = trimmed.LastIndexOf('\\');
            return index <= 0 ? trimmed : trimmed.Substring(0, index);
        }
    }
}
