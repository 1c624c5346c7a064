/*
 * Declares the file operations of a hosting package, each addressed by a package id and a path.
 * Most members take a nullable isStorageSpace flag, so callers can pass true, false or null; a
 * second group of overloads leaves the flag out entirely. Paths come in three forms,
 * package-relative, full and UNC, with members that convert between them. Reads return lists,
 * arrays or bytes, and most writes return an int.
 */
using TalleRex.EnterpriseServer.Base.Files;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.OS;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Files
{
    public interface IFilesController
    {
        SystemSettings GetFileManagerSettings();
        /// <summary>
        /// isStorageSpace is a bool?, so null is a value of its own beside true and false; the same
        /// holds for every member that takes it.
        /// </summary>
        PackageFolder GetPackageFolder(int packageId, bool? isStorageSpace);
        /// <summary>
        /// The HttpContext parameter is optional and defaults to null, so callers outside a web
        /// request can leave it out.
        /// </summary>
        string GetHomeFolder(int packageId, bool? isStorageSpace, Microsoft.AspNetCore.Http.HttpContext context = null);
        string GetFullPackagePath(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// Array form of GetFullPackagePath, resolving several package paths in one call.
        /// </summary>
        string[] GetFullPackagePaths(int packageId, bool? isStorageSpace, string[] paths);
        /// <summary>
        /// Like GetFullPackagePath but also takes a serviceId, and returns a UNC form of the path
        /// for that service.
        /// </summary>
        string GetFullUncPackagePath(int packageId, bool? isStorageSpace, int serviceId, string path);
        string GetWebsitePath(int siteId, int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// Goes the other way from GetFullPackagePath: it takes a full path and returns the
        /// package's virtual path.
        /// </summary>
        string GetVirtualPackagePath(int packageId, bool? isStorageSpace, string fullPath);
        string CorrectRelativePath(string relativePath);
        List<SystemFile> GetFiles(int packageId, bool? isStorageSpace, string path, bool includeFiles);
        List<SystemFileData> GetFilesByPaths(int packageId, string[] paths);
        /// <summary>
        /// Returns one page of a folder's files, starting at startRows and holding at most maxRows
        /// entries; GetFilesPagedCount takes the same package and path and gives the total, so a
        /// pager can work out how many pages there are.
        /// </summary>
        SystemFile[] GetFilesPaged(int packageId, string path, int startRows, int maxRows);
        int GetFilesPagedCount(int packageId, string path);
        int GetFilesCountRecursive(int packageId);
        List<SystemFile> GetFilesByMask(int packageId, string path, string filesMask);
        byte[] GetFileBinaryContent(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// Names the text encoding as a string; UpdateFileBinaryContentUsingEncoding is the
        /// matching write.
        /// </summary>
        byte[] GetFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, string encoding);
        int UpdateFileBinaryContent(int packageId, bool? isStorageSpace, string path, byte[] content);
        /// <summary>
        /// Takes a UNC path instead of a package path, like CreateFileUnc and FileExistsUnc.
        /// </summary>
        int UpdateFileBinaryContentUnc(int packageId, bool? isStorageSpace, string uncPath, byte[] content);
        int UpdateFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, byte[] content, string encoding);
        /// <summary>
        /// Chunked read that returns up to length bytes starting at offset. AppendFileBinaryChunk
        /// is the write side and adds each chunk to the end of the file, so the chunks of one
        /// upload have to be sent in order.
        /// </summary>
        byte[] GetFileBinaryChunk(int packageId, bool? isStorageSpace, string path, int offset, int length);
        int AppendFileBinaryChunk(int packageId, bool? isStorageSpace, string path, byte[] chunk);
        int DeleteFiles(int packageId, bool? isStorageSpace, string[] files);
        int CreateFile(int packageId, bool? isStorageSpace, string path);
        int CreateFileUnc(int packageId, bool? isStorageSpace, string uncPath);
        bool FileExists(int packageId, bool? isStorageSpace, string path);
        bool FileExistsUnc(int packageId, bool? isStorageSpace, string uncPath);
        bool DirectoryExists(int packageId, bool? isStorageSpace, string path);
        int CreateFolder(int packageId, bool? isStorageSpace, string path);
        int CopyFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder);
        int MoveFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder);
        int RenameFile(int packageId, bool? isStorageSpace, string oldPath, string newPath);
        string[] UnzipFiles(int packageId, bool? isStorageSpace, string[] files);
        int ZipFiles(int packageId, bool? isStorageSpace, string[] files, string archivePath);
        int ZipRemoteFiles(int packageId, bool? isStorageSpace, string rootFolder, string[] files, string archivePath);
        int CreateAccessDatabase(int packageId, bool? isStorageSpace, string dbPath);
        int CalculatePackageDiskspace(int packageId);
        /// <summary>
        /// Takes one object parameter, the shape ParameterizedThreadStart expects, so callers pack
        /// the package arguments into a single object; CalculatePackageDiskspace is the form that
        /// returns an int.
        /// </summary>
        void CalculatePackageDiskspaceAsync(object objPrms);
        UserPermission[] GetFilePermissions(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// resetChildPermissions is a separate switch for the items below path, next to the users
        /// list applied at path.
        /// </summary>
        int SetFilePermissions(int packageId, bool? isStorageSpace, string path, UserPermission[] users, bool resetChildPermissions);
        FolderGraph GetFolderGraph(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// Applies a batch of FileSyncAction entries in one call and returns void, so no per-action
        /// result comes back.
        /// </summary>
        void ExecuteSyncActions(int packageId, bool? isStorageSpace, FileSyncAction[] actions);
        /// <summary>
        /// Converts a path to UNC form for a service alone, without a package id.
        /// </summary>
        string ConvertToUncPath(int serviceId, string path);
        int SetFolderQuota(int packageId, bool? isStorageSpace, string path, string quotas);
        int ApplyEnableHardQuotaFeature(int packageId);
        /// <summary>
        /// ignoreSuspendStatus is optional and false unless the caller sets it, here and in
        /// CleanDirectory.
        /// </summary>
        int DeleteDirectoryRecursive(int packageId, bool? isStorageSpace, string rootPath, bool ignoreSuspendStatus = false);
        int CleanDirectory(int packageId, string path, bool ignoreSuspendStatus = false);
        #region Public functions without isStorageSpace parametr
        /// <summary>
        /// Overloads of the members above without isStorageSpace, for callers that do not pass the
        /// flag.
        /// </summary>
        string GetFullPackagePath(int packageId, string path);
        string GetFullUncPackagePath(int packageId, int serviceId, string path);
        List<SystemFile> GetFiles(int packageId, string path, bool includeFiles);
        byte[] GetFileBinaryContent(int packageId, string path);
        byte[] GetFileBinaryContentUsingEncoding(int packageId, string path, string encoding);
        int UpdateFileBinaryContent(int packageId, string path, byte[] content);
        int UpdateFileBinaryContentUsingEncoding(int packageId, string path, byte[] content, string encoding);
        byte[] GetFileBinaryChunk(int packageId, string path, int offset, int length);
        int AppendFileBinaryChunk(int packageId, string path, byte[] chunk);
        int DeleteFiles(int packageId, string[] files);
        int CreateFile(int packageId, string path);
        bool FileExists(int packageId, string path);
        bool DirectoryExists(int packageId, string path);
        int CreateFolder(int packageId, string path);
        int CopyFiles(int packageId, string[] files, string destFolder);
        int MoveFiles(int packageId, string[] files, string destFolder);
        int RenameFile(int packageId, string oldPath, string newPath);
        string[] UnzipFiles(int packageId, string[] files);
        int ZipFiles(int packageId, string[] files, string archivePath);
        int ZipRemoteFiles(int packageId, string rootFolder, string[] files, string archivePath);
        int CreateAccessDatabase(int packageId, string dbPath);
        UserPermission[] GetFilePermissions(int packageId, string path);
        int SetFilePermissions(int packageId, string path, UserPermission[] users, bool resetChildPermissions);
        FolderGraph GetFolderGraph(int packageId, string path);
        void ExecuteSyncActions(int packageId, FileSyncAction[] actions);
        /// <summary>
        /// Task-named variants of ZipFiles and UnzipFiles that return void, so neither an int
        /// result nor the unzipped file list reaches the caller.
        /// </summary>
        void ZipFilesTask(int packageId, string[] files, string archivePath);
        void UnzipFilesTask(int packageId, string[] files);
        #endregion
    }
}
