using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using FtpAccount = TalleRex.Providers.Base.FTP.FtpAccount;

namespace TalleRex.EnterpriseServer.Code.FtpServers
{
    /// <summary>
    /// FTP accounts of hosting spaces: each account is an FtpAccount service item of the space
    /// (name, folder relative to the space's home folder, access flags, password) and an account
    /// on the space's FTP service, reached through the server agent's FTPServer proxy, which also
    /// holds the account's state (Enabled). The ResourceGroups table names this class as the FTP
    /// group's import and backup controller.
    /// </summary>
    public class FtpServerController : IFtpServerController, IImportController, IBackupController
    {
        private const string GroupName = "FTP";
        private const string TaskSource = "FTP_ACCOUNT";

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly Defer<IFilesController> _filesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;

        public FtpServerController(SecurityContext securityContext, ITaskManager taskManager,
            Defer<IPackageController> packageController, Defer<IServerController> serverController,
            Defer<IFilesController> filesController, Defer<IOrganizationController> organizationController,
            ApiEnviromentHelper apiEnviromentHelper)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _packageController = packageController;
            _serverController = serverController;
            _filesController = filesController;
            _organizationController = organizationController;
            _apiEnviromentHelper = apiEnviromentHelper;
        }

        public FTPServerProxy GetFTPServer(int serviceId)
        {
            return ServiceProviderHelper.Setup(new FTPServerProxy(), _apiEnviromentHelper, _serverController.Value, serviceId);
        }

        public FtpSite[] GetFtpSites(int serviceId)
        {
            return GetFTPServer(serviceId).GetSites();
        }

        public DataSet GetRawFtpAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(FtpAccount), true,
                filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        #region FTP Accounts

