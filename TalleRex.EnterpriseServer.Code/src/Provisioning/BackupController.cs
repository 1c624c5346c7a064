using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using SystemSettings = TalleRex.EnterpriseServer.Base.System.SystemSettings;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    /// <summary>
    /// Backs up the service items of a space (with its nested spaces), a service, a server or all spaces of a user
    /// into one signed XML file, zipped with the files the items' controllers add, and restores them from it. Each
    /// item is written and read back by the controller its resource group names (GroupController), as ImportController
    /// finds it; the archive is stored in a folder of a space and/or in a folder of the enterprise server.
    /// </summary>
    public class BackupController : IFullBackupController
    {
        private const string TaskSource = "BACKUP";

        private const string BackupXmlFileName = "BackupCatalog.xml";

        private const string RsaKeySettingPrefix = "RSAKey";

        private readonly SecurityContext _securityContext;

        private readonly ITaskManager _taskManager;

        private readonly ICryptoController _cryptoController;

        private readonly Defer<IPackageController> _packageController;

        private readonly Defer<IServerController> _serverController;

        private readonly Defer<IFilesController> _filesController;

        private readonly Defer<ISystemController> _systemController;

        private readonly Defer<IBackgroundController> _backgroundController;

        private readonly IServiceProvider _serviceProvider;

        // The item RestoreInternal has come to, which RestoreItem() restores.
        private string _restoreTempFolder;

        private XmlNode _restoreItemNode;

        public BackupController(SecurityContext securityContext, ITaskManager taskManager, ICryptoController cryptoController,
            Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IFilesController> filesController,
            Defer<ISystemController> systemController, Defer<IBackgroundController> backgroundController, IServiceProvider serviceProvider)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _cryptoController = cryptoController;
            _packageController = packageController;
            _serverController = serverController;
            _filesController = filesController;
            _systemController = systemController;
            _backgroundController = backgroundController;
            _serviceProvider = serviceProvider;
        }

        public int Backup(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, string backupFileName,
            int storePackageId, string storePackageFolder, string storeServerFolder, bool deleteTempBackup)
        {
            int accountCheck = CheckScope(packageId, serviceId, serverId);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (async)
            {
                _backgroundController.Value.Start<IFullBackupController>(controller => controller.BackupInternal(taskId, userId, packageId, serviceId,
                    serverId, backupFileName, storePackageId, storePackageFolder, storeServerFolder, deleteTempBackup));
                return 0;
            }

            return BackupInternal(taskId, userId, packageId, serviceId, serverId, backupFileName, storePackageId, storePackageFolder,
                storeServerFolder, deleteTempBackup);
        }

        public int BackupInternal(string taskId, int userId, int packageId, int serviceId, int serverId, string backupFileName,
            int storePackageId, string storePackageFolder, string storeServerFolder, bool deleteTempBackup)
        {
            using (_taskManager.StartTask(taskId, TaskSource, "BACKUP", backupFileName, 0, packageId))
            {
                string tempFolder = Path.Combine(GetTempBackupFolder(), Guid.NewGuid().ToString("N"));
                string archivePath = tempFolder + ".zip";

                try
                {
                    Directory.CreateDirectory(tempFolder);

                    List<ServiceProviderItem> items = GetBackupItems(userId, packageId, serviceId, serverId);
                    _taskManager.IndicatorMaximum = items.Count;
                    _taskManager.IndicatorCurrent = 0;

                    string catalogPath = Path.Combine(tempFolder, BackupXmlFileName);
                    using (XmlWriter writer = XmlWriter.Create(catalogPath, new XmlWriterSettings { Indent = true }))
                    {
                        writer.WriteStartElement("backup");
                        writer.WriteAttributeString("created", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("userId", userId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("packageId", packageId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("serviceId", serviceId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("serverId", serverId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteStartElement("items");

                        foreach (ServiceProviderItem item in items)
                        {
                            _taskManager.Write("Backup {0}", item.Name);
                            BackupItem(tempFolder, writer, item);
                            _taskManager.IndicatorCurrent++;
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    // the catalog is signed, so a restore takes only a catalog this server wrote
                    var catalog = new XmlDocument { PreserveWhitespace = true };
                    catalog.Load(catalogPath);
                    SignXmlDocument(catalog);
                    catalog.Save(catalogPath);

                    ZipFile.CreateFromDirectory(tempFolder, archivePath);

                    if (storePackageId > 0)
                    {
                        int result = _filesController.Value.UpdateFileBinaryContent(storePackageId,
                            CombinePackagePath(storePackageFolder, backupFileName), File.ReadAllBytes(archivePath));
                        if (result < 0)
                        {
                            return result;
                        }
                    }

                    if (!string.IsNullOrEmpty(storeServerFolder))
                    {
                        string serverFolder = GetServerFolder(storeServerFolder);
                        Directory.CreateDirectory(serverFolder);
                        File.Copy(archivePath, Path.Combine(serverFolder, backupFileName), true);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
                finally
                {
                    if (deleteTempBackup)
                    {
                        DeleteTemp(tempFolder, archivePath);
                    }
                }
            }

            return 0;
        }

        public List<ServiceProviderItem> GetBackupItems(int userId, int packageId, int serviceId, int serverId)
        {
            var items = new List<ServiceProviderItem>();

            if (packageId > 0)
            {
                // the space with its nested spaces
                items.AddRange(_packageController.Value.GetPackageItems(packageId));
                foreach (PackageInfo nested in _packageController.Value.GetPackagePackages(packageId, true))
                {
                    items.AddRange(_packageController.Value.GetPackageItems(nested.PackageId));
                }
            }
            else if (serviceId > 0)
            {
                items.AddRange(_packageController.Value.GetServiceItems(serviceId));
            }
            else if (serverId > 0)
            {
                foreach (ServiceInfo service in _serverController.Value.GetServicesByServerId(serverId))
                {
                    items.AddRange(_packageController.Value.GetServiceItems(service.ServiceId));
                }
            }
            else if (userId > 0)
            {
                foreach (PackageInfo package in _packageController.Value.GetMyPackages(userId))
                {
                    items.AddRange(_packageController.Value.GetPackageItems(package.PackageId));
                }
            }

            // only items whose type can be backed up
            List<ServiceProviderItemType> backupableTypes = _packageController.Value.GetServiceItemTypes().Where(t => t.Backupable).ToList();
            return items.Where(item => FindItemType(backupableTypes, item) != null).ToList();
        }

        public KeyValueBunch GetBackupContentSummary(int userId, int packageId, int serviceId, int serverId)
        {
            // the number of items of each type, by the type's display name
            List<ServiceProviderItemType> itemTypes = _packageController.Value.GetServiceItemTypes();
            var summary = new KeyValueBunch();

            foreach (IGrouping<string, ServiceProviderItem> typeItems in GetBackupItems(userId, packageId, serviceId, serverId)
                .GroupBy(item => FindItemType(itemTypes, item).DisplayName))
            {
                summary[typeItems.Key] = typeItems.Count().ToString(CultureInfo.InvariantCulture);
            }

            return summary;
        }

        public int Restore(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, int storePackageId,
            string storePackageBackupPath, string storeServerBackupPath)
        {
            int accountCheck = CheckScope(packageId, serviceId, serverId);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (async)
            {
                _backgroundController.Value.Start<IFullBackupController>(controller => controller.RestoreInternal(taskId, userId, packageId, serviceId,
                    serverId, storePackageId, storePackageBackupPath, storeServerBackupPath));
                return 0;
            }

            return RestoreInternal(taskId, userId, packageId, serviceId, serverId, storePackageId, storePackageBackupPath, storeServerBackupPath);
        }

        public int RestoreInternal(string taskId, int userId, int packageId, int serviceId, int serverId, int storePackageId,
            string storePackageBackupPath, string storeServerBackupPath)
        {
            string backupName = storePackageId > 0 ? storePackageBackupPath : storeServerBackupPath;

            using (_taskManager.StartTask(taskId, TaskSource, "RESTORE", backupName, 0, packageId))
            {
                string tempFolder = Path.Combine(GetTempBackupFolder(), Guid.NewGuid().ToString("N"));
                string archivePath = tempFolder + ".zip";

                try
                {
                    Directory.CreateDirectory(GetTempBackupFolder());

                    // the archive from the space's folder or from the enterprise server's
                    if (storePackageId > 0)
                    {
                        File.WriteAllBytes(archivePath, _filesController.Value.GetFileBinaryContent(storePackageId, storePackageBackupPath));
                    }
                    else
                    {
                        File.Copy(GetServerFolder(storeServerBackupPath), archivePath, true);
                    }

                    ZipFile.ExtractToDirectory(archivePath, tempFolder);

                    var catalog = new XmlDocument { PreserveWhitespace = true };
                    catalog.Load(Path.Combine(tempFolder, BackupXmlFileName));

                    if (!ValidateXmlDocument(catalog))
                    {
                        _taskManager.WriteError("The backup's signature is not valid");
                        return BusinessErrorCodes.ERROR_BACKUP_SIGNATURE_INVALID;
                    }

                    XmlNodeList itemNodes = catalog.SelectNodes("/backup/items/item");
                    _taskManager.IndicatorMaximum = itemNodes.Count;
                    _taskManager.IndicatorCurrent = 0;

                    foreach (XmlNode itemNode in itemNodes)
                    {
                        _taskManager.Write("Restore {0}", itemNode.Attributes["itemName"].Value);

                        _restoreTempFolder = tempFolder;
                        _restoreItemNode = itemNode;
                        RestoreItem();

                        _taskManager.IndicatorCurrent++;
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
                finally
                {
                    _restoreItemNode = null;
                    DeleteTemp(tempFolder, archivePath);
                }
            }

            return 0;
        }

        public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item)
        {
            ServiceProviderItemType itemType = FindItemType(_packageController.Value.GetServiceItemTypes(), item);
            ResourceGroupInfo group = _serverController.Value.GetResourceGroup(itemType.GroupId);
            dynamic controller = ImportController.GetGroupController(_serviceProvider, group);

            if (controller == null)
            {
                _taskManager.WriteWarning("No controller backs up the items of group {0}", group.GroupName);
                return 0;
            }

            // what RestoreItem needs to put the item back where it was
            writer.WriteStartElement("item");
            writer.WriteAttributeString("itemId", item.Id.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("itemName", item.Name);
            writer.WriteAttributeString("itemTypeId", itemType.ItemTypeId.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("packageId", item.PackageId.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("serviceId", item.ServiceId.ToString(CultureInfo.InvariantCulture));

            int result = controller.BackupItem(tempFolder, writer, item, group);

            writer.WriteEndElement();
            return result;
        }

        public int RestoreItem()
        {
            XmlNode itemNode = _restoreItemNode;
            int itemTypeId = ParseAttribute(itemNode, "itemTypeId");

            ServiceProviderItemType itemType = _packageController.Value.GetServiceItemType(itemTypeId);
            ResourceGroupInfo group = _serverController.Value.GetResourceGroup(itemType.GroupId);
            dynamic controller = ImportController.GetGroupController(_serviceProvider, group);

            if (controller == null)
            {
                _taskManager.WriteWarning("No controller restores the items of group {0}", group.GroupName);
                return 0;
            }

            return controller.RestoreItem(_restoreTempFolder, itemNode, ParseAttribute(itemNode, "itemId"),
                ImportController.ResolveItemType(itemType.TypeName), itemNode.Attributes["itemName"].Value,
                ParseAttribute(itemNode, "packageId"), ParseAttribute(itemNode, "serviceId"), group);
        }

        public void WriteFileElement(XmlWriter writer, string fileName, string filePath, long size)
        {
            writer.WriteStartElement("file");
            writer.WriteAttributeString("name", fileName);
            writer.WriteAttributeString("path", filePath);
            writer.WriteAttributeString("size", size.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        public bool FolderWriteAccessible(string path)
        {
            // a file can be written into the folder and removed again
            string testFile = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                File.WriteAllText(testFile, string.Empty);
                File.Delete(testFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RemoteServerFolderWriteAccessible(int packageId, string path)
        {
            // the same test in the space's folder, on its server
            string testFile = CombinePackagePath(path, Guid.NewGuid().ToString("N") + ".tmp");
            if (_filesController.Value.CreateFile(packageId, testFile) < 0)
            {
                return false;
            }

            return _filesController.Value.DeleteFiles(packageId, new[] { testFile }) >= 0;
        }

        public void SignXmlDocument(XmlDocument doc)
        {
            using RSA key = GetUserRSAKey();

            var signedXml = new SignedXml(doc) { SigningKey = key };
            var reference = new Reference { Uri = string.Empty };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();

            doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
        }

        public bool ValidateXmlDocument(XmlDocument doc)
        {
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count == 0)
            {
                return false;
            }

            using RSA key = GetUserRSAKey();

            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            return signedXml.CheckSignature(key);
        }

        public RSA GetUserRSAKey()
        {
            // one key a user, made on first use and kept encrypted in the backup settings
            string settingName = RsaKeySettingPrefix + _securityContext.User.UserId.ToString(CultureInfo.InvariantCulture);
            SystemSettings settings = _systemController.Value.GetSystemSettingsInternal(SystemSettings.BACKUP_SETTINGS, false);
            string storedKey = settings?[settingName];

            RSA key = RSA.Create();
            if (string.IsNullOrEmpty(storedKey))
            {
                key.KeySize = 2048;
                _systemController.Value.SetSystemSetting(SystemSettings.BACKUP_SETTINGS, settingName,
                    _cryptoController.Encrypt(key.ToXmlString(true)));
            }
            else
            {
                key.FromXmlString(_cryptoController.Decrypt(storedKey));
            }

            return key;
        }

        public string GetTempBackupFolder()
        {
            // a Temp folder under the backups path of the system settings, or under the machine's temporary folder
            string backupsPath = ConfigSettings.BackupsPath(_systemController);
            return Path.Combine(string.IsNullOrEmpty(backupsPath) ? Path.GetTempPath() : backupsPath, "Temp");
        }

        /// <summary>
        /// Backing up or restoring a space needs access to the space; a service or a whole server, an administrator.
        /// </summary>
        private int CheckScope(int packageId, int serviceId, int serverId)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (packageId > 0)
            {
                return _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
            }

            return serviceId > 0 || serverId > 0 ? _securityContext.CheckAccount(DemandAccount.IsAdmin) : 0;
        }

        private static ServiceProviderItemType FindItemType(List<ServiceProviderItemType> itemTypes, ServiceProviderItem item)
        {
            return itemTypes.FirstOrDefault(t => ImportController.ResolveItemType(t.TypeName) == item.GetType());
        }

        private string GetServerFolder(string path)
        {
            // a relative path is taken under the backups path
            return Path.Combine(ConfigSettings.BackupsPath(_systemController) ?? string.Empty, path);
        }

        private static string CombinePackagePath(string folder, string fileName)
        {
            return string.IsNullOrEmpty(folder) ? fileName : folder.TrimEnd('\\', '/') + "\\" + fileName;
        }

        private static int ParseAttribute(XmlNode node, string name)
        {
            return int.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
        }

        private static void DeleteTemp(string tempFolder, string archivePath)
        {
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }

            if (File.Exists(archivePath))
            {
                File.Delete(archivePath);
            }
        }
    }
}
