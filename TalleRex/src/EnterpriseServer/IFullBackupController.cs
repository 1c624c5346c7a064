/*
 * Declares the whole-package backup and restore contract, along with item listing, per-item
 * backup, folder write checks and XML signing. Backup and Restore take an async flag plus a
 * taskId. Their Internal counterparts take the same arguments without the flag.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common;

namespace TalleRex.EnterpriseServer
{
    public interface IFullBackupController : IController
    {
        /// <summary>
        /// Apart from async, the parameters match BackupInternal one for one, so a new backup
        /// option has to be added to both.
        /// </summary>
        int Backup(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, string backupFileName, int storePackageId, string storePackageFolder, string storeServerFolder, bool deleteTempBackup);
        int BackupInternal(string taskId, int userId, int packageId, int serviceId, int serverId, string backupFileName, int storePackageId, string storePackageFolder, string storeServerFolder, bool deleteTempBackup);
        /// <summary>
        /// Items are selected by the combination of user, package, service and server ids, the same
        /// four ids that Backup receives.
        /// </summary>
        List<ServiceProviderItem> GetBackupItems(int userId, int packageId, int serviceId, int serverId);
        KeyValueBunch GetBackupContentSummary(int userId, int packageId, int serviceId, int serverId);
        int Restore(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, int storePackageId, string storePackageBackupPath, string storeServerBackupPath);
        int RestoreInternal(string taskId, int userId, int packageId, int serviceId, int serverId, int storePackageId, string storePackageBackupPath, string storeServerBackupPath);
        int BackupItem(string tempFolder, System.Xml.XmlWriter writer, ServiceProviderItem item);
        /// <summary>
        /// Takes no arguments, unlike BackupItem, which receives a temp folder, writer and item.
        /// </summary>
        int RestoreItem();
        void WriteFileElement(System.Xml.XmlWriter writer, string fileName, string filePath, long size);
        bool FolderWriteAccessible(string path);
        bool RemoteServerFolderWriteAccessible(int packageId, string path);
        /// <summary>
        /// Pairs with ValidateXmlDocument. A document signed here is the kind the validator checks,
        /// and GetUserRSAKey exposes an RSA key object.
        /// </summary>
        void SignXmlDocument(System.Xml.XmlDocument doc);
        bool ValidateXmlDocument(System.Xml.XmlDocument doc);
        System.Security.Cryptography.RSA GetUserRSAKey();
        string GetTempBackupFolder();
    }
}
