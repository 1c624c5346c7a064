// The "StorageSpaceServices" service that TalleRex.Server's StorageSpaceServicesController creates with `new StorageSpaceServices()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Core.Web;
using TalleRex.Providers.OS;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Providers.StorageSpaces.WebServices;
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
using QuotaType = TalleRex.Providers.Base.OS.QuotaType;

namespace TalleRex.Providers.StorageSpaces.WebServices
{
    public class StorageSpaceServices : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.StorageSpaces.IStorageSpace StorageSpaceServicesProvider
        {
            get { return (TalleRex.Providers.StorageSpaces.IStorageSpace)Provider; }
        }

        public List<SystemFile> GetAllDriveLetters()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAllDriveLetters", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetAllDriveLetters();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAllDriveLetters", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAllDriveLetters", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<SystemFile> GetSystemSubFolders(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSystemSubFolders", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetSystemSubFolders(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSystemSubFolders", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSystemSubFolders", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateStorageSettings(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateStorageSettings", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.UpdateStorageSettings(fileServer, fullPath, qouteSizeBytes, type);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateStorageSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateStorageSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ClearStorageSettings(string fileServer, string fullPath, string uncPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ClearStorageSettings", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.ClearStorageSettings(fileServer, fullPath, uncPath);
                TalleRex.Core.Log.WriteEnd("'{0}' ClearStorageSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ClearStorageSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateFolderQuota(string fileServer, string fullPath, long qouteSizeBytes, QuotaType type, string administratorEmail, int? limitPercent)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateFolderQuota", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.UpdateFolderQuota(fileServer, fullPath, qouteSizeBytes, type, administratorEmail, limitPercent);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateFolderQuota", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateFolderQuota", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateFolder(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateFolder", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.CreateFolder(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsUserHasNtfsPermissionsOnFolder(string uncPath, string principalName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsUserHasNtfsPermissionsOnFolder", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.IsUserHasNtfsPermissionsOnFolder(uncPath, principalName);
                TalleRex.Core.Log.WriteEnd("'{0}' IsUserHasNtfsPermissionsOnFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsUserHasNtfsPermissionsOnFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsNtfsPermissionsHasIssues(string uncPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsNtfsPermissionsHasIssues", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.IsNtfsPermissionsHasIssues(uncPath);
                TalleRex.Core.Log.WriteEnd("'{0}' IsNtfsPermissionsHasIssues", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsNtfsPermissionsHasIssues", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public StorageSpaceFolderShare ShareFolder(string fileServer, string fullPath, string shareName, SharePermission[] accounts)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareFolder", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.ShareFolder(fileServer, fullPath, shareName, accounts);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public StorageSpaceFolderShare ShareFolderForAccounts(string fileServer, string fullPath, string shareName, string[] accountNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareFolderForAccounts", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.ShareFolderForAccounts(fileServer, fullPath, shareName, accountNames);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareFolderForAccounts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareFolderForAccounts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Quota GetFolderQuota(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolderQuota", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetFolderQuota(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolderQuota", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolderQuota", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteFolder(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteFolder", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.DeleteFolder(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool RenameFolder(string fileServer, string originalPath, string newName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RenameFolder", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.RenameFolder(fileServer, originalPath, newName);
                TalleRex.Core.Log.WriteEnd("'{0}' RenameFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RenameFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool FolderIsEmpty(string fileServer, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FolderIsEmpty", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.FolderIsEmpty(fileServer, path);
                TalleRex.Core.Log.WriteEnd("'{0}' FolderIsEmpty", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FolderIsEmpty", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool FileExists(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FileExists", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.FileExists(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' FileExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FileExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool FileOrDirectoryExists(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' FileOrDirectoryExists", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.FileOrDirectoryExists(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' FileOrDirectoryExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' FileOrDirectoryExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public UserPermission[] GetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFolderNtfsPermissions", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetFolderNtfsPermissions(fileServer, fullPath, permissions);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFolderNtfsPermissions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFolderNtfsPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] SetFolderNtfsPermissions(string fileServer, string fullPath, UserPermission[] permissions, bool isProtected, bool preserveInheritance)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetFolderNtfsPermissions", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.SetFolderNtfsPermissions(fileServer, fullPath, permissions, isProtected, preserveInheritance);
                TalleRex.Core.Log.WriteEnd("'{0}' SetFolderNtfsPermissions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetFolderNtfsPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile[] Search(string fileServer, string searchText, string[] searchPaths, bool recursive)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' Search", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.Search(fileServer, searchText, searchPaths, recursive);
                TalleRex.Core.Log.WriteEnd("'{0}' Search", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' Search", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetFileBinaryChunk(string fileServer, string path, long offset, int length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetFileBinaryChunk(fileServer, path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemFile GetFile(string fileServer, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFile", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetFile(fileServer, path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFile", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public FileCheckResult[] GetFilesAndDirectoriesRecursive(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetFilesAndDirectoriesRecursive(path);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFilesAndDirectoriesRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsDirectoryReadable(string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsDirectoryReadable", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.IsDirectoryReadable(path);
                TalleRex.Core.Log.WriteEnd("'{0}' IsDirectoryReadable", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsDirectoryReadable", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteFile(string fileServer, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteFile", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.DeleteFile(fileServer, path);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveShare(string fileServer, string fullPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveShare", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.RemoveShare(fileServer, fullPath);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveShare", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveShare", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ShareSetAbeState(string fileServer, string path, bool enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareSetAbeState", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.ShareSetAbeState(fileServer, path, enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareSetAbeState", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareSetAbeState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ShareSetEncyptDataAccess(string fileServer, string path, bool enabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareSetEncyptDataAccess", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.ShareSetEncyptDataAccess(fileServer, path, enabled);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareSetEncyptDataAccess", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareSetEncyptDataAccess", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool ShareGetEncyptDataAccessStatus(string fileServer, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareGetEncyptDataAccessStatus", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.ShareGetEncyptDataAccessStatus(fileServer, path);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareGetEncyptDataAccessStatus", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareGetEncyptDataAccessStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool ShareGetAbeState(string fileServer, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShareGetAbeState", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.ShareGetAbeState(fileServer, path);
                TalleRex.Core.Log.WriteEnd("'{0}' ShareGetAbeState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShareGetAbeState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void TestRemoteConnection(string remoteServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TestRemoteConnection", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.TestRemoteConnection(remoteServer);
                TalleRex.Core.Log.WriteEnd("'{0}' TestRemoteConnection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TestRemoteConnection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool TestPoolName(string remoteServer, string poolName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TestPoolName", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.TestPoolName(remoteServer, poolName);
                TalleRex.Core.Log.WriteEnd("'{0}' TestPoolName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TestPoolName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<StoragePool> GetStoragePools(string remoteServer, string namePattern)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetStoragePools", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetStoragePools(remoteServer, namePattern);
                TalleRex.Core.Log.WriteEnd("'{0}' GetStoragePools", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetStoragePools", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<StorageTier> GetStorageTiers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetStorageTiers", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetStorageTiers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetStorageTiers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetStorageTiers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<StorageTier> GetVolumeStorageTiers(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVolumeStorageTiers", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetVolumeStorageTiers(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVolumeStorageTiers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVolumeStorageTiers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public StorageTierSize GetStorageTierSize(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetStorageTierSize", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetStorageTierSize(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetStorageTierSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetStorageTierSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualDisk GetVirtualDisk(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualDisk", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetVirtualDisk(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualDisk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Volume[] GetVolume(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVolume", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetVolume(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVolume", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVolume", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateVolume(string name, bool isCSV, string fileSystem, string storagePool, string size, string resiliency)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateVolume", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.CreateVolume(name, isCSV, fileSystem, storagePool, size, resiliency);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateVolume", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateVolume", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveVirtualDisk(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveVirtualDisk", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.RemoveVirtualDisk(name);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveVirtualDisk", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveVirtualDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RenameVolume(string name, string newName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RenameVolume", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.RenameVolume(name, newName);
                TalleRex.Core.Log.WriteEnd("'{0}' RenameVolume", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RenameVolume", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ResizeStorageTiers(string name, long performanceSize, long capacitySize)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ResizeStorageTiers", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.ResizeStorageTiers(name, performanceSize, capacitySize);
                TalleRex.Core.Log.WriteEnd("'{0}' ResizeStorageTiers", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ResizeStorageTiers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ResizeVirtualDisk(string name, long size)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ResizeVirtualDisk", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.ResizeVirtualDisk(name, size);
                TalleRex.Core.Log.WriteEnd("'{0}' ResizeVirtualDisk", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ResizeVirtualDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<StoragePerformanceInfo> GetPerformanceInfo()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPerformanceInfo", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetPerformanceInfo();
                TalleRex.Core.Log.WriteEnd("'{0}' GetPerformanceInfo", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPerformanceInfo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsFileServer(string remoteServer, string fileServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsFileServer", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.IsFileServer(remoteServer, fileServer);
                TalleRex.Core.Log.WriteEnd("'{0}' IsFileServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsFileServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ClusterResource> GetClusterResources()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetClusterResources", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetClusterResources();
                TalleRex.Core.Log.WriteEnd("'{0}' GetClusterResources", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetClusterResources", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveResourceToFileServer(string resourceName, string fileServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveResourceToFileServer", ProviderSettings.ProviderName);
                StorageSpaceServicesProvider.MoveResourceToFileServer(resourceName, fileServer);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveResourceToFileServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveResourceToFileServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetClusterStoragePath()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetClusterStoragePath", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.GetClusterStoragePath();
                TalleRex.Core.Log.WriteEnd("'{0}' GetClusterStoragePath", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetClusterStoragePath", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool IsClusterSharedVolume(string volumeName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsClusterSharedVolume", ProviderSettings.ProviderName);
                var result = StorageSpaceServicesProvider.IsClusterSharedVolume(volumeName);
                TalleRex.Core.Log.WriteEnd("'{0}' IsClusterSharedVolume", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsClusterSharedVolume", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
