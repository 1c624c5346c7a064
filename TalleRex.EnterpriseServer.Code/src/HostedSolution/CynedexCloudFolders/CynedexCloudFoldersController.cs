using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WebServers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
    /// <summary>
    /// Cloud folders of organizations: storage-space folders (shared ones of FolderType.System,
    /// personal ones tied to an account) with their WebDAV access, OWA editors and portal settings,
    /// kept through the data provider and the server agent's EnterpriseStorage proxy.
    /// </summary>
    public partial class CynedexCloudFoldersController : ICynedexCloudFoldersController
    {
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ICynedexStorageSpacesController> _storageSpacesController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IWebServerController> _webServerController;
        private readonly Defer<IUserRoleComplianceService> _userRoleComplianceService;

        public CynedexCloudFoldersController(IDataProvider dataProvider, ITaskManager taskManager,
            Defer<IServerController> serverController, ApiEnviromentHelper apiEnviromentHelper,
            Defer<ICynedexStorageSpacesController> storageSpacesController, Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController, SecurityContext securityContext, Defer<IUserRoleComplianceService> userRoleComplianceService,
            Defer<IPackageController> packageController, Defer<IWebServerController> webServerController)
        {
            _webServerController = webServerController;
            _packageController = packageController;
            _userController = userController;
            _securityContext = securityContext;
            _userRoleComplianceService = userRoleComplianceService;
            _organizationController = organizationController;
            _storageSpacesController = storageSpacesController;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _serverController = serverController;
            _apiEnviromentHelper = apiEnviromentHelper;
        }

        public CynedexCloudFoldersProxy GetCloudFolderService(int serviceId)
        {
            return ServiceProviderHelper.Setup(new CynedexCloudFoldersProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        /// <summary>Asks the service itself (the service pool refuses this call).</summary>
        public bool CheckFileServicesInstallation(int serviceId)
        {
            return GetCloudFolderService(serviceId).CheckFileServicesInstallation();
        }

        public int AddWebDavAccessToken(WebDavAccessToken accessToken)
        {
            return _dataProvider.AddWebDavAccessToken(accessToken);
        }

        public void DeleteExpiredWebDavAccessTokens()
        {
            _dataProvider.DeleteExpiredWebDavAccessTokens();
        }

        public WebDavAccessToken GetWebDavAccessTokenById(int id)
        {
            return _dataProvider.GetWebDavAccessTokenById(id).FillObjectFromDataReader<WebDavAccessToken>();
        }

        public WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken)
        {
            return _dataProvider.GetWebDavAccessTokenByAccessToken(accessToken).FillObjectFromDataReader<WebDavAccessToken>();
        }

        /// <summary>The account's WebDAV portal settings text; null when it has none.</summary>
        public string GetWebDavPortalUserSettingsByAccountId(int accountId)
        {
            using var reader = _dataProvider.GetWebDavPortalUserSettingsByAccountId(accountId);
            return reader.Read() && reader["Settings"] is string settings ? settings : null;
        }

        /// <summary>Stores the account's portal settings, adding its row the first time.</summary>
        public void UpdateUserSettings(int accountId, string settings)
        {
            bool exists;
            using (var reader = _dataProvider.GetWebDavPortalUserSettingsByAccountId(accountId))
                exists = reader.Read();

            if (exists)
                _dataProvider.UpdateWebDavPortalUsersSettings(accountId, settings);
            else
                _dataProvider.AddWebDavPortalUsersSettings(accountId, settings);
        }

        /// <summary>The folder's OWA editors become exactly the given users (nothing happens for an unknown folder).</summary>
        public void SetFolderOwaAccounts(int itemId, string folderName, OrganizationUser[] users)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return;

            _dataProvider.DeleteAllEnterpriseFolderOwaUsers(folder.Id);
            foreach (var user in users ?? new OrganizationUser[0])
                _dataProvider.AddEnterpriseFolderOwaUser(folder.Id, user.AccountId);
        }

        /// <summary>A personal folder becomes a shared folder of its organization (no account, FolderType.System).</summary>
        public void MakeFolderShared(int folderId)
        {
            _dataProvider.SetAccountToStorageSpaceFolder(folderId, null, FolderType.System);
        }

        /// <summary>The folders of one item (or of every item) and of one type (or of every type); the rows come in the procedure's second table.</summary>
        public List<StorageSpaceFolder> GetEnterpriseFoldersFast(int? itemId, FolderType? folderType)
        {
            var ds = _dataProvider.GetEnterpriseFoldersFast(itemId ?? 0, folderType);
            var folders = new List<StorageSpaceFolder>();
            if (ds != null && ds.Tables.Count > 1)
                ObjectUtils.FillCollectionFromDataView(folders, ds.Tables[1].DefaultView);
            return folders;
        }

        /// <summary>Whole gigabytes (the remainder is dropped).</summary>
        public int ConvertMegaBytesToGB(int megabytes)
        {
            return megabytes / 1024;
        }

        /// <summary>Whole megabytes (the remainder is dropped).</summary>
        public int ConvertBytesToMB(long bytes)
        {
            return (int)(bytes / (1024 * 1024));
        }

        /// <summary>The folder's OWA editors (empty for an unknown folder).</summary>
        public OrganizationUser[] GetFolderOwaAccounts(int itemId, string folderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return new OrganizationUser[0];

            return _dataProvider.GetEnterpriseFolderOwaUsers(folder.Id).CreateListFromDataReader<OrganizationUser>().ToArray();
        }

        /// <summary>The organization's archive folders.</summary>
        public SystemFile[] GetArchiveFolders(int itemId)
        {
            return GetEnterpriseFoldersFast(itemId, FolderType.Archive).Select(ToSystemFile).ToArray();
        }

        /// <summary>The organization's personal folders, with their size when usage is asked for.</summary>
        public SystemFile[] GetPersonalFolders(int itemId, bool loadUsagesData = false)
        {
            return GetEnterpriseFoldersFast(itemId, FolderType.HomeFolder)
                .Select(folder => loadUsagesData ? WithUsage(folder) : ToSystemFile(folder))
                .ToArray();
        }

        /// <summary>The account's personal folder in the organization; null when it has none.</summary>
        public SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage)
        {
            var folder = GetAccountPersonalFolder(itemId, accountId);
            if (folder == null)
                return null;

            return loadUsage ? WithUsage(folder) : ToSystemFile(folder);
        }

        public FolderStats GetPersonalFolderStats(int itemId, int accountId)
        {
            var folder = GetAccountPersonalFolder(itemId, accountId);
            return folder == null ? new FolderStats() : _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId);
        }

        public FolderStats GetFolderStats(int itemId, string folderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            return folder == null ? new FolderStats() : _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId);
        }

        /// <summary>
        /// The files in the folder; 0 when it is unknown or cannot be read (the failure is written
        /// as a warning when asked, else as an error).
        /// </summary>
        public int GetFolderFilesCount(int itemId, string folderName, bool likeWarning = false)
        {
            try
            {
                var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
                return folder == null ? 0 : _storageSpacesController.Value.GetFolderFilesCount(folder.Path, folder.StorageSpaceId);
            }
            catch (Exception ex)
            {
                if (likeWarning)
                    _taskManager.WriteWarning(ex, "Files of folder {0} not counted", folderName);
                else
                    _taskManager.WriteError(ex, "Files of folder {0} not counted", folderName);
                return 0;
            }
        }

        /// <summary>True when the account has a personal folder that its file server no longer holds.</summary>
        public bool IsPersonalFolderMissingInFileSystem(int accountId)
        {
            var folder = _dataProvider.GetStorageSpaceFoldersByAccountId(accountId).CreateListFromDataReader<StorageSpaceFolder>()
                .FirstOrDefault(f => f.FolderType == FolderType.HomeFolder);
            if (folder == null)
                return false;

            var exists = _storageSpacesController.Value.StorageSpaceFileOrFolderExist(folder.StorageSpaceId, folder.Path);
            return exists.IsSuccess && !exists.Value;
        }

        /// <summary>The bytes the organization's folders (of every type) hold on their file servers.</summary>
        public long CalculateEnterpriseStorageDiskSpace(int itemId)
        {
            return GetEnterpriseFoldersFast(itemId, null)
                .Sum(folder => _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId).SizeInBytes);
        }

        /// <summary>Turns access-based enumeration and encrypted data access of the folder's share on or off.</summary>
        public void SetEsFolderShareSettings(int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return;

            _storageSpacesController.Value.SetStorageSpaceFolderAbeStatus(folder.Id, abeIsEnabled);
            _storageSpacesController.Value.SetStorageSpaceFolderEncryptDataAccessStatus(folder.Id, edaIsEnabled);
        }

        /// <summary>The names of the organization's folders that any of the accounts may edit in OWA.</summary>
        public List<string> GetUserEnterpriseFolderWithOwaEditPermission(int itemId, List<int> accountIds)
        {
            return (accountIds ?? new List<int>())
                .SelectMany(accountId => _dataProvider.GetUserEnterpriseFolderWithOwaEditPermission(accountId).CreateListFromDataReader<StorageSpaceFolder>())
                .Where(folder => folder.ItemID == 0 || folder.ItemID == itemId)
                .Select(folder => folder.Name)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>The organization's users and groups that folder permissions can name.</summary>
        public List<ExchangeAccount> SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            return _organizationController.Value.SearchOrganizationAccounts(itemId, filterColumn, filterValue, sortColumn, false);
        }

        /// <summary>As SearchESAccounts, with the folder permissions each account holds.</summary>
        public List<ExchangeAccount> SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            return _organizationController.Value.SearchOrganizationAccountsWithFoldersPermissions(itemId, filterColumn, filterValue, sortColumn, false);
        }

        private StorageSpaceFolder GetAccountPersonalFolder(int itemId, int accountId)
        {
            return _dataProvider.GetStorageSpaceFoldersByAccountId(accountId).CreateListFromDataReader<StorageSpaceFolder>()
                .FirstOrDefault(f => f.ItemID == itemId && f.FolderType == FolderType.HomeFolder);
        }

        private SystemFile WithUsage(StorageSpaceFolder folder)
        {
            var file = ToSystemFile(folder);
            file.Size = _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId).SizeInBytes;
            return file;
        }

        /// <summary>A folder row as the folder listings give it: its path, share, space, domain and quota in MB.</summary>
        private static SystemFile ToSystemFile(StorageSpaceFolder folder)
        {
            return new SystemFile
            {
                Id = folder.Id,
                Name = folder.Name,
                FullName = folder.Path,
                UncPath = folder.UncPath,
                IsDirectory = true,
                StorageSpaceId = folder.StorageSpaceId,
                Domain = folder.Domain,
                FsrmQuotaType = folder.FsrmQuotaType,
                FRSMQuotaMB = (int)(folder.FsrmQuotaSizeBytes / (1024 * 1024)),
                AccountID = folder.AccountID ?? 0
            };
        }
    }
}
