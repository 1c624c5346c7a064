using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;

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
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;

        public CynedexCloudFoldersController(IDataProvider dataProvider, ITaskManager taskManager,
            Defer<IServerController> serverController, ApiEnviromentHelper apiEnviromentHelper)
        {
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
    }
}
