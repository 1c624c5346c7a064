using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
    /// <summary>
    /// The members that rest on a cloud folder's permissions (its WebDAV rules and share/NTFS
    /// entries), on WebDAV sites and on moving folders and sites between spaces. The server agent
    /// serves none of these reads or writes and 013's WebDavFolderRule/UserPermission hold nothing
    /// to map to ESPermission, so these members refuse the way CynedexStorageSpacesController
    /// refuses the agent calls it lacks; members built from them run them and pass the refusal on.
    /// </summary>
    public partial class CynedexCloudFoldersController
    {
        private const string NoPermissionRead = "The permissions of a cloud folder cannot be read: the server agent has no call that reads its WebDAV rules or share permissions.";
        private const string NoPermissionWrite = "The permissions of a cloud folder cannot be set: the server agent has no call that writes its WebDAV rules or share permissions.";

        public EsPermissionsWithHash GetFolderPermissions(int itemId, string folder, bool logAsWarning = false)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public EsPermissionsWithHash GetFolderPermissionsWithMembers(int itemId, string folder, bool logAsWarning = false)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public ESPermission[] GetAllWebDavRules(int itemId, string folder)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public ResultObject SetFolderPermission(int itemId, string folder, ESPermission[] permission)
        {
            throw new NotSupportedException(NoPermissionWrite);
        }

        public ResultObject SetESFolderPermissionSettings(int itemId, string folderName, EsPermissionsWithHash permissions)
        {
            throw new NotSupportedException(NoPermissionWrite);
        }

        /// <summary>
        /// Sets the permissions, then, when an account is named, rechecks that account's user roles.
        /// </summary>
        public void SetESFolderPermissionSettingsBackground(int itemId, string folderName, EsPermissionsWithHash permissions, int? userRolesRecheckAccountId = null)
        {
            SetESFolderPermissionSettings(itemId, folderName, permissions);

            if (userRolesRecheckAccountId.HasValue)
            {
                RefreshUserRolesStatusAsync(itemId, userRolesRecheckAccountId.Value).GetAwaiter().GetResult();
            }
        }

        /// <summary>Re-applies the folder's permissions as read; no permission read exists (see the class).</summary>
        public ResultObject FixFolderPermissions(int itemId, string folderName)
        {
            var permissions = GetFolderPermissions(itemId, folderName);
            return SetESFolderPermissionSettings(itemId, folderName, permissions);
        }

        /// <summary>
        /// Rests on the name alone: runs FixFolderPermissions and writes its failure to the task log
        /// instead of passing it to the caller.
        /// </summary>
        public void FixFolderPermissionsBackground(int itemId, string folderName)
        {
            try
            {
                var result = FixFolderPermissions(itemId, folderName);
                if (result != null && !result.IsSuccess)
                {
                    _taskManager.WriteError("Permissions of folder " + folderName + " not fixed: " + string.Join("; ", result.ErrorCodes));
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>Fixes every folder of the organization, gathering their errors in one result.</summary>
        public ResultObject FixFoldersPermissions(int itemId)
        {
            var result = new ResultObject();
            foreach (var folder in GetEnterpriseFolders(itemId))
            {
                var folderResult = FixFolderPermissions(itemId, folder.Name);
                if (folderResult != null && !folderResult.IsSuccess)
                {
                    foreach (var error in folderResult.ErrorCodes)
                    {
                        result.AddError(error);
                    }
                }
            }
            return result;
        }

        public ResultObject RemoveSharedFoldersAccess(int itemId, string[] selectedFolders, string accountName)
        {
            throw new NotSupportedException(NoPermissionWrite);
        }

        public void DeleteCloudFolderPermissions(int itemId, string accountName, bool isGroup, bool deleteMappedDrive = true)
        {
            throw new NotSupportedException(NoPermissionWrite);
        }

        public ResultObject ReassignPersonalFolderPermissions(int itemId, string driveLetter, SystemFile folder, int accountId, string newAccountId)
        {
            throw new NotSupportedException(NoPermissionWrite);
        }

        /// <summary>A login's folders are those its permissions name; no permission read exists (see the class).</summary>
        public UserFoldersOutcome GetUserFoldersWithErrors(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool tryEnableUserInCaseOfError = false, bool throwOnError = false)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public List<SystemFile> GetUserFolders(string login, bool onlyMappedDriveFolders, bool tryEnableUserInCaseOfError = false)
        {
            return GetUserFoldersWithErrors(login, onlyMappedDriveFolders, null, tryEnableUserInCaseOfError, true).Folders ?? new List<SystemFile>();
        }

        public bool HasAnyFolderAssigned(string login)
        {
            return GetUserFolders(login, false).Any();
        }

        /// <summary>
        /// A caller without access to the login gets the default; otherwise the login's folder
        /// holding the path would be found through its permissions, which no call reads (see the class).
        /// </summary>
        public T ExecuteStorageSpaceQueryForUser<T>(string login, string path, Func<ExecuteStorageSpaceQueryForUserArg, T> act, Func<T> @default = null)
        {
            if (!CallerCanAccessLogin(login))
            {
                return @default != null ? @default() : default;
            }

            throw new NotSupportedException(NoPermissionRead);
        }

        public SystemFile[] GetFolderChildItems(string login, string path)
        {
            return ExecuteStorageSpaceQueryForUser<SystemFile[]>(login, path,
                _ => throw new NotSupportedException(NoPermissionRead), () => Array.Empty<SystemFile>());
        }

        /// <summary>A search for a user is limited to the folders the user's permissions name; no permission read exists.</summary>
        public SystemFile[] SearchFiles(int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public CloudServicePool GetCloudServicePool(string domain)
        {
            return GetCloudServicePool(domain, false);
        }

        /// <summary>No line, setting or procedure names the EnterpriseStorage services that serve a domain; catchExceptions logs the refusal and answers null.</summary>
        public CloudServicePool GetCloudServicePool(string domain, bool catchExceptions)
        {
            var ex = new NotSupportedException("No setting names the EnterpriseStorage services that serve the domain " + domain + ".");
            if (catchExceptions)
            {
                _taskManager.WriteError(ex);
                return null;
            }
            throw ex;
        }

        public bool CheckUsersDomainExists(int itemId)
        {
            throw new NotSupportedException("No setting names the users-domain web site of cloud folders.");
        }

        public int AddWebDavDirectory(StorageSpaceFolder folder, string domain, string orgId, string folderName, string contentpath)
        {
            throw new NotSupportedException("The server agent's EnterpriseStorage service has no call that creates a WebDAV virtual directory.");
        }

        /// <summary>Catches its failure, as its doc comment says; the WebDAV directory cannot be created (AddWebDavDirectory).</summary>
        public void SwitchRootWebDavFolderToSpace(int organizationId, int destinationSpaceId, int destinationServiceId)
        {
            try
            {
                AddWebDavDirectory(null, null, null, null, null);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>Rests on its name and arguments alone: writes the folder's error to the task log (no recipient or template is named).</summary>
        public void sendErrorNotification(string folder, string errorMessage)
        {
            _taskManager.WriteError("Cloud folder " + folder + ": " + errorMessage);
        }

        public void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            throw new NotSupportedException("The server agent has no call that copies a folder's content to another space.");
        }

        public void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            throw new NotSupportedException(NoPermissionRead);
        }

        public void MigrateWebsites(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId)
        {
            throw new NotSupportedException("The web server service has no call that moves a site to another space.");
        }

        public void MigrationWebSiteSwitchDNS(int[] siteIds)
        {
            throw new NotSupportedException("The web server service has no call that moves a site to another space, so no DNS records switch.");
        }
    }
}
