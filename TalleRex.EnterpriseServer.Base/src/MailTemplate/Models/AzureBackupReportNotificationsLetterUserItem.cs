/*
 * Holds one protected item's row for an Azure backup report email as a flat bag of settable
 * properties with no logic of its own. Apart from the item type and the result flag, every value
 * is a string, so dates, counts, sizes and statuses are formatted before they are assigned and the
 * template prints them as given. Properties are grouped by prefix for each kind of protected item.
 * Nothing here ties a group to TypeId, so any group may be left null.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using AzureProtectedItemType = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType;
using BackupReportObjectResultFlag = TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportObjectResultFlag;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureBackupReportNotificationsLetterUserItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Typed item kind from the AzureBackups provider namespace, chosen by the using alias
        /// above. TypeName holds display text separately and is not derived from this value.
        /// </summary>
        public AzureProtectedItemType TypeId { get; set; }
        public string TypeName { get; set; }
        public string Result { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Restore point counts are strings, so a missing count can be left null or empty instead
        /// of zero.
        /// </summary>
        public string RestorePointsCount { get; set; }
        public string DiskRestorePointsCount { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Uses the same WindowsAgent BackupReportObjectResultFlag enum whose bits the backup
        /// report letter users test when filtering their rows.
        /// </summary>
        public BackupReportObjectResultFlag ResultFlag { get; set; }

        /// <summary>
        /// Recovery point and storage figures for the Dpm kind, held pre-formatted like the rest.
        /// Latest, oldest and total are separate strings, and nothing checks that they agree.
        /// </summary>
        public string DpmCloudRecoveryPointLatest { get; set; }
        public string DpmCloudRecoveryPointOldest { get; set; }
        public string DpmCloudRecoveryPointTotal { get; set; }
        public string DpmDiskRecoveryPointLatest { get; set; }
        public string DpmDiskRecoveryPointOldest { get; set; }
        public string DpmDiskRecoveryPointTotal { get; set; }
        public string DpmDiskStorageUsed { get; set; }
        public string DpmTotalDiskStorageSize { get; set; }
        public string VmLastBackupStatus { get; set; }
        public string VmLastBackupTime { get; set; }

        public string BackupAgentLastBackupStatus { get; set; }
        public string BackupAgentLastBackupTime { get; set; }
        public string BackupAgentRecoveryPointLatest { get; set; }
        public string BackupAgentRecoveryPointOldest { get; set; }
        public string BackupAgentRecoveryPointTotal { get; set; }

        public string ReplicationItemLastHeartbeat { get; set; }
        public string ReplicationItemReplicationHealth { get; set; }
        public string ReplicationItemRpoInSeconds { get; set; }
        public string ReplicationItemLastRpoCalculatedTime { get; set; }
        public string ReplicationItemErrorMessage { get; set; }
        public string ReplicationItemPossibleCauses { get; set; }
        public string ReplicationItemRecommendedAction { get; set; }
        public string SqlLocation { get; set; }
        public string SqlLastBackupTime { get; set; }
        public string SqRetentionDays { get; set; }
        public string SqlEarliestRestoreDate { get; set; }
        public string SqlStatus { get; set; }
        public string StorageProvisioningStatus { get; set; }
        public string StorageProtectionStatus { get; set; }
        public string StorageRestorableDaysCount { get; set; }
        public string StorageRestorableFrom { get; set; }
        public string StorageRestorableTo { get; set; }
        public string AzureFileShareLastBackupStatus { get; set; }
        public string AzureFileShareLastBackupTime { get; set; }
        public string AzureFileShareIsArchiveEnabled { get; set; }
        public string AzureFileShareRecoveryPointOldest { get; set; }
        public string AzureFileShareRecoveryPointTotal { get; set; }

        public string M365UnitType { get; set; }
        public string M365ProtectionStatus { get; set; }
        public string M365Email { get; set; }
        public string M365CreatedDateTime { get; set; }
        public string M365LastModifiedDateTime { get; set; }
        public string M365Error { get; set; }
        public string M365LastRestorePoint { get; set; }
        public string M365OldestRestorePoint { get; set; }
    }
}
