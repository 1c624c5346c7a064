/*
 * Declares the file-management contract for a hosting package: path resolution, listing, reading
 * and writing content, copying, moving and deleting, archiving, permissions, quotas and disk-space
 * calculation. Every operation is addressed by a package id plus a path, rather than by an
 * absolute location. The first group of members takes an extra nullable isStorageSpace flag. The
 * second group repeats most of those operations without the flag. The path helpers convert between
 * package-relative, full, UNC and virtual forms, which callers can use before the content
 * operations.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Files;
using TalleRex.Core.Common.OS;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Implementations have to supply both the flagged and the unflagged overloads, so a change to
    /// one group's signatures usually needs the matching change in the other.
    /// </summary>
    public interface IFilesController
    {
        SystemSettings GetFileManagerSettings();
        TalleRex.CoreEsToServerProxy.Proxy.OperatingSystem GetOS(int packageId);
        /// <summary>
        /// The HttpContext parameter defaults to null, so callers with no request at hand can omit
        /// it. isStorageSpace is a nullable bool, so null is a third value that callers may pass.
        /// </summary>
        string GetHomeFolder(int packageId, bool? isStorageSpace, Microsoft.AspNetCore.Http.HttpContext context = null);
        string GetFullPackagePath(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// Unlike GetFullPackagePath, this also takes a serviceId. The UNC form is therefore tied
        /// to a particular service as well as to the package.
        /// </summary>
        string GetFullUncPackagePath(int packageId, bool? isStorageSpace, int serviceId, string path);
        /// <summary>
        /// Takes a full path and goes the opposite way from GetFullPackagePath.
        /// </summary>
        string GetVirtualPackagePath(int packageId, bool? isStorageSpace, string fullPath);
        string CorrectRelativePath(string relativePath);
        List<SystemFile> GetFiles(int packageId, bool? isStorageSpace, string path, bool includeFiles);
        List<SystemFile> GetFilesByMask(int packageId, string path, string filesMask);
        byte[] GetFileBinaryContent(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// The encoding is passed as a string name rather than an Encoding object. Any parsing of
        /// that name is left to the implementation.
        /// </summary>
        byte[] GetFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, string encoding);
        int UpdateFileBinaryContent(int packageId, bool? isStorageSpace, string path, byte[] content);
        int UpdateFileBinaryContentUsingEncoding(int packageId, bool? isStorageSpace, string path, byte[] content, string encoding);
        /// <summary>
        /// Read together with AppendFileBinaryChunk, this lets content be read by offset and
        /// length, or written by appending successive arrays. Large files then need not travel as
        /// one byte array.
        /// </summary>
        byte[] GetFileBinaryChunk(int packageId, bool? isStorageSpace, string path, int offset, int length);
        int AppendFileBinaryChunk(int packageId, bool? isStorageSpace, string path, byte[] chunk);
        int DeleteFiles(int packageId, bool? isStorageSpace, string[] files);
        int CreateFile(int packageId, bool? isStorageSpace, string path);
        bool FileExists(int packageId, bool? isStorageSpace, string path);
        bool DirectoryExists(int packageId, bool? isStorageSpace, string path);
        int CreateFolder(int packageId, bool? isStorageSpace, string path);
        int CopyFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder);
        int MoveFiles(int packageId, bool? isStorageSpace, string[] files, string destFolder);
        int RenameFile(int packageId, bool? isStorageSpace, string oldPath, string newPath);
        string[] UnzipFiles(int packageId, bool? isStorageSpace, string[] files);
        int ZipFiles(int packageId, bool? isStorageSpace, string[] files, string archivePath);
        /// <summary>
        /// Unlike ZipFiles, this takes an explicit rootFolder alongside the file list.
        /// </summary>
        int ZipRemoteFiles(int packageId, bool? isStorageSpace, string rootFolder, string[] files, string archivePath);
        int CreateAccessDatabase(int packageId, bool? isStorageSpace, string dbPath);
        int CalculatePackageDiskspace(int packageId);
        /// <summary>
        /// The single object parameter matches the shape of the ParameterizedThreadStart and
        /// WaitCallback delegates. What the argument really holds is not fixed by this interface.
        /// </summary>
        void CalculatePackageDiskspaceAsync(object objPrms);
        UserPermission[] GetFilePermissions(int packageId, bool? isStorageSpace, string path);
        /// <summary>
        /// resetChildPermissions is part of the call, so whether nested items are reset is the
        /// caller's choice on each call.
        /// </summary>
        int SetFilePermissions(int packageId, bool? isStorageSpace, string path, UserPermission[] users, bool resetChildPermissions);
        FolderGraph GetFolderGraph(int packageId, bool? isStorageSpace, string path);
        void ExecuteSyncActions(int packageId, bool? isStorageSpace, FileSyncAction[] actions);
        string ConvertToUncPath(int serviceId, string path);
        /// <summary>
        /// Quotas arrive as one string rather than a typed value. Its format is defined by the
        /// implementation.
        /// </summary>
        int SetFolderQuota(int packageId, string path, string quotas);
        int ApplyEnableHardQuotaFeature(int packageId);
        int DeleteDirectoryRecursive(int packageId, string rootPath);

        /// <summary>
        /// Overloads without isStorageSpace follow for most of the operations above. This group has
        /// no counterparts for the quota, disk-space, UNC-conversion or recursive-delete members.
        /// </summary>
        string GetFullPackagePath(int packageId, string path);
        string GetFullUncPackagePath(int packageId, int serviceId, string path);
        string GetVirtualPackagePath(int packageId, string fullPath);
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
    }
}
