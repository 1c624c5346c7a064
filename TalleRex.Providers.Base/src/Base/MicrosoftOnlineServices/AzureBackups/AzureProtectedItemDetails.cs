// The per-type details of an Azure protected item (AzureProtectedItem.Vm, .Dpm, ...), one class per detail table of TalleRex.EnterpriseServer.DataBase
// (AzureBackupsProtectedItemVms, ...Dpms, ...BackupAgents, ...ReplicationItems: Migration3045; ...Sqls: 3053/3056/3058/4886;
// ...AzureFileShares: 4323/4989; ...Microsoft365Backups: 4640/4738/4903), with the members TalleRex.EnterpriseServer.Code's AzureDataProvider reads
// and writes. The enums hold the values its backup rating compares; TalleRex.EnterpriseServer.DataBase stores them as int.
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    public enum AzureBackupStatus
    {
        None
    }

    public enum SqlBackupStatus
    {
        Online
    }

    public enum StorageProvisioningStatus
    {
        Failed
    }

    public enum StorageProtectionStatus
    {
        ProtectionConfigured,
        ConfiguringProtection
    }

    public enum AzureBackupReplicationHealth
    {
        Critical,
        Warning
    }

    /// <summary>The kind of Microsoft 365 backup protection unit (stored as an int).</summary>
    public enum Microsoft365BackupUnitType
    {
    }

    /// <summary>The count, newest and oldest of an item's recovery points.</summary>
    [Serializable]
    public class AzureRecoveryPointStats
    {
        public int? Total { get; set; }
        public DateTime? Latest { get; set; }
        public DateTime? Oldest { get; set; }
    }

    /// <summary>One recovery point of a virtual machine (stored as JSON; only their number is read).</summary>
    [Serializable]
    public class AzureRecoveryPoint
    {
    }

    /// <summary>One backup of a SQL database (stored as JSON).</summary>
    [Serializable]
    public class SqlBackup
    {
    }

    [Serializable]
    public class StorageRestorableTimeRange
    {
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
    }

    [Serializable]
    public class VmProperties
    {
        public AzureBackupStatus? LastBackupStatus { get; set; }
        public DateTime? LastBackupTime { get; set; }
        public AzureRecoveryPoint[] RecoveryPoints { get; set; }
    }

    [Serializable]
    public class BackupAgentProperties
    {
        public AzureBackupStatus? LastBackupStatus { get; set; }
        public DateTime? LastBackupTime { get; set; }
        public AzureRecoveryPointStats RecoveryPointStats { get; set; }
    }

    [Serializable]
    public class ReplicationItemProperties
    {
        public AzureBackupReplicationHealth? ReplicationHealth { get; set; }
        public int? RpoInSeconds { get; set; }
        public DateTime? LastRpoCalculatedTime { get; set; }
        public string ErrorMessage { get; set; }
        public string PossibleCauses { get; set; }
        public string RecommendedAction { get; set; }
        public DateTime? LastHeartbeat { get; set; }
    }

    [Serializable]
    public class DpmProperties
    {
        public long? TotalDiskStorageSizeInBytes { get; set; }
        public long? DiskStorageUsedInBytes { get; set; }
        public AzureRecoveryPointStats DiskRecoveryPointStats { get; set; }
        public AzureRecoveryPointStats CloudRecoveryPointStats { get; set; }
    }

    [Serializable]
    public class SqlProperties
    {
        public string Location { get; set; }
        public DateTime? LastBackupTime { get; set; }
        public int? RetentionDays { get; set; }
        public DateTime? EarliestRestoreDate { get; set; }
        public SqlBackupStatus Status { get; set; }
        public bool IsReplica { get; set; }
        public SqlBackup[] Backups { get; set; }
    }

    [Serializable]
    public class StorageProperties
    {
        public StorageProvisioningStatus? ProvisioningStatus { get; set; }
        public StorageProtectionStatus? ProtectionStatus { get; set; }
        public StorageRestorableTimeRange[] RestorableTimeRanges { get; set; }
    }

    [Serializable]
    public class AzureFileShareProperties
    {
        public AzureBackupStatus? LastBackupStatus { get; set; }
        public DateTime? LastBackupTime { get; set; }
        public bool IsArchiveEnabled { get; set; }
        public DateTime? RecoveryPointOldest { get; set; }
        public int? RecoveryPointTotal { get; set; }
    }

    [Serializable]
    public class Microsoft365BackupProperties
    {
        public Microsoft365BackupUnitType UnitType { get; set; }
        public string ProtectionStatus { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? LastModifiedDateTime { get; set; }
        public string DirectoryObjectId { get; set; }
        public string Email { get; set; }
        public string Error { get; set; }
        public DateTime? LastRestorePointDateTime { get; set; }
        public DateTime? OldestRestorePointDateTime { get; set; }
        public int? RestorePointCount { get; set; }
    }
}
