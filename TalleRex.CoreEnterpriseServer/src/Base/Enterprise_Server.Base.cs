/*
 * Holds the data shapes for one page of storage volumes and for backup data exchanged with a
 * Windows agent, and grades how healthy an object's backups are. BackupPackage bundles jobs,
 * sessions, storages, objects and restore points. BackupReportObject builds one
 * BackupReportObjectCopy per backup job that has storage. Its Evaluate grades each copy and then
 * combines the copy results into an overall Result and a set of Category flags. Result, Category
 * and the counts keep their default values until Evaluate has run. DeviceSettings holds the
 * per-device thresholds and settings and can build a SQL Server connection string from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalleRex.CoreEnterpriseServer.Base
{
    /// <summary>
    /// Pairs an array of volumes with a record count and carries it as a data contract.
    /// </summary>
    [AutoDataContract]
    public class StorageVolumesPaged
    {
        [DataMember]
        public int RecordsCount { get; set; }
        [DataMember]
        public Providers.StorageSpaces.S2D.StorageVolume[] Volumes { get; set; }
    }
}

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public class BackupJob
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public int LatestResult { get; set; }
        public string Description { get; set; }
        public DateTime? CreationDate { get; set; }
        public long Version { get; set; }
        public int Type { get; set; }
        public bool Enabled { get; set; }
    }

    public class BackupJobSession
    {
        public Guid Id { get; set; }
        public Guid JobId { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Result { get; set; }
        public int Progress { get; set; }
        public string LogXml { get; set; }
        public string Reason { get; set; }
    }

    public class BackupObject
    {
        public Guid Id { get; set; }
        public string ObjectName { get; set; }

        public override string ToString()
        {
            return ObjectName;
        }
    }

    public class BackupPackage
    {
        public BackupJob[] Jobs { get; set; }
        public BackupJobSession[] Sessions { get; set; }
        public BackupStorage[] Storages { get; set; }
        public BackupObject[] Objects { get; set; }
        public BackupRestorePoint[] RestorePoints { get; set; }
        public Guid[] ActiveObjectGuids { get; set; }
        public Guid[] RunningJobs { get; set; }
        public DateTime? LicenseExpirationDate { get; set; }

        /// <summary>
        /// True only when every array checked here is null or has length zero and RunningJobs is
        /// null. ActiveObjectGuids and LicenseExpirationDate are not looked at, and a non-null but
        /// empty RunningJobs array makes the package non-empty.
        /// </summary>
        public bool IsEmpty =>
            (Jobs?.Length ?? 0) == 0 &&
            (Sessions?.Length ?? 0) == 0 &&
            (Storages?.Length ?? 0) == 0 &&
            (Objects?.Length ?? 0) == 0 &&
            (RestorePoints?.Length ?? 0) == 0 &&
            RunningJobs == null;
    }

    public class BackupReportEvent
    {
        public string Id { get; set; }
        public string NameFormatResourceKey { get; set; }
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public BackupReportEventResultType Result { get; set; }
        public bool AllDay { get; set; }
        public int? EventOrder { get; set; }
        public int? PolicyValue { get; set; }
    }

    public class BackupReportNotificationSettings
    {
        public bool Enabled { get; set; }
        public string Email { get; set; }
        public BackupReportObjectResultFlag ResultFlag { get; set; }
    }

    /// <summary>
    /// The private setters mean every value is set by the constructor or by Evaluate.
    /// </summary>
    public class BackupReportObject
    {
        public int DeviceId { get; private set; }
        public Guid ObjectId { get; private set; }
        public DateTime CreationTime { get; private set; }
        public int MinValidCopyCount { get; private set; }
        public int MaxLastSeenDaysCount { get; private set; }
        public int MinRestorePointsCount { get; private set; }
        public BackupReportObjectCopy[] Copies { get; private set; }
        public BackupReportObjectResult Result { get; private set; }
        public DateTime? LastBackupSyncDate { get; private set; }
        public DateTime? LastSeenDate { get; private set; }
        public DateTime? LastBackupDate { get; private set; }
        public BackupReportObjectCategory Category { get; private set; }
        public int SuccessCopiesCount { get; private set; }
        public int ErrorCopiesCount { get; private set; }
        public int WarningCopiesCount { get; private set; }
        /// <summary>
        /// Converts Result to the flag enum by its member name. Enum.Parse throws if
        /// BackupReportObjectResultFlag has no member with the same name.
        /// </summary>
        public BackupReportObjectResultFlag ResultFlag => (BackupReportObjectResultFlag)Enum.Parse(typeof(BackupReportObjectResultFlag), Result.ToString());

        /// <summary>
        /// Builds one copy for each distinct JobId among the storages, so storages with JobIds A, A
        /// and B give two copies. If a job is in runningJobs, its restore points come from
        /// runningJobsRestorePoints and its session id is the dictionary value. Otherwise the
        /// restore points come from restorePoints and the session id is the first matching
        /// lastSessions entry, or null if there is none.
        /// </summary>
        public BackupReportObject(int deviceId, Guid objectId, BackupStorage[] storages, BackupRestorePoint[] restorePoints, BackupJobSession[] lastSessions, Dictionary<Guid, Guid?> runningJobs, BackupRestorePoint[] runningJobsRestorePoints)
        {
            DeviceId = deviceId;
            ObjectId = objectId;

            // Generate copies by storages
            Copies = storages.Select(o => o.JobId).Distinct().Select(o => new BackupReportObjectCopy(o, ((runningJobs.ContainsKey(o) ? runningJobsRestorePoints : restorePoints).Where(o1 => o1.JobId == o)).ToArray(), runningJobs.ContainsKey(o) ? runningJobs[o] : lastSessions.FirstOrDefault(o1 => o1.JobId == o)?.Id)).ToArray();
        }

        public void Evaluate(DateTime? lastSeenDate, DateTime? lastSyncDate, DateTime creationTime, int minValidCopyCount, int maxLastSeenDaysCount, int minRestorePointsCount)
        {
            // Limits the sync date so it is never later than the evaluation time. When
            // lastSyncDate is null, the lifted comparison is false and the value stays null.
            if (lastSyncDate > creationTime)
            {
                lastSyncDate = creationTime;
            }

            CreationTime = creationTime;
            MinValidCopyCount = minValidCopyCount;
            MaxLastSeenDaysCount = maxLastSeenDaysCount;
            MinRestorePointsCount = minRestorePointsCount;

            LastBackupSyncDate = lastSyncDate;
            LastSeenDate = lastSeenDate;

            // Each copy must be graded before the counts and LastBackupDate below are read,
            // because they depend on the copies' Result and backup flags.
            foreach (var copy in Copies)
            {
                copy.Evaluate(creationTime, maxLastSeenDaysCount, minRestorePointsCount);
            }

            SuccessCopiesCount = Copies.Count(o => o.Result == BackupReportObjectResult.Success);
            ErrorCopiesCount = Copies.Count(o => o.Result == BackupReportObjectResult.Error);
            WarningCopiesCount = Copies.Count(o => o.Result == BackupReportObjectResult.Warning);
            // Takes the newest last-backup date among the copies whose last backup and full backup
            // are both OK. It is null when no copy qualifies, and that null raises LastSeenError
            // below.
            LastBackupDate = Copies.Any(o => o.LastBackupIsOk && o.FullBackupIsOk) ? Copies.Where(o => o.LastBackupIsOk && o.FullBackupIsOk).Max(o => o.LastBackupDate) : null;

            // Grades the object from the copy counts. For example, with minValidCopyCount 2: two
            // successes give Success, one success plus one warning gives Warning, and one success
            // alone gives Error. With minValidCopyCount 0 the result is always Success, even when
            // there are no copies.
            if (SuccessCopiesCount >= minValidCopyCount)
            {
                Result = BackupReportObjectResult.Success;
            }
            else if (SuccessCopiesCount + WarningCopiesCount >= minValidCopyCount)
            {
                Result = BackupReportObjectResult.Warning;
            }
            else
            {
                Result = BackupReportObjectResult.Error;
            }

            // For example, with creationTime on day 20, the last good backup on day 9 and a limit
            // of 10, the gap is 11 days, which is more than 10, so the flag is set. A gap of
            // exactly 10 days passes.
            if (LastBackupDate == null || creationTime - LastBackupDate.Value > TimeSpan.FromDays(maxLastSeenDaysCount))
            {
                Category |= BackupReportObjectCategory.LastSeenError;
            }

            // MinValidCopyCount was set from the parameter above, so this flag matches the case
            // where Result is Error.
            if (WarningCopiesCount + SuccessCopiesCount < MinValidCopyCount)
            {
                Category |= BackupReportObjectCategory.CopyCountError;
            }

            // Only copies that are not already in error are checked against the restore point
            // minimum.
            if (Copies.Any(o => o.Result != BackupReportObjectResult.Error && o.ValidRestorePointsCount < minRestorePointsCount))
            {
                Category |= BackupReportObjectCategory.RestorePointError;
            }

            // Category is only ever OR-ed in this method and never cleared. The Sucess value is
            // therefore used only when no flag was set during this call or an earlier one.
            if (Category == default(BackupReportObjectCategory))
            {
                Category = BackupReportObjectCategory.Sucess;
            }
        }
    }

    /// <summary>
    /// Holds one backup job's restore points for an object, and its own grade from Evaluate.
    /// </summary>
    public class BackupReportObjectCopy
    {
        public Guid JobId { get; private set; }
        public DateTime CreationTime { get; private set; }
        public int MaxLastSeenDaysCount { get; private set; }
        public int MinRestorePointsCount { get; private set; }
        public BackupRestorePoint[] RestorePoints { get; private set; }
        public int ValidRestorePointsCount { get; private set; }
        public bool LastBackupIsOk { get; private set; }
        public bool FullBackupIsOk { get; private set; }
        public bool RestorePointsCountIsOk { get; private set; }
        public bool LastBackupDateIsOk { get; private set; }
        public DateTime? LastBackupDate { get; private set; }
        public BackupReportObjectResult Result { get; private set; }
        public Guid? LastSessionId { get; set; }

        public BackupReportObjectCopy(Guid jobId, BackupRestorePoint[] restorePoints, Guid? lastSessionId)
        {
            JobId = jobId;
            RestorePoints = restorePoints;
            LastSessionId = lastSessionId;
        }

        public void Evaluate(DateTime creationTime, int maxLastSeenDaysCount, int minRestorePointsCount)
        {
            CreationTime = creationTime;
            MaxLastSeenDaysCount = maxLastSeenDaysCount;
            MinRestorePointsCount = minRestorePointsCount;
            // lastBackup is the newest restore point of any type, and fullBackup is the newest
            // with Type 0. previousFullBackup is the newest Type 0 point strictly older than
            // fullBackup. When there is no full backup, the lifted comparison with null is false,
            // so previousFullBackup is null.
            var lastBackup = RestorePoints.OrderByDescending(o => o.CreationTime).FirstOrDefault();
            var fullBackup = RestorePoints.OrderByDescending(o => o.CreationTime).FirstOrDefault(o => o.Type == 0);
            var previousFullBackup = RestorePoints.Where(o => o.CreationTime < fullBackup?.CreationTime).OrderByDescending(o => o.CreationTime).FirstOrDefault(o => o.Type == 0);

            LastBackupIsOk = lastBackup != null && lastBackup.IsConsistent == true && lastBackup.IsCorrupted == false;
            FullBackupIsOk = fullBackup != null && fullBackup.IsConsistent == true && fullBackup.IsCorrupted == false;

            LastBackupDate = lastBackup?.CreationTime;
            // Lifted comparison: when LastBackupDate is null (no restore points) the result is
            // false, so the copy gets Error.
            LastBackupDateIsOk = creationTime.AddDays(-maxLastSeenDaysCount) <= LastBackupDate;
            // Counts consistent, uncorrupted Type 0 or Type 2 points at or after the latest full
            // backup. With no full backup, every comparison is false and the count is zero.
            ValidRestorePointsCount = RestorePoints.Count(o => o.CreationTime >= fullBackup?.CreationTime && (o.Type == 2 || o.Type == 0) && o.IsConsistent == true && o.IsCorrupted == false);
            // Adds consistent, uncorrupted Type 1 points that lie strictly between the previous
            // full backup and the latest one. For example, fulls on day 1 and day 5, a Type 2 on
            // day 6 and a Type 1 on day 3 give 2 + 1 = 3.
            ValidRestorePointsCount += RestorePoints.Count(o => o.CreationTime < fullBackup?.CreationTime && o.CreationTime > (previousFullBackup?.CreationTime ?? DateTime.MinValue) && o.Type == 1 && o.IsConsistent == true && o.IsCorrupted == false);
            RestorePointsCountIsOk = ValidRestorePointsCount >= minRestorePointsCount;

            // A bad last or full backup, or a stale date, gives Error. Too few valid restore
            // points alone only gives Warning.
            if (LastBackupIsOk == false || FullBackupIsOk == false || LastBackupDateIsOk == false)
            {
                Result = BackupReportObjectResult.Error;
            }
            else if (RestorePointsCountIsOk == false)
            {
                Result = BackupReportObjectResult.Warning;
            }
            else
            {
                Result = BackupReportObjectResult.Success;
            }
        }
    }

    public class BackupReportObjectHistoryItem
    {
        public BackupReportObjectStatusCode? StatusCode { get; set; }
        public BackupReportObjectReasonCode? ReasonCode { get; set; }
        public string Notes { get; set; }
        public bool IsArchived { get; set; }
        public int? MaxLastSeenDaysCount { get; set; }
        public int? MinRestorePointsCount { get; set; }
        public int? MinCopiesCount { get; set; }
    }

    public class BackupReportPolicy
    {
        public int? MaxLastSeenDaysCount { get; set; }
        public int? MinRestorePointsCount { get; set; }
        public int? MinValidCopyCount { get; set; }
    }

    public class BackupRestorePoint
    {
        public Guid Id { get; set; }
        public Guid StorageId { get; set; }
        public Guid ObjectId { get; set; }
        public bool IsCorrupted { get; set; }
        public bool IsConsistent { get; set; }
        public int State { get; set; }
        public int Type { get; set; }
        public int Alg { get; set; }
        public bool IsRecheckCorrupted { get; set; }
        public DateTime CreationTime { get; set; }
        public long ApproxSize { get; set; }
        public Guid JobId { get; set; }
    }

    public class BackupRestorePointWithObject : BackupRestorePoint
    {
        public BackupObject Object { get; set; }
    }

    public class BackupStorage
    {
        public Guid Id { get; set; }
        public string FilePath { get; set; }
        public Guid JobId { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ModificationTime { get; set; }
        public int Version { get; set; }
        public long BackupSize { get; set; }
        public long DataSize { get; set; }
        public int DedupRatio { get; set; }
        public int CompressRatio { get; set; }
        public int Type { get; set; }
    }

    public class BackupTimeMark
    {
        public DateTime? LastSessionTime { get; set; }
        public DateTime? LastStorageTime { get; set; }
    }

    public class DeviceOrganizationInfo
    {
        public int ItemID { get; set; }
        public string OrganizationID { get; set; }
    }

    /// <summary>
    /// The Default constants are plain values here, and nothing in this class applies them.
    /// </summary>
    public class DeviceSettings
    {
        public const int DefaultMaxLastSeenDaysCount = 10;
        public const int DefaultMinRestorePointsCount = 1;
        public const int DefaultMinCopiesCount = 1;

        public bool AdEnabled { get; set; }
        public bool AdLdapsEnabled { get; set; }
        public string AdLogin { get; set; }
        public string AdPass { get; set; }
        public bool AdSyncPass { get; set; }
        public bool? AdLastLoginResult { get; set; }
        public string AdLastLoginMessage { get; set; }
        public bool VeeamEnabled { get; set; }
        public string VeeamServer { get; set; }
        public string VeeamDb { get; set; }
        public bool VeeamTrusted { get; set; }
        public string VeeamLogin { get; set; }
        public string VeeamPass { get; set; }
        public bool? VeeamLastConnectResult { get; set; }
        public string VeeamLastConnectMessage { get; set; }
        public int? VeeamMaxLastSeenDaysCount { get; set; }
        public int? VeeamMinRestorePointsCount { get; set; }
        public int? VeeamMinCopiesCount { get; set; }
        public O365Version? InstallO365 { get; set; }
        public char[] ExcludedLowSpaceDrives { get; set; }

        /// <summary>
        /// Returns null unless Veeam is enabled and both the server and the database name are
        /// non-empty. The builder escapes each value when it forms the string.
        /// </summary>
        public string GetVeeamConnectionString()
        {
            return VeeamEnabled && !string.IsNullOrEmpty(VeeamServer) && !string.IsNullOrEmpty(VeeamDb)
                ? new System.Data.SqlClient.SqlConnectionStringBuilder
                {
                    DataSource = VeeamServer,
                    InitialCatalog = VeeamDb,
                    UserID = VeeamLogin,
                    Password = VeeamPass,
                    IntegratedSecurity = VeeamTrusted
                }.ToString()
                : null;
        }

        public bool AzureIotDisabled { get; set; }
    }
}
