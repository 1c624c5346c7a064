using System;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// The Azure backup report policy (the owner's SettingsAzureBackupReportPolicy user settings) that
    /// AzureDataProvider.GetProtectedItemResult rates each protected item against. SaveBackupPackage clones it
    /// per item, so an item's own SQL retention minimum does not carry over to the next item.
    /// </summary>
    public class AzureBackupPolicy
    {
        public int MaxLastSeenDaysCount { get; set; }
        public int MinRestorePointsCount { get; set; }
        public int MaxDiskLastSeenDaysCount { get; set; }
        public int MinDiskRestorePointsCount { get; set; }
        public int MinSqlRetentionDaysCount { get; set; }
        public int MinStorageRestorableDaysCount { get; set; }

        public AzureBackupPolicy()
        {
        }

        /// <summary>
        /// Missing or empty values take the defaults the portal's backup report policy form shows (10 days last seen,
        /// 1 restore point) and TalleRex.EnterpriseServer.DataBase Migration3048 gives AzureBackupsProtectedItems.MaxDiskLastSeenDaysCount (10); the
        /// disk restore-point minimum follows the restore-point one (1); the SQL retention and storage restorable-day
        /// minimums, which no form or migration gives a default for, are 0 (no minimum).
        /// </summary>
        public AzureBackupPolicy(UserSettings settings)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));
            MaxLastSeenDaysCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT, 10);
            MinRestorePointsCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT, 1);
            MaxDiskLastSeenDaysCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MAX_DISK_LAST_SEEN_DAYS_COUNT, 10);
            MinDiskRestorePointsCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MIN_DISK_RESTORE_POINTS_COUNT, 1);
            MinSqlRetentionDaysCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MIN_SQL_RETENTION_DAYS_COUNT, 0);
            MinStorageRestorableDaysCount = settings.GetInt(UserSettings.AZURE_BACKUP_REPORT_POLICY_MIN_STORAGE_RESTORABLE_DAYS_COUNT, 0);
        }

        public AzureBackupPolicy Clone() => (AzureBackupPolicy)MemberwiseClone();
    }
}
