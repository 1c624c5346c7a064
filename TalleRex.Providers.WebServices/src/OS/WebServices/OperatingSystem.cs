// The "OperatingSystem" service that TalleRex.Server's OperatingSystemController creates with `new OperatingSystem()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Collections.Generic;
using TalleRex.Core.Web;
using TalleRex.Core;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;
using FileLinkType = TalleRex.Providers.Base.Core.FileLinkType;
using SystemServiceStatus = TalleRex.Providers.Base.Common.SystemServiceStatus;

namespace TalleRex.Providers.OS.WebServices
{
    public class OperatingSystem : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.OS.IOperatingSystem OperatingSystemProvider
        {
            get { return (TalleRex.Providers.OS.IOperatingSystem)Provider; }
        }

        public string CreatePackageFolder(string initialPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreatePackageFolder", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.CreatePackageFolder(initialPath);
                TalleRex.Core.Log.WriteEnd("'{0}' CreatePackageFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreatePackageFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool FileExists(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FileExists", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.FileExists(path);
                TalleRex.Core.Log.WriteEnd("'{0}' FileExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FileExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool DirectoryExists(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DirectoryExists", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.DirectoryExists(path);
                TalleRex.Core.Log.WriteEnd("'{0}' DirectoryExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DirectoryExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile GetFile(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFile", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFile(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFile", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile[] GetFiles(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFiles", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFiles(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFiles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFiles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile[] GetDirectoriesRecursive(string rootFolder, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDirectoriesRecursive", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetDirectoriesRecursive(rootFolder, path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDirectoriesRecursive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDirectoriesRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile[] GetFilesRecursive(string rootFolder, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFilesRecursive", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFilesRecursive(rootFolder, path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFilesRecursive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFilesRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile[] GetFilesRecursiveByPattern(string rootFolder, string path, string pattern)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFilesRecursiveByPattern", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFilesRecursiveByPattern(rootFolder, path, pattern);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFilesRecursiveByPattern", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFilesRecursiveByPattern", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FileCheckResult[] GetFilesAndDirectoriesRecursive(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFilesAndDirectoriesRecursive(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetFileBinaryContent(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFileBinaryContent", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFileBinaryContent(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFileBinaryContent", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFileBinaryContent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetFileBinaryContentUsingEncoding(string path, string encoding)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFileBinaryContentUsingEncoding", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFileBinaryContentUsingEncoding(path, encoding);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFileBinaryContentUsingEncoding", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFileBinaryContentUsingEncoding", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetFileBinaryChunk(string path, long offset, int length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFileBinaryChunk(path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetFileTextContent(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFileTextContent", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFileTextContent(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFileTextContent", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFileTextContent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateFile(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateFile", ProviderSettings.ProviderName);
                OperatingSystemProvider.CreateFile(path);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateDirectory(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDirectory", ProviderSettings.ProviderName);
                OperatingSystemProvider.CreateDirectory(path);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDirectory", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeFileAttributes(string path, DateTime createdTime, DateTime changedTime)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeFileAttributes", ProviderSettings.ProviderName);
                OperatingSystemProvider.ChangeFileAttributes(path, createdTime, changedTime);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeFileAttributes", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeFileAttributes", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteFile(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteFile", ProviderSettings.ProviderName);
                OperatingSystemProvider.DeleteFile(path);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteFiles(string[] files)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteFiles", ProviderSettings.ProviderName);
                OperatingSystemProvider.DeleteFiles(files);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteFiles", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteFiles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteEmptyDirectories(string[] directories)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteEmptyDirectories", ProviderSettings.ProviderName);
                OperatingSystemProvider.DeleteEmptyDirectories(directories);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteEmptyDirectories", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteEmptyDirectories", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateFileBinaryContent(string path, byte[] content)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateFileBinaryContent", ProviderSettings.ProviderName);
                OperatingSystemProvider.UpdateFileBinaryContent(path, content);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateFileBinaryContent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateFileBinaryContent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateFileBinaryContentUsingEncoding(string path, byte[] content, string encoding)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateFileBinaryContentUsingEncoding", ProviderSettings.ProviderName);
                OperatingSystemProvider.UpdateFileBinaryContentUsingEncoding(path, content, encoding);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateFileBinaryContentUsingEncoding", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateFileBinaryContentUsingEncoding", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AppendFileBinaryContent(string path, byte[] chunk)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AppendFileBinaryContent", ProviderSettings.ProviderName);
                OperatingSystemProvider.AppendFileBinaryContent(path, chunk);
                TalleRex.Core.Log.WriteEnd("'{0}' AppendFileBinaryContent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AppendFileBinaryContent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateFileTextContent(string path, string content)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateFileTextContent", ProviderSettings.ProviderName);
                OperatingSystemProvider.UpdateFileTextContent(path, content);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateFileTextContent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateFileTextContent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveFile(string sourcePath, string destinationPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveFile", ProviderSettings.ProviderName);
                OperatingSystemProvider.MoveFile(sourcePath, destinationPath);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CopyFile(string sourcePath, string destinationPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CopyFile", ProviderSettings.ProviderName);
                OperatingSystemProvider.CopyFile(sourcePath, destinationPath);
                TalleRex.Core.Log.WriteEnd("'{0}' CopyFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CopyFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ZipFiles(string zipFile, string rootPath, string[] files)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ZipFiles", ProviderSettings.ProviderName);
                OperatingSystemProvider.ZipFiles(zipFile, rootPath, files);
                TalleRex.Core.Log.WriteEnd("'{0}' ZipFiles", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ZipFiles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] UnzipFiles(string zipFile, string destFolder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UnzipFiles", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.UnzipFiles(zipFile, destFolder);
                TalleRex.Core.Log.WriteEnd("'{0}' UnzipFiles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UnzipFiles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateAccessDatabase(string databasePath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateAccessDatabase", ProviderSettings.ProviderName);
                OperatingSystemProvider.CreateAccessDatabase(databasePath);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateAccessDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateAccessDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public UserPermission[] GetGroupPermissions(string path, UserPermission[] users, string usersOU)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroupPermissions", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetGroupPermissions(path, users, usersOU);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroupPermissions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroupPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GrantGroupPermissions(string path, UserPermission[] users, string usersOU, bool resetChildPermissions)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GrantGroupPermissions", ProviderSettings.ProviderName);
                OperatingSystemProvider.GrantGroupPermissions(path, users, usersOU, resetChildPermissions);
                TalleRex.Core.Log.WriteEnd("'{0}' GrantGroupPermissions", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GrantGroupPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetQuotaLimitOnFolder(string path, QuotaType quotaType, string quotaLimit, int mode, string wmiUserName, string wmiPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetQuotaLimitOnFolder", ProviderSettings.ProviderName);
                OperatingSystemProvider.SetQuotaLimitOnFolder(path, quotaType, quotaLimit, mode, wmiUserName, wmiPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' SetQuotaLimitOnFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetQuotaLimitOnFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Quota GetQuotaOnFolder(string folderPath, string wmiUserName, string wmiPassword)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetQuotaOnFolder", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetQuotaOnFolder(folderPath, wmiUserName, wmiPassword);
                TalleRex.Core.Log.WriteEnd("'{0}' GetQuotaOnFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetQuotaOnFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDirectoryRecursive(string rootPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDirectoryRecursive", ProviderSettings.ProviderName);
                OperatingSystemProvider.DeleteDirectoryRecursive(rootPath);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDirectoryRecursive", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDirectoryRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckFileServicesInstallation()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.CheckFileServicesInstallation();
                TalleRex.Core.Log.WriteEnd("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckFileServicesInstallation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool InstallFsrmService()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallFsrmService", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.InstallFsrmService();
                TalleRex.Core.Log.WriteEnd("'{0}' InstallFsrmService", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallFsrmService", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Link(string link, string target, FileLinkType mode)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Link", ProviderSettings.ProviderName);
                OperatingSystemProvider.Link(link, target, mode);
                TalleRex.Core.Log.WriteEnd("'{0}' Link", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Link", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void Unlink(string link)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Unlink", ProviderSettings.ProviderName);
                OperatingSystemProvider.Unlink(link);
                TalleRex.Core.Log.WriteEnd("'{0}' Unlink", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Unlink", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FolderGraph GetFolderGraph(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolderGraph", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetFolderGraph(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolderGraph", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolderGraph", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ExecuteSyncActions(FileSyncAction[] actions)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExecuteSyncActions", ProviderSettings.ProviderName);
                OperatingSystemProvider.ExecuteSyncActions(actions);
                TalleRex.Core.Log.WriteEnd("'{0}' ExecuteSyncActions", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExecuteSyncActions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetInstalledOdbcDrivers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetInstalledOdbcDrivers", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetInstalledOdbcDrivers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetInstalledOdbcDrivers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetInstalledOdbcDrivers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetDSNNames()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDSNNames", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetDSNNames();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDSNNames", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDSNNames", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemDSN GetDSN(string dsnName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDSN", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetDSN(dsnName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDSN", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDSN", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateDSN(SystemDSN dsn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDSN", ProviderSettings.ProviderName);
                OperatingSystemProvider.CreateDSN(dsn);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDSN", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDSN", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDSN(SystemDSN dsn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDSN", ProviderSettings.ProviderName);
                OperatingSystemProvider.UpdateDSN(dsn);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDSN", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDSN", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDSN(string dsnName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDSN", ProviderSettings.ProviderName);
                OperatingSystemProvider.DeleteDSN(dsnName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDSN", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDSN", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TerminalSession[] GetTerminalServicesSessions()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTerminalServicesSessions", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetTerminalServicesSessions();
                TalleRex.Core.Log.WriteEnd("'{0}' GetTerminalServicesSessions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTerminalServicesSessions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CloseTerminalServicesSession(int sessionId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CloseTerminalServicesSession", ProviderSettings.ProviderName);
                OperatingSystemProvider.CloseTerminalServicesSession(sessionId);
                TalleRex.Core.Log.WriteEnd("'{0}' CloseTerminalServicesSession", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CloseTerminalServicesSession", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemProcess[] GetSystemProcesses()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSystemProcesses", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetSystemProcesses();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSystemProcesses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSystemProcesses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void TerminateSystemProcess(int pid)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TerminateSystemProcess", ProviderSettings.ProviderName);
                OperatingSystemProvider.TerminateSystemProcess(pid);
                TalleRex.Core.Log.WriteEnd("'{0}' TerminateSystemProcess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TerminateSystemProcess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemService[] GetSystemServices()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSystemServices", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetSystemServices();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSystemServices", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSystemServices", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeSystemServiceStatus(string id, SystemServiceStatus status)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeSystemServiceStatus", ProviderSettings.ProviderName);
                OperatingSystemProvider.ChangeSystemServiceStatus(id, status);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeSystemServiceStatus", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeSystemServiceStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPIProduct[] GetWPIProducts(string tabId, string keywordId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIProducts", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIProducts(tabId, keywordId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIProducts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIProducts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPIProduct[] GetWPIProductsFiltered(string filter)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIProductsFiltered", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIProductsFiltered(filter);
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIProductsFiltered", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIProductsFiltered", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPIProduct GetWPIProductById(string productdId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIProductById", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIProductById(productdId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIProductById", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIProductById", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPITab[] GetWPITabs()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPITabs", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPITabs();
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPITabs", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPITabs", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InitWPIFeeds(string feedUrls)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InitWPIFeeds", ProviderSettings.ProviderName);
                OperatingSystemProvider.InitWPIFeeds(feedUrls);
                TalleRex.Core.Log.WriteEnd("'{0}' InitWPIFeeds", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InitWPIFeeds", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPIKeyword[] GetWPIKeywords()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIKeywords", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIKeywords();
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIKeywords", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIKeywords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public WPIProduct[] GetWPIProductsWithDependencies(string[] products)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIProductsWithDependencies", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIProductsWithDependencies(products);
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIProductsWithDependencies", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIProductsWithDependencies", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallWPIProducts(string[] products)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallWPIProducts", ProviderSettings.ProviderName);
                OperatingSystemProvider.InstallWPIProducts(products);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallWPIProducts", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallWPIProducts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CancelInstallWPIProducts()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CancelInstallWPIProducts", ProviderSettings.ProviderName);
                OperatingSystemProvider.CancelInstallWPIProducts();
                TalleRex.Core.Log.WriteEnd("'{0}' CancelInstallWPIProducts", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CancelInstallWPIProducts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetWPIStatus()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetWPIStatus", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetWPIStatus();
                TalleRex.Core.Log.WriteEnd("'{0}' GetWPIStatus", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetWPIStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string WpiGetLogFileDirectory()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' WpiGetLogFileDirectory", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.WpiGetLogFileDirectory();
                TalleRex.Core.Log.WriteEnd("'{0}' WpiGetLogFileDirectory", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' WpiGetLogFileDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SettingPair[] WpiGetLogsInDirectory(string Path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' WpiGetLogsInDirectory", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.WpiGetLogsInDirectory(Path);
                TalleRex.Core.Log.WriteEnd("'{0}' WpiGetLogsInDirectory", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' WpiGetLogsInDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<string> GetLogNames()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLogNames", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetLogNames();
                TalleRex.Core.Log.WriteEnd("'{0}' GetLogNames", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLogNames", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<SystemLogEntry> GetLogEntries(string logName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLogEntries", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetLogEntries(logName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetLogEntries", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLogEntries", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemLogEntriesPaged GetLogEntriesPaged(string logName, int startRow, int maximumRows)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLogEntriesPaged", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.GetLogEntriesPaged(logName, startRow, maximumRows);
                TalleRex.Core.Log.WriteEnd("'{0}' GetLogEntriesPaged", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLogEntriesPaged", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ClearLog(string logName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ClearLog", ProviderSettings.ProviderName);
                OperatingSystemProvider.ClearLog(logName);
                TalleRex.Core.Log.WriteEnd("'{0}' ClearLog", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ClearLog", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RebootSystem()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RebootSystem", ProviderSettings.ProviderName);
                OperatingSystemProvider.RebootSystem();
                TalleRex.Core.Log.WriteEnd("'{0}' RebootSystem", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RebootSystem", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string Execute(string path, string args, string outputFile, bool append)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Execute", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.Execute(path, args, outputFile, append);
                TalleRex.Core.Log.WriteEnd("'{0}' Execute", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Execute", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TraceRouteResult TraceRoute(string host)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TraceRoute", ProviderSettings.ProviderName);
                var result = OperatingSystemProvider.TraceRoute(host);
                TalleRex.Core.Log.WriteEnd("'{0}' TraceRoute", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TraceRoute", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetProxy(TalleRex.Providers.Common.ProxySettings httpProxy, TalleRex.Providers.Common.ProxySettings httpsProxy, TalleRex.Providers.Common.ProxySettings ftpProxy, TalleRex.Providers.Common.ProxySettings socksProxy, string bypassList)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetProxy", ProviderSettings.ProviderName);
                OperatingSystemProvider.SetProxy(httpProxy, httpsProxy, ftpProxy, socksProxy, bypassList);
                TalleRex.Core.Log.WriteEnd("'{0}' SetProxy", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetProxy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void GetProxy(out TalleRex.Providers.Common.ProxySettings httpProxy, out TalleRex.Providers.Common.ProxySettings httpsProxy, out TalleRex.Providers.Common.ProxySettings ftpProxy, out TalleRex.Providers.Common.ProxySettings socksProxy, out string bypassList)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetProxy", ProviderSettings.ProviderName);
                OperatingSystemProvider.GetProxy(out httpProxy, out httpsProxy, out ftpProxy, out socksProxy, out bypassList);
                TalleRex.Core.Log.WriteEnd("'{0}' GetProxy", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetProxy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AuthenticationCheck()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AuthenticationCheck", ProviderSettings.ProviderName);
                OperatingSystemProvider.AuthenticationCheck();
                TalleRex.Core.Log.WriteEnd("'{0}' AuthenticationCheck", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AuthenticationCheck", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
