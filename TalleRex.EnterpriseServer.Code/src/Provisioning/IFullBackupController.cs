/*
 * Declares whole-package backup and restore, the item listing and content summary they work from,
 * and helpers for file elements, folder write access and XML signing and validation. Backup and
 * Restore take a leading async flag and a taskId, and their Internal forms take the same arguments
 * minus async. Of all the members, only Backup and GetBackupItems carry the facade attribute.
 * Unlike the neighbouring controller interfaces, this one extends IController.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    public interface IFullBackupController : IController
    {
        [GeneratedFacadeMethod(MemberKeys.FullBackup.Backup, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, false)]
        int Backup(bool async, string taskId, int userId, int packageId, int serviceId, int serverId,
            string backupFileName, int storePackageId, string storePackageFolder, string storeServerFolder,
            bool deleteTempBackup);

        /// <summary>
        /// Carries no attribute, unlike Backup, which declares all three flags with false as the
        /// third argument.
        /// </summary>
        int BackupInternal(string taskId, int userId, int packageId, int serviceId, int serverId,
            string backupFileName, int storePackageId, string storePackageFolder, string storeServerFolder,
            bool deleteTempBackup);

        [GeneratedFacadeMethod(MemberKeys.FullBackup.GetBackupItems, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling, true)]
        List<ServiceProviderItem> GetBackupItems(int userId, int packageId, int serviceId, int serverId);

        /// <summary>
        /// Takes the same userId, packageId, serviceId and serverId arguments as GetBackupItems,
        /// but returns a KeyValueBunch instead of the item list.
        /// </summary>
        KeyValueBunch GetBackupContentSummary(int userId, int packageId, int serviceId, int serverId);

        /// <summary>
        /// Restore carries no facade attribute, although Backup does.
        /// </summary>
        int Restore(bool async, string taskId, int userId, int packageId, int serviceId, int serverId,
            int storePackageId, string storePackageBackupPath, string storeServerBackupPath);

        int RestoreInternal(string taskId, int userId, int packageId, int serviceId, int serverId,
            int storePackageId, string storePackageBackupPath, string storeServerBackupPath);

        /// <summary>
        /// Takes only a temp folder, writer and item. IBackupController.BackupItem also takes a
        /// ResourceGroupInfo.
        /// </summary>
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item);

        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        int RestoreItem();

        void WriteFileElement(XmlWriter writer, string fileName, string filePath, long size);

        bool FolderWriteAccessible(string path);

        /// <summary>
        /// Unlike FolderWriteAccessible, this takes a packageId next to the path.
        /// </summary>
        bool RemoteServerFolderWriteAccessible(int packageId, string path);

        /// <summary>
        /// SignXmlDocument returns nothing and ValidateXmlDocument returns a bool, and both take an
        /// XmlDocument.
        /// </summary>
        void SignXmlDocument(XmlDocument doc);
        bool ValidateXmlDocument(XmlDocument doc);
        /// <summary>
        /// RSA is disposable, and this signature does not say whether the caller or the
        /// implementation disposes the returned key.
        /// </summary>
        RSA GetUserRSAKey();
        string GetTempBackupFolder();
    }
}
