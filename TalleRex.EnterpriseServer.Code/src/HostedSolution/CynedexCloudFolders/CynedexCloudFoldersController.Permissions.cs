using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.OS;
using TalleRex.EnterpriseServer.Code.Files;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
    /// <summary>
    /// A cloud folder's permissions are its NTFS entries, which the server agent reads and sets (StorageSpaceServices'
    /// GetFolderNtfsPermissions and SetFolderNtfsPermissions): each entry that names one of the organization's accounts
    /// is an ESPermission ("Read-Write" where it may write, else "Read-Only"); setting them makes the folder's own
    /// entries and its share those of the given accounts. A user's folders are its personal folder and the shared ones
    /// whose permissions name it or one of its groups. The folder's WebDAV rules (TalleRex.Providers.Base's WebDavFolderRule has no members),
    /// the users-domain site and moving sites between spaces have no agent call: those members refuse. A folder's WebDAV
    /// directory is made through the web server routes of the cloud-folders service (CreateEnterpriseStorageVirtualDirectory).
    /// </summary>
    public partial class CynedexCloudFoldersController
    {
        private const string NoWebDavRules = "The WebDAV rules of a cloud folder cannot be read or written: 013's WebDavFolderRule holds no member.";

        /// <summary>The folder's permissions; null when it is unknown or its entries cannot be read (logged as a warning when asked, else as an error).</summary>
        public EsPermissionsWithHash GetFolderPermissions(int itemId, string folder, bool logAsWarning = false)
        {
            try
            {
                var row = _dataProvider.GetEnterpriseFolder(itemId, folder);
                if (row == null)
                    return null;

                var accounts = (_organizationController.Value.SearchOrganizationAccounts(itemId, null, null, null, false) ?? new List<ExchangeAccount>())
                    .Concat(_organizationController.Value.SearchOrganizationAccounts(itemId, null, null, null, true) ?? new List<ExchangeAccount>())
                    .Where(a => !string.IsNullOrEmpty(a.AccountName))
                    .GroupBy(a => a.AccountName, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
                var entries = _storageSpacesController.Value.GetFolderNtfsPermissions(row.StorageSpaceId, row.Path, null) ?? new UserPermission[0];
                return new EsPermissionsWithHash
                {
                    Permissions = entries.Where(e => e.AccountName != null && accounts.ContainsKey(e.AccountName))
                        .GroupBy(e => e.AccountName, StringComparer.OrdinalIgnoreCase)
                        .Select(g => ToEsPermission(accounts[g.Key], g.Any(e => e.Write))).ToArray()
                };
            }
            catch (Exception ex)
            {
                if (logAsWarning)
                    _taskManager.WriteWarning(ex, "Permissions of folder {0} not read", folder);
                else
                    _taskManager.WriteError(ex, "Permissions of folder {0} not read", folder);
                return null;
            }
        }

        /// <summary>As GetFolderPermissions, each group's entry with the group's members.</summary>
        public EsPermissionsWithHash GetFolderPermissionsWithMembers(int itemId, string folder, bool logAsWarning = false)
        {
            var permissions = GetFolderPermissions(itemId, folder, logAsWarning);
            foreach (var group in permissions?.Permissions.Where(p => p.IsGroup) ?? Enumerable.Empty<ESPermission>())
                group.GroupAccountList = (_organizationController.Value.GetSecurityGroupGeneralSettings(itemId, group.GroupAccountId ?? 0, false, false)?.MembersAccounts
                    ?? new ExchangeAccount[0]).ToList();
            return permissions;
        }

        public ESPermission[] GetAllWebDavRules(int itemId, string folder)
        {
            throw new NotSupportedException(NoWebDavRules);
        }

        /// <summary>
        /// The folder's own NTFS entries and its share become the given accounts' (write access for "Read-Write",
        /// the letters compared alone, else read access); an error for an unknown folder or an account the agent could not set.
        /// </summary>
        public ResultObject SetFolderPermission(int itemId, string folder, ESPermission[] permission)
        {
            var row = _dataProvider.GetEnterpriseFolder(itemId, folder);
            if (row == null)
                return Error("Folder not found");

            var entries = (permission ?? new ESPermission[0]).Where(p => !string.IsNullOrEmpty(p.Account))
                .Select(p => new ESPermission { Account = p.Account, IsGroup = p.IsGroup, Access = Writes(p.Access) ? "Read-Write" : "Read-Only" }).ToArray();
            var result = _storageSpacesController.Value.SetFolderNtfsPermissions(row.StorageSpaceId, row.Path,
                entries.Select(p => new UserPermission { AccountName = p.Account, Write = Writes(p.Access) }).ToArray(), false, true);
            if (!result.IsSuccess)
                return result;
            try
            {
                _storageSpacesController.Value.UpdatePermission(row, entries.Select(ConvertToSharePermission).ToArray(), true);
            }
            catch (Exception ex)
            {
                result.AddError("Share permissions not set", ex);
            }
            return result;
        }

        public ResultObject SetESFolderPermissionSettings(int itemId, string folderName, EsPermissionsWithHash permissions)
        {
            return SetFolderPermission(itemId, folderName, permissions?.Permissions);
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

        /// <summary>Re-applies the folder's permissions as read (its NTFS entries and share); an error when they cannot be read.</summary>
        public ResultObject FixFolderPermissions(int itemId, string folderName)
        {
            var permissions = GetFolderPermissions(itemId, folderName);
            return permissions == null ? Error("Permissions of folder " + folderName + " not read") : SetESFolderPermissionSettings(itemId, folderName, permissions);
        }

        /// <summary>
        /// Runs FixFolderPermissions and writes its failure to the task log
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

        /// <summary>The account loses its entries on each selected folder; the folders' errors are gathered.</summary>
        public ResultObject RemoveSharedFoldersAccess(int itemId, string[] selectedFolders, string accountName)
        {
            var result = new ResultObject { IsSuccess = true };
            foreach (var folder in selectedFolders ?? new string[0])
                foreach (var error in RemoveAccountFromFolder(itemId, folder, accountName, null)?.ErrorCodes ?? new List<string>())
                    result.AddError(error);
            return result;
        }

        /// <summary>
        /// The account (a group when isGroup) loses its entries on every folder of the organization. Drive maps are the
        /// organization's (its policy names no account), so deleteMappedDrive finds none of the account's to drop.
        /// </summary>
        public void DeleteCloudFolderPermissions(int itemId, string accountName, bool isGroup, bool deleteMappedDrive = true)
        {
            foreach (var folder in GetEnterpriseFoldersFast(itemId, null))
            {
                var result = RemoveAccountFromFolder(itemId, folder.Name, accountName, isGroup);
                if (result?.IsSuccess == false)
                    _taskManager.WriteError("Permissions of folder " + folder.Name + " not changed: " + string.Join("; ", result.ErrorCodes));
            }
        }

        /// <summary>
        /// The personal folder becomes a shared folder of the organization, the new account (its id) gets write access
        /// to it in place of the old one, and the drive letter, when given, maps it unless a drive map already does.
        /// </summary>
        public ResultObject ReassignPersonalFolderPermissions(int itemId, string driveLetter, SystemFile folder, int accountId, string newAccountId)
        {
            var newAccount = int.TryParse(newAccountId, out var newId) ? _organizationController.Value.GetAccount(itemId, newId) : null;
            var permissions = newAccount == null ? null : GetFolderPermissions(itemId, folder.Name);
            if (permissions == null)
                return Error(newAccount == null ? "Account " + newAccountId + " not found" : "Permissions of folder " + folder.Name + " not read");

            MakeFolderShared(folder.Id);
            var entries = permissions.Permissions.Where(p => p.IsGroup || (p.UserAccointId != accountId && p.UserAccointId != newId)).ToList();
            entries.Add(new ESPermission { Account = newAccount.AccountName, Access = "Read-Write", UserAccointId = newId, UserPrincipalName = newAccount.UserPrincipalName });
            var result = SetFolderPermission(itemId, folder.Name, entries.ToArray());
            if (result.IsSuccess && !string.IsNullOrEmpty(driveLetter)
                && !GetDriveMaps(itemId).Any(d => string.Equals(d.Path, folder.UncPath, StringComparison.OrdinalIgnoreCase)))
                return CreateMappedDrive(itemId, driveLetter, folder.Name, folder.Name);
            return result;
        }

        /// <summary>
        /// The login's personal folder and the shared folders whose permissions name it or one of its groups, each with its
        /// UNC path as its address and its drive letter; only the mapped ones when asked. A folder whose permissions cannot
        /// be read is an error (thrown with throwOnError). An unknown login has none.
        /// </summary>
        public UserFoldersOutcome GetUserFoldersWithErrors(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool tryEnableUserInCaseOfError = false, bool throwOnError = false)
        {
            var outcome = new UserFoldersOutcome { Folders = new List<SystemFile>(), Errors = new List<SystemFile>() };
            var account = string.IsNullOrEmpty(login) ? null : _organizationController.Value.GetAccountByUserPrincipalName(login);
            if (account == null)
                return outcome;

            var ids = new HashSet<int>((_organizationController.Value.GetSecurityGroupsByMember(account.ItemId, account.AccountId, false) ?? new ExchangeAccount[0])
                .Select(g => g.AccountId)) { account.AccountId };
            var personal = GetAccountPersonalFolder(account.ItemId, account.AccountId);
            if (personal != null)
                outcome.Folders.Add(ToSystemFile(personal));
            foreach (var folder in GetEnterpriseFoldersFast(account.ItemId, FolderType.System))
            {
                var permissions = GetFolderPermissions(account.ItemId, folder.Name, true);
                if (permissions == null && throwOnError)
                    throw new InvalidOperationException("Permissions of folder " + folder.Name + " not read.");
                if (permissions == null)
                    outcome.Errors.Add(ToSystemFile(folder));
                else if (permissions.Permissions.Any(p => ids.Contains((p.IsGroup ? p.GroupAccountId : p.UserAccointId) ?? 0)))
                    outcome.Folders.Add(ToSystemFile(folder));
            }

            foreach (var file in outcome.Folders)
                file.Url = file.UncPath;
            FillDriveLetters(account.ItemId, outcome.Folders);
            if (onlyMappedDriveFolders)
                outcome.Folders = outcome.Folders.Where(f => !string.IsNullOrEmpty(f.DriveLetter)).ToList();
            return outcome;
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
        /// A caller without access to the login gets the default; otherwise the path's first part names one of the
        /// login's folders, and the rest is resolved inside it on its file server (a path outside it is refused).
        /// </summary>
        public T ExecuteStorageSpaceQueryForUser<T>(string login, string path, Func<ExecuteStorageSpaceQueryForUserArg, T> act, Func<T> @default = null)
        {
            if (!CallerCanAccessLogin(login))
            {
                return @default != null ? @default() : default;
            }

            var relative = (path ?? string.Empty).TrimStart('\\', '/');
            var slash = relative.IndexOfAny(new[] { '\\', '/' });
            var rest = slash < 0 ? string.Empty : relative.Substring(slash + 1);
            var root = GetUserFolders(login, false).FirstOrDefault(f => string.Equals(f.Name, slash < 0 ? relative : relative.Substring(0, slash), StringComparison.OrdinalIgnoreCase))
                ?? throw new UnauthorizedAccessException(PackagePathResolver.AccessDeniedMessage);
            var space = _storageSpacesController.Value.GetStorageSpaceById(root.StorageSpaceId);
            var rootPath = PackagePathResolver.Resolve(root.FullName, "\\");
            var fullPath = PackagePathResolver.Resolve(root.FullName, rest.Length == 0 ? "\\" : rest);
            return act(new ExecuteStorageSpaceQueryForUserArg
            {
                StorageSpacesProxy = _storageSpacesController.Value.GetStorageSpaceService(space.ServiceId),
                FileServer = _storageSpacesController.Value.GetFileServer(space.VolumeId),
                RootFolder = root,
                UncPath = fullPath,
                Url = (root.UncPath ?? string.Empty).TrimEnd('\\') + fullPath.Substring(rootPath.TrimEnd('\\').Length)
            });
        }

        /// <summary>The files and folders directly in the login's path (none for a caller without access to the login).</summary>
        public SystemFile[] GetFolderChildItems(string login, string path)
        {
            return ExecuteStorageSpaceQueryForUser(login, path,
                arg => arg.StorageSpacesProxy.Search(arg.FileServer, "*", new[] { arg.UncPath }, false) ?? Array.Empty<SystemFile>(), () => Array.Empty<SystemFile>());
        }

        /// <summary>
        /// The files named like the text in those of the search paths that are the user's folders (each folder searched on
        /// its space; all of them under recursive, else only the paths themselves).
        /// </summary>
        public SystemFile[] SearchFiles(int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive)
        {
            var paths = new HashSet<string>(searchPaths ?? new string[0], StringComparer.OrdinalIgnoreCase);
            var requests = GetUserFolders(userPrincipalName, false).Where(f => paths.Contains(f.FullName))
                .Select(f => new StorageSpaceFolderSearchRequest { StorageSpaceId = f.StorageSpaceId, StorageSpaceFolderId = f.Id, SearchPath = f.FullName, SearchValue = searchText });
            var tasks = _storageSpacesController.Value.SearchInStorageSpaceFolders(requests);
            global::System.Threading.Tasks.Task.WaitAll(tasks.ToArray());
            return tasks.SelectMany(t => t.Result).ToArray();
        }

        public CloudServicePool GetCloudServicePool(string domain)
        {
            return GetCloudServicePool(domain, false);
        }

        /// <summary>Throws (no setting names the services that serve a domain); with catchExceptions the error is logged and null returned.</summary>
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

        /// <summary>
        /// Makes the folder's WebDAV virtual directory (orgId/folderName, its content at contentpath) in the domain's site,
        /// on the cloud-folders service of the folder's organization's space; 0 when made.
        /// </summary>
        public int AddWebDavDirectory(StorageSpaceFolder folder, string domain, string orgId, string folderName, string contentpath)
        {
            var org = _organizationController.Value.GetOrganization(folder.ItemID)
                ?? throw new InvalidOperationException("The organization of folder " + folderName + " was not found.");
            return AddWebDavDirectory(_packageController.Value.GetPackageServiceId(org.PackageId, ResourceGroups.EnterpriseStorage), domain, orgId, folderName, contentpath);
        }

        private int AddWebDavDirectory(int cloudServiceId, string domain, string orgId, string folderName, string contentpath)
        {
            _webServerController.Value.GetWebServer(cloudServiceId).CreateEnterpriseStorageVirtualDirectory(domain,
                new TalleRex.Providers.Web.WebVirtualDirectory { Name = orgId + "/" + folderName, ContentPath = contentpath });
            return 0;
        }

        /// <summary>Writes its failure to the task log: it hands AddWebDavDirectory no folder, domain or path.</summary>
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

        /// <summary>Writes the folder's error to the task log.</summary>
        public void sendErrorNotification(string folder, string errorMessage)
        {
            _taskManager.WriteError("Cloud folder " + folder + ": " + errorMessage);
        }

        /// <summary>
        /// Copies each folder's structure to the destination space (its directories, quota and NTFS entries:
        /// CreateFileStructure, which carries no file over) and records it as moving there (GetMigrationFolders' step 1).
        /// </summary>
        public void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            foreach (var folder in MigrationFolders(folderIds))
            {
                var org = MigrationOrganization(folder);
                _storageSpacesController.Value.CreateFileStructure(destinationSpaceId, org.OrganizationId, folder,
                    _storageSpacesController.Value.GetFolderNtfsPermissions(folder.StorageSpaceId, folder.Path, null));
                _dataProvider.AddStorageMigrationFolder(folder.Id, destinationSpaceId, folder.Domain ?? string.Empty);
            }
        }

        /// <summary>
        /// Each folder whose structure is in the destination space (step 1) is shared there for its permissions' accounts
        /// (RecreateShare), gets its WebDAV directory on the destination cloud-folders service in its domain's site, and
        /// its record moves to the destination space (GetMigrationFolders' step 2).
        /// </summary>
        public void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            var settings = _serverController.Value.GetServiceSettings(destinationCloudServiceId);
            foreach (var folder in MigrationFolders(folderIds))
            {
                var stage = _dataProvider.GetStorageMigrationFolder(folder.Id);
                if (stage == null || stage.StorageSpaceId != destinationSpaceId)
                    throw new InvalidOperationException("The structure of folder " + folder.Name + " is not in the destination space (step 1).");
                var org = MigrationOrganization(folder);
                var share = _storageSpacesController.Value.RecreateShare(settings, destinationSpaceId, org.OrganizationId, folder, GetFolderPermissions(org.Id, folder.Name)?.Permissions);
                AddWebDavDirectory(destinationCloudServiceId, stage.Domain, org.OrganizationId, folder.Name, share.UncPath);
                var moved = _storageSpacesController.Value.UpdateStorageSpaceFolder(destinationSpaceId, folder.Id, org.OrganizationId, folder.Name, share.UncPath,
                    folder.FsrmQuotaSizeBytes, folder.FsrmQuotaType, folder.AdministratorEmail, folder.LimitPercent, stage.Domain, folder.ItemID, folder.AccountID, folder.FolderType, share.Path);
                if (!moved.IsSuccess)
                    throw new InvalidOperationException("Folder " + folder.Name + " was not moved: " + string.Join("; ", moved.ErrorCodes));
                _dataProvider.DeleteStorageMigrationFolder(folder.Id);
            }
        }

        private IEnumerable<StorageSpaceFolder> MigrationFolders(int[] folderIds)
            => (folderIds ?? new int[0]).Select(id => _storageSpacesController.Value.GetStorageSpaceFolderById(id) ?? throw new InvalidOperationException("Folder " + id + " was not found."));

        private Organization MigrationOrganization(StorageSpaceFolder folder)
            => _organizationController.Value.GetOrganization(folder.ItemID) ?? throw new InvalidOperationException("The organization of folder " + folder.Name + " was not found.");

        public void MigrateWebsites(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId)
        {
            throw new NotSupportedException("The web server service has no call that moves a site to another space.");
        }

        public void MigrationWebSiteSwitchDNS(int[] siteIds)
        {
            throw new NotSupportedException("The web server service has no call that moves a site to another space, so no DNS records switch.");
        }
        /// <summary>The folder's permissions without the account's entries (of a group, or not, when isGroup is given); null when nothing changes.</summary>
        private ResultObject RemoveAccountFromFolder(int itemId, string folder, string accountName, bool? isGroup)
        {
            var permissions = GetFolderPermissions(itemId, folder);
            if (permissions == null)
                return Error("Permissions of folder " + folder + " not read");
            var kept = permissions.Permissions.Where(p => !string.Equals(p.Account, accountName, StringComparison.OrdinalIgnoreCase) || (isGroup.HasValue && p.IsGroup != isGroup.Value)).ToArray();
            return kept.Length == permissions.Permissions.Length ? null : SetFolderPermission(itemId, folder, kept);
        }

        private static bool Writes(string access) => UserRoles.UserRolesShared.Letters(access) == "readwrite";

        private static ESPermission ToEsPermission(ExchangeAccount account, bool write)
        {
            bool isGroup = account.AccountType == ExchangeAccountType.SecurityGroup || account.AccountType == ExchangeAccountType.DefaultSecurityGroup;
            return new ESPermission
            {
                Account = account.AccountName,
                DisplayName = account.DisplayName,
                UserPrincipalName = account.UserPrincipalName,
                IsGroup = isGroup,
                UserAccointId = isGroup ? -1 : account.AccountId,
                GroupAccountId = isGroup ? account.AccountId : -1,
                Access = write ? "Read-Write" : "Read-Only"
            };
        }
    }
}