        public List<FtpAccount> GetFtpAccounts(int packageId, bool recursive)
        {
            return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(FtpAccount), recursive)
                .OfType<FtpAccount>()
                .ToList();
        }

        /// <summary>The accounts of the space itself (not of its sub-spaces).</summary>
        public int GetFtpAccountsCount(int packageId)
        {
            return GetFtpAccounts(packageId, false).Count;
        }

        /// <summary>
        /// Reads the service's accounts once; a name the service does not hold gives false.
        /// </summary>
        public Task<bool[]> GetFtpAccountsIsEnabledList(string[] accountNames, int serviceId)
        {
            if (accountNames == null || accountNames.Length == 0)
                return Task.FromResult(new bool[0]);

            var enabled = (GetFTPServer(serviceId).GetAccounts() ?? new FtpAccount[0])
                .GroupBy(a => a.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().Enabled, StringComparer.OrdinalIgnoreCase);

            return Task.FromResult(accountNames.Select(name => name != null && enabled.TryGetValue(name, out var on) && on).ToArray());
        }

        public bool FtpAccountExists(string name)
        {
            return _packageController.Value.CheckServiceItemExists(name, GroupName, typeof(FtpAccount));
        }

        public bool FtpAccountExists(int serviceId, string name)
        {
            return _packageController.Value.CheckServiceItemExists(serviceId, name, typeof(FtpAccount));
        }

        /// <summary>
        /// The account as its FTP service holds it (state, access, folder), with the item's id,
        /// space, service, creation date and space-relative folder; the stored item alone when the
        /// service no longer holds it; null when the item is no FTP account.
        /// </summary>
        public FtpAccount GetFtpAccount(int itemId)
        {
            if (_packageController.Value.GetPackageItem(itemId) is not FtpAccount item)
                return null;

            var account = GetFTPServer(item.ServiceId).GetAccount(item.Name);
            if (account == null)
                return item;

            account.Id = item.Id;
            account.PackageId = item.PackageId;
            account.ServiceId = item.ServiceId;
            account.CreatedDate = item.CreatedDate;
            account.Name = item.Name;
            account.Folder = item.Folder;
            account.Password = item.Password;
            account.IsStorageSpace = item.IsStorageSpace;
            return account;
        }

        /// <summary>
        /// Creates the account on the space's FTP service with its folder resolved in the space, and
        /// records it as an item of the space. Returns the new item's id or the negative code of a
        /// failed account or space check.
        /// </summary>
        public int AddFtpAccount(FtpAccount item)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            var packageCheck = _securityContext.CheckPackage(item.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0) return packageCheck;

            var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);
            if (serviceId == 0)
                throw new InvalidOperationException($"Hosting space {item.PackageId} has no FTP service.");

            using (_taskManager.StartTask(TaskSource, "ADD", item.Name))
            {
                try
                {
                    item.ServiceId = serviceId;
                    var folder = item.Folder ?? string.Empty;

                    var account = CopyForServer(item);
                    account.Folder = _filesController.Value.GetFullPackagePath(item.PackageId, item.IsStorageSpace, folder);
                    GetFTPServer(serviceId).CreateAccount(account);

                    item.Folder = folder;
                    var itemId = _packageController.Value.AddPackageItem(item);
                    _taskManager.ItemId = itemId;
                    return itemId;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Updates the account on its FTP service (access, state, folder and, when a new one is
        /// given, the password) and the stored item. Returns 0, a negative check code, or -1 when
        /// the item is no FTP account.
        /// </summary>
        public int UpdateFtpAccount(FtpAccount item)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (_packageController.Value.GetPackageItem(item.Id) is not FtpAccount origItem)
                return -1;

            var packageCheck = _securityContext.CheckPackage(origItem.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0) return packageCheck;

            using (_taskManager.StartTask(TaskSource, "UPDATE", origItem.Name, item.Id))
            {
                try
                {
                    var keepPassword = item.UseExistingPassword || string.IsNullOrEmpty(item.Password);

                    origItem.CanRead = item.CanRead;
                    origItem.CanWrite = item.CanWrite;
                    origItem.Enabled = item.Enabled;
                    origItem.Folder = item.Folder ?? origItem.Folder ?? string.Empty;
                    if (!keepPassword)
                        origItem.Password = item.Password;

                    var account = CopyForServer(origItem);
                    account.Folder = _filesController.Value.GetFullPackagePath(origItem.PackageId, origItem.IsStorageSpace, origItem.Folder);
                    account.UseExistingPassword = keepPassword;
                    if (keepPassword)
                        account.Password = null;
                    GetFTPServer(origItem.ServiceId).UpdateAccount(account);

                    _packageController.Value.UpdatePackageItem(origItem);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>UpdateFtpAccount with the account disabled.</summary>
        public Task<int> DisableFtpAccount(FtpAccount item)
        {
            item.Enabled = false;
            return Task.FromResult(UpdateFtpAccount(item));
        }

        /// <summary>
        /// Deletes the account from its FTP service and the item from its space. Returns 0, a
        /// negative check code, or -1 when the item is no FTP account.
        /// </summary>
        public int DeleteFtpAccount(int itemId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            if (_packageController.Value.GetPackageItem(itemId) is not FtpAccount item)
                return -1;

            using (_taskManager.StartTask(TaskSource, "DELETE", item.Name, itemId))
            {
                try
                {
                    var ftp = GetFTPServer(item.ServiceId);
                    if (ftp.AccountExists(item.Name))
                        ftp.DeleteAccount(item.Name);

                    _packageController.Value.DeletePackageItem(itemId);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        #region Import/export

        /// <summary>Accounts on the space's FTP service that no FTP account item of that service holds.</summary>
        public List<string> GetImportableItems(int packageId, int itemTypeId, global::System.Type itemType, ResourceGroupInfo group)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0)
                return new List<string>();

            return (GetFTPServer(serviceId).GetAccounts() ?? new FtpAccount[0])
                .Select(a => a.Name)
                .Where(name => !_packageController.Value.CheckServiceItemExists(serviceId, name, typeof(FtpAccount)))
                .ToList();
        }

        /// <summary>
        /// Records an account that the space's FTP service already holds as an item of the space, its
        /// folder made relative to the space's home folder.
        /// </summary>
        public void ImportItem(int packageId, int itemTypeId, global::System.Type itemType, ResourceGroupInfo group, string itemName)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);
            if (serviceId == 0)
                return;

            var account = GetFTPServer(serviceId).GetAccount(itemName);
            if (account == null)
                return;

            _packageController.Value.AddPackageItem(new FtpAccount
            {
                Name = itemName,
                PackageId = packageId,
                ServiceId = serviceId,
                CanRead = account.CanRead,
                CanWrite = account.CanWrite,
                Folder = _filesController.Value.GetVirtualPackagePath(packageId, null, account.Folder)
            });
        }

        /// <summary>Writes the account item (its stored fields) under an "account" element.</summary>
        public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
        {
            if (item is not FtpAccount account)
                return 0;

            writer.WriteStartElement("account");
            new XmlSerializer(typeof(FtpAccount)).Serialize(writer, account);
            writer.WriteEndElement();
            return 0;
        }

        /// <summary>
        /// Brings an account back from its backup: created on the service when the service lacks
        /// it, recorded as an item when the space lacks it.
        /// </summary>
        public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, global::System.Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
        {
            if (itemType != typeof(FtpAccount))
                return 0;

            var accountNode = itemNode?.SelectSingleNode("account/FtpAccount");
            if (accountNode == null)
                return 0;

            FtpAccount account;
            using (var reader = new StringReader(accountNode.OuterXml))
                account = (FtpAccount)new XmlSerializer(typeof(FtpAccount)).Deserialize(reader);

            account.Name = itemName;
            account.PackageId = packageId;
            account.ServiceId = serviceId;

            var ftp = GetFTPServer(serviceId);
            if (!ftp.AccountExists(itemName))
            {
                var serverAccount = CopyForServer(account);
                serverAccount.Folder = _filesController.Value.GetFullPackagePath(packageId, account.IsStorageSpace, account.Folder ?? string.Empty);
                serverAccount.Enabled = true;
                ftp.CreateAccount(serverAccount);
            }

            if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(FtpAccount)) == null)
                _packageController.Value.AddPackageItem(account);

            return 0;
        }

        /// <summary>
        /// The account's last logon as the directory of its space's organizations records it (the
        /// server agent's organization service lists each user's last logon); null when no
        /// organization of the space knows the account.
        /// </summary>
        public Task<DateTimeOffset?> GetUserLastLogonDate(FtpAccount ftpAccount)
        {
            foreach (var org in _organizationController.Value.GetOrganizations(ftpAccount.PackageId, false) ?? new List<Organization>())
            {
                var logons = _organizationController.Value.GetOrganizationProxy(org.ServiceId)
                    .GetOrganizationUserLastLogons(org.OrganizationId);
                var user = logons?.FirstOrDefault(u => string.Equals(u.AccountName, ftpAccount.Name, StringComparison.OrdinalIgnoreCase));
                if (user != null)
                    return Task.FromResult<DateTimeOffset?>(new DateTimeOffset(DateTime.SpecifyKind(user.LastLogon, DateTimeKind.Utc)));
            }

            return Task.FromResult<DateTimeOffset?>(null);
        }

        #endregion

        /// <summary>The fields the FTP service takes, on a new object so the item is left as it is.</summary>
        private static FtpAccount CopyForServer(FtpAccount item)
        {
            return new FtpAccount
            {
                Name = item.Name,
                PackageId = item.PackageId,
                ServiceId = item.ServiceId,
                CanRead = item.CanRead,
                CanWrite = item.CanWrite,
                Enabled = item.Enabled,
                Folder = item.Folder,
                Password = item.Password,
                UseExistingPassword = item.UseExistingPassword,
                IsStorageSpace = item.IsStorageSpace
            };
        }
    }
}
