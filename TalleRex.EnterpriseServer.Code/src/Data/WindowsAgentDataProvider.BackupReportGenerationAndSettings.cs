/*
 * Builds daily backup compliance reports for one protected object on a device, and stores
 * notification, report-policy and Windows agent settings in SQL Server. GenerateDeviceBackupReport
 * loads the object's restore points and sessions as of a given moment and lets BackupReportObject
 * evaluate them against thresholds. It then writes the report, its copies and their restore
 * points, removes older same-day reports and records a status change in history. The agent
 * settings methods share the _winAgentSettingsShortCache dictionary: reads fill it with clones,
 * and a committed save clears it.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.Data.SqlClient;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class WindowsAgentDataProvider : DataProviderBase
    {
        /// <summary>
        /// Each threshold is passed to report.Evaluate and also used as a match key in the
        /// duplicate check, so runs with different thresholds on the same day produce separate
        /// reports.
        /// </summary>
        public void GenerateDeviceBackupReport(ITaskManager taskManager, int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount, int minRpoDaysAllowed)
        {
            // The handle comes from a name built from deviceId alone, so every object on the
            // device shares it. The finally block below hands it to TryCloseMutex on early returns
            // and exceptions as well.
            var reportMutex = TryOpenMutex(GetDeviceBackupMutexName(deviceId));
            try
            {
            using var connection = new SqlConnection(ConnectionString);
            connection.Open();
            // Every helper and command below receives this variable, and it is never assigned
            // here, so each statement runs on its own outside a shared transaction.
            SqlTransaction? transaction = null;
            // First() throws InvalidOperationException when no row matches the id and device. A
            // NULL IsArchived reads as false, and a NULL LastSeenDate stays null for Evaluate.
            var objects = new SqlCommandBuilder()
                .AddObject(new { DeviceId = deviceId, objectId = objectId })
                .GetCommand("SELECT TOP 1 IsArchived, LastSeenDate FROM DeviceBackupObject WHERE Id=@objectId AND DeviceId=@deviceId")
                .FillDataTable(ConnectionString, transaction).Rows.Cast<DataRow>().Select(o => new { IsArchived = o["IsArchived"] != DBNull.Value && (bool)o["IsArchived"], LastSeenDate = o["LastSeenDate"] != DBNull.Value ? (DateTime?)o["LastSeenDate"] : null }).First();
            // Archived objects get no report and no history entry.
            if (objects.IsArchived)
                return;
            taskManager.Write($"GenerateDeviceBackupReport - deviceId={deviceId}, objectId={objectId}, date={date}, maxLastSeenDaysCount={maxLastSeenDaysCount}, minCopiesCount={minCopiesCount}, minRestorePointsCount={minRestorePointsCount}, minRpoDaysAllowed={minRpoDaysAllowed}");

            // All four reads use the same date, so the report reflects the object's state at that
            // moment rather than at the time of the run.
            var restorePoints = GetBackupRestorePointsByObjectId(deviceId, objectId, date, transaction);
            var sessions = GetBackupLastSessions(deviceId, objectId, date, transaction);
            var previousSessions = GetBackupRunningJobsPreviousSessions(deviceId, objectId, date, transaction);
            var previousRestorePoints = GetBackupRunningJobsPreviousRestorePoints(deviceId, objectId, date, transaction);
            var report = new BackupReportObject(deviceId, objectId, restorePoints, sessions, previousSessions, previousRestorePoints);

            // When the device has no LastBackupSyncDate, the newest CreationTime among this
            // device's stored report copies is used instead. It is null if both are missing.
            var lastBackupSyncDate = new SqlCommandBuilder()
                .AddObject(new { DeviceId = deviceId })
                .GetCommand("SELECT ISNULL(LastBackupSyncDate, (SELECT MAX(CreationTime) FROM DeviceBackupReportObjectCopy WHERE DeviceID=@deviceId)) FROM Device WHERE ID=@deviceId")
                .ExecuteScalar<DateTime?>(ConnectionString, transaction);

            report.Evaluate(objects.LastSeenDate, lastBackupSyncDate, date, minCopiesCount, maxLastSeenDaysCount,
                minRestorePointsCount, minRpoDaysAllowed);

            // Looks for a report from the same calendar day as report.CreationTime, with the same
            // object and thresholds and a numerically lower Result. For example, a CreationTime
            // late on day 5 gives the window from midnight of day 5 up to, but not including,
            // midnight of day 6. If such a row exists, nothing is written.
            if (new SqlCommandBuilder().AddObject(new
            {
                ObjectId = report.ObjectId,
                DeviceId = report.DeviceId,
                date1 = report.CreationTime.Date,
                date2 = report.CreationTime.Date.AddDays(1),
                report.Result,
                report.MaxLastSeenDaysCount,
                report.MinValidCopyCount,
                report.MinRestorePointsCount,
                report.MinRpoDaysAllowed,
            }).GetCommand(@"SELECT Id
FROM DeviceBackupReportObject
WHERE
    CreationTime >= @date1
    AND CreationTime< @date2
    AND ObjectId=@ObjectId
    AND DeviceId=@DeviceId
    AND Result<@Result
    AND MaxLastSeenDaysCount=@MaxLastSeenDaysCount
    AND MinValidCopyCount=@MinValidCopyCount
    AND MinRestorePointsCount=@MinRestorePointsCount
    AND MinRpoDaysAllowed=@MinRpoDaysAllowed
").Any(ConnectionString, transaction))
            {
                taskManager.Write("Report already exists...");
                return;
            }

            // Copies and ResultFlag are named in AddObject next to the report; copies are written
            // row by row into their own table below. The new identity value links those rows and
            // is kept as the cut-off for deleting older duplicates.
            var id = new SqlCommandBuilder()
                .AddObject(report, nameof(report.Copies), nameof(report.ResultFlag))
                .GetInsertCommand("DeviceBackupReportObject", "Id")
                .SelectScopeIdentity(SqlDbType.Int)
                .ExecuteScalar<int>(ConnectionString, transaction);

            foreach (var copy in report.Copies)
            {
                // Each copy row carries DeviceId and the new report Id, and its own identity
                // becomes the CopyId of its restore points.
                var copyId = new SqlCommandBuilder()
                    .AddObject(copy, nameof(copy.RestorePoints))
                    .AddObject(new
                    {
                        DeviceId = deviceId,
                        ReportObjectId = id,
                    })
                    .GetInsertCommand("DeviceBackupReportObjectCopy", "Id")
                    .SelectScopeIdentity(SqlDbType.Int)
                    .ExecuteScalar<int>(ConnectionString, transaction);

                // Restore points are mapped field by field into an anonymous object, so only the
                // listed columns reach the insert.
                foreach (var restorePoint in copy.RestorePoints)
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            DeviceId = deviceId,
                            CopyId = copyId,
                            Id = restorePoint.Id,
                            StorageId = restorePoint.StorageId,
                            JobId = restorePoint.JobId,
                            ObjectId = restorePoint.ObjectId,
                            IsCorrupted = restorePoint.IsCorrupted,
                            IsConsistent = restorePoint.IsConsistent,
                            State = restorePoint.State,
                            Type = restorePoint.Type,
                            Alg = restorePoint.Alg,
                            CreationTime = restorePoint.CreationTime,
                            ApproxSize = restorePoint.ApproxSize,
                            IsRecheckCorrupted = restorePoint.IsRecheckCorrupted
                        })
                        .GetInsertCommand("DeviceBackupReportObjectCopyRestorePoint")
                        .ExecuteNonQuery(ConnectionString, transaction);
                }
            }

            // Runs after all inserts, so the Id<@id condition removes only the earlier same-day
            // reports for this object and keeps the one just written.
            DeleteDuplicateBackupReports(deviceId, objectId, date, id, transaction);

            // A history row is added only when there is no history yet or the status flips. For
            // example, two Success reports in a row add one row, and a later Failed report adds a
            // second one. Every Result other than Success counts as Failed.
            var lastHistoryItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, transaction);
            var newStatus = report.Result == BackupReportObjectResult.Success ? BackupReportObjectStatusCode.Success : BackupReportObjectStatusCode.Failed;
            if (lastHistoryItem == null || newStatus != lastHistoryItem.StatusCode)
                SetLastBackupReportObjectHistoryItemByTalleRex(deviceId, objectId, newStatus, transaction);
            
            }
            finally { TryCloseMutex(reportMutex); }
        }

        /// <summary>
        /// Wraps the status in a history item whose note names the status, so automatic entries can
        /// be told apart, and delegates the write to SetLastBackupReportObjectHistoryItemInternal.
        /// </summary>
        private void SetLastBackupReportObjectHistoryItemByTalleRex(int deviceId, Guid objectId, BackupReportObjectStatusCode status, SqlTransaction transaction)
        {
            SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, new BackupReportObjectHistoryItem
            {
                StatusCode = status,
                Notes = $"Job set to {status} by TalleRex"
            }, transaction);
        }

        /// <summary>
        /// Removes every report for this device and object on the same calendar day as date whose
        /// Id is below id, together with their copies and copy restore points.
        /// </summary>
        private void DeleteDuplicateBackupReports(int deviceId, Guid objectId, DateTime date, int id, SqlTransaction transaction)
        {
            // Statements run from the innermost rows outward: the first two find their targets
            // through subqueries on DeviceBackupReportObject and DeviceBackupReportObjectCopy, so
            // those rows must still exist when they run. Deleting reports first would leave copies
            // and restore points behind that nothing selects any more.
            new SqlCommandBuilder()
                .AddObject(new
                {
                    DeviceId = deviceId,
                    ObjectId = objectId,
                    id,
                    date
                })
                .GetCommand(@"DELETE FROM DeviceBackupReportObjectCopyRestorePoint
WHERE
	DeviceId = @deviceId
	AND CopyId IN
	(SELECT Id FROM DeviceBackupReportObjectCopy
	WHERE 
		DeviceId = @deviceId
		AND ReportObjectId IN
			(SELECT Id FROM DeviceBackupReportObject
			WHERE 
				DeviceId=@deviceId 
				AND ObjectId=@objectId	
				AND CONVERT(date, CreationTime)=CONVERT(date, @date)
				AND Id<@id));

DELETE FROM DeviceBackupReportObjectCopy
WHERE 
	DeviceId = @deviceId
	AND ReportObjectId IN
		(SELECT Id FROM DeviceBackupReportObject
		WHERE 
			DeviceId=@deviceId 
			AND ObjectId=@objectId	
			AND CONVERT(date, CreationTime)=CONVERT(date, @date)
			AND Id<@id);

DELETE FROM DeviceBackupReportObject
WHERE 
	DeviceId=@deviceId 
	AND ObjectId=@objectId	
	AND CONVERT(date, CreationTime)=CONVERT(date, @date)
	AND Id<@id;")
                .ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Returns each storage holding at least one restore point of the object. DISTINCT
        /// collapses storages that hold several points, and ISNULL treats a NULL IsDeleted on the
        /// job as not deleted.
        /// </summary>
        private BackupStorage[] GetBackupStoragesByObjectId(int deviceId, Guid objectId, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { DeviceId = deviceId, objectId = objectId })
                .GetCommand(@"SELECT DISTINCT storage.* 
FROM DeviceBackupStorage storage
JOIN DeviceBackupRestorePoint point ON storage.Id = point.StorageId AND storage.DeviceId = point.DeviceId
JOIN DeviceBackupJob job on job.Id = storage.JobId AND job.DeviceId = storage.DeviceId
WHERE ISNULL(job.IsDeleted,0)=0 AND point.ObjectId = @objectId AND point.DeviceId = @deviceId")
                .All<BackupStorage>(ConnectionString, trans).ToArray();
        }

        /// <summary>
        /// Selects restore points that existed at date: created at or before it and not yet deleted
        /// by then. For example, a point created on day 3 and deleted on day 7 is returned for any
        /// date from day 3 up to just before its deletion moment on day 7.
        /// </summary>
        private BackupRestorePoint[] GetBackupRestorePointsByObjectId(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { DeviceId = deviceId, ObjectId = objectId, date = date })
                .GetCommand(@"SELECT * FROM DeviceBackupRestorePoint
WHERE 
    DeviceId=@deviceId
    AND ObjectId=@objectId
    AND(@date IS NULL OR (CreatedAt<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
")
                .All<BackupRestorePoint>(ConnectionString, trans).ToArray();
        }
        
        /// <summary>
        /// The selection is done by the stored procedure GetDeviceBackupLastSessions, and its
        /// result rows are mapped to BackupJobSession. SetTimeout gives the call a longer limit
        /// than the other queries in this file.
        /// </summary>
        public BackupJobSession[] GetBackupLastSessions(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
           
                return new SqlCommandBuilder()
                    .AddObject(new { DeviceId = deviceId, ObjectId = objectId, date = date })
                    .SetTimeout(1000)
                    .GetProcedureCommand("GetDeviceBackupLastSessions")
                    .All<BackupJobSession>(ConnectionString, trans).ToArray();
            
        }

        /// <summary>
        /// The stored report email wins. Otherwise the Users.Email column is used, passed through
        /// the decryption function, or the raw column when decryption yields NULL. Between the key
        /// open and close calls, CYNEDEXDecryptString can read the encrypted column.
        /// </summary>
        public BackupReportNotificationSettings GetNotificationSettings(int userId)
        {
            // When notifications were never configured, Enabled defaults to 1 only for the user
            // whose id equals the Administrator role value, and to 0 for everyone else.
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId,
                    adminId = (int)Base.Users.UserRole.Administrator
                })
                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT 
    ISNULL(DeviceBackupReportNotificationEmail, ISNULL(dbo.CYNEDEXDecryptString(Email), Email)) as Email, 
    ISNULL(DeviceBackupReportNotificationEnabled, CASE WHEN UserId=@adminId THEN 1 ELSE 0 END) as Enabled,
    DeviceBackupReportResultFlag as ResultFlag
FROM Users WHERE UserId=@userId
exec dbo.CloseCYNEDEXKey;")
                .First<BackupReportNotificationSettings>(ConnectionString);
        }

        /// <summary>
        /// Writes the three notification columns onto the user's row, with UserId as the key.
        /// ResultFlag is stored as its integer value, and Email is written as given, without
        /// encryption.
        /// </summary>
        public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    userId,
                    DeviceBackupReportNotificationEmail = settings.Email,
                    DeviceBackupReportNotificationEnabled = settings.Enabled,
                    DeviceBackupReportResultFlag = (int)settings.ResultFlag
                })
                .GetUpdateCommand("Users", "UserId")
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// A null userId covers the reports of all users. Otherwise only devices whose service item
        /// belongs to a package owned by that user are included.
        /// </summary>
        public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
        {
            // Combines the strictest thresholds used by that day's reports: the smallest allowed
            // last-seen age and the largest required restore-point and copy counts. The window
            // runs from midnight of date up to the next midnight. With no matching reports, SQL
            // still returns one row, whose values are NULL.
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    start = date.Date,
                    end = date.Date.AddDays(1),
                })
                .GetCommand(@"SELECT 
	MIN(r.MaxLastSeenDaysCount) as MaxLastSeenDaysCount,
	MAX(r.MinRestorePointsCount) as MinRestorePointsCount,
	MAX(r.MinValidCopyCount) as MinValidCopyCount 
FROM DeviceBackupReportObject r
JOIN Device d ON r.DeviceId = d.ID
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
WHERE 
CreationTime >=@start 
AND CreationTime < @end
AND (@userId IS NULL OR @userId=u.UserID)")
                .First<BackupReportPolicy>(ConnectionString) ?? new BackupReportPolicy();
        }

        #region WinAgent
        /// <summary>
        /// Everything runs in one transaction that is committed only at the end, so a failure at
        /// any step leaves the stored settings unchanged.
        /// </summary>
        public int CreateOrUpdateWinAgentSettings(Defer<ISystemController> systemController, WinAgentSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            int num;
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var transaction = con.BeginTransaction())
                {
                    // Item-level settings saved without a parent are attached to the global
                    // settings row, found as the row with no ItemId and the Global type.
                    if (settings.ItemId.HasValue && !settings.ParentId.HasValue)
                        settings.ParentId = new SqlCommandBuilder().GetCommand($"SELECT Id FROM WinAgentSettings WHERE ItemId IS NULL AND Type = {(int)WinAgentSettingsType.Global}").ExecuteScalar<int>(ConnectionString, transaction);
                    var sqlCmd = new SqlCommandBuilder().AddObject(new
                    {
                        settings.Id,
                        settings.Name,
                        Type = (int)settings.Type,
                        settings.ItemId,
                        settings.ParentId,
                    });
                    // Id 0 marks new settings, and the identity value from the insert is written
                    // back into settings.Id, which the key and value writes below depend on.
                    if (settings.Id == 0)
                    {
                        settings.Id = sqlCmd.GetInsertCommand("WinAgentSettings", "Id").SelectScopeIdentity(SqlDbType.Int).ExecuteScalar<int>(ConnectionString, transaction);
                        // For a new row with no item, one child row per distinct ItemId of
                        // non-deleted devices is created, copying its name and type and using the
                        // new Id as ParentId. A row whose Type is 99 gets no children.
                        if (settings.ItemId == null)
                            new SqlCommandBuilder().AddObject(new { Id = settings.Id }).GetCommand(@"
		INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
SELECT  parents.Name, items.ItemID, parents.Id, parents.Type
FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE Type <> 99 AND Id=@Id) parents
JOIN (SELECT DISTINCT ItemId FROM Device WHERE Deleted=0) items ON 1=1
").ExecuteNonQuery(ConnectionString, transaction);
                    }
                    else
                    {
                        // The old name is read before the update so that, afterwards, children
                        // still carrying it can be renamed. Children renamed on purpose keep their
                        // own names.
                        var oldSettings = new SqlCommandBuilder()
                        .AddObject(new
                        {
                            Id = settings.Id,
                        })
                        .GetSelectCommand("WinAgentSettings", "Id")
                        .First<WinAgentSettings>(ConnectionString, transaction);
                        sqlCmd.GetUpdateCommand("WinAgentSettings", "Id")
                            .ExecuteNonQuery(ConnectionString, transaction);

                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                Id = settings.Id,
                                Name = settings.Name,
                                OldName = oldSettings.Name,
                            })
                            .GetCommand("UPDATE WinAgentSettings SET Name = @Name WHERE ParentId=@Id AND Name = @OldName")
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }

                    // Special handling: the ScreenConnectPassword value is stored in the vault under a reference, with encrypted storage as fallback
                    if (settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
                    {
                        // The vault save is tried only when the value differs from the reference
                        // name. If it succeeds, the reference is stored in place of the password;
                        // every other outcome stores the value encrypted.
                        string possibleReference = $"ScreenConnectPassword-{settings.Id}";
                        string password = settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue;
                        if (possibleReference != password && systemController.Value.TrySavePasswordToVault(possibleReference, password))
                            settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = possibleReference; // successfully stored in Vault
                        else
                            settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = Common.CryptoUtils.Encrypt(password, systemController.Value); // failed, just fallback to encrypted storage
                    }

                    // Every known key is handled in each save. A key missing from
                    // settings.Settings has its stored value deleted, so a save replaces the whole
                    // set of values rather than merging with it.
                    foreach (var key in WinAgentSettingsKey.Keys)
                    {
                        // A result of 0 is treated as "key not registered yet", and the key name
                        // is then inserted to get an id.
                        int keyId = new SqlCommandBuilder().AddObject(new
                        {
                            Name = key.Name
                        }).GetCommand("SELECT Id FROM WinAgentSettingsKeys WHERE Name =@Name").ExecuteScalar<int>(ConnectionString, transaction);
                        if (keyId == 0)
                        {
                            keyId = new SqlCommandBuilder().AddObject(new
                            {
                                Name = key.Name
                            }).GetInsertCommand("WinAgentSettingsKeys")
                            .SelectScopeIdentity(SqlDbType.Int)
                            .ExecuteScalar<int>(ConnectionString, transaction);
                        }
                        var value = settings.Settings.FirstOrDefault(o => o.Key == key.Name);
                        if (value != null)
                        {
                            // Upserts the value for this settings row and key. It stores the
                            // encrypted form, or the plain value when CYNEDEXEncryptBigString
                            // returns NULL.
                            new SqlCommandBuilder().AddObject(new
                            {
                                SettingId = settings.Id,
                                KeyId = keyId,
                                Value = value.Value,
                                AllowUserControl = value.AllowUserControl
                            }).GetCommand(@"
exec dbo.OpenCYNEDEXKey;
IF  EXISTS(SELECT * FROM WinAgentSettingsValues WHERE SettingId=@SettingId AND KeyId=@KeyId)
BEGIN 
    UPDATE WinAgentSettingsValues SET Value=ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), AllowUserControl=@AllowUserControl WHERE  SettingId=@SettingId AND KeyId=@KeyId
END
ELSE BEGIN
    INSERT INTO WinAgentSettingsValues(SettingId, KeyId, Value, AllowUserControl) VALUES (@SettingId, @KeyId, ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), @AllowUserControl);
END
exec dbo.CloseCYNEDEXKey;

").ExecuteNonQuery(ConnectionString, transaction);
                        }
                        else
                        {
                            new SqlCommandBuilder().AddObject(new
                            {
                                SettingId = settings.Id,
                                KeyId = keyId,
                            }).GetCommand(@"DELETE FROM WinAgentSettingsValues WHERE SettingId=@SettingId AND KeyId=@KeyId").ExecuteNonQuery(ConnectionString, transaction);
                        }
                    }
                    // Only global settings, those with no ItemId, call ClearChildSettings after
                    // their values have been written.
                    if (!settings.ItemId.HasValue)
                        ClearChildSettings(settings.Id, transaction);

                    // The timestamp comes from the database server clock and is set within the
                    // same transaction as the changes.
                    new SqlCommandBuilder().AddObject(new { Id = settings.Id })
                        .GetCommand("UPDATE WinAgentSettings SET UpdatedAt = GETDATE() WHERE Id=@Id")
                        .ExecuteNonQuery(ConnectionString, transaction);

                    // The cache is cleared after the commit: a clear done earlier could be
                    // refilled by a concurrent read that still sees the old committed rows.
                    transaction.Commit();

                    // Invalidate the short-TTL settings cache.
                    _winAgentSettingsShortCache.Clear();

                    // The id is returned for new and updated settings alike, so callers can reload
                    // the row they saved.
                    num = settings.Id;
                }
            }
            return num;
        }

        /// <summary>
        /// A cached entry counts only while its expiry lies ahead of DateTime.UtcNow. Callers
        /// always get a clone, so changing the returned object never changes the cached copy, and a
        /// missing row is cached as null as well.
        /// </summary>
        public WinAgentSettings? GetWinAgentSettingsById(Defer<ISystemController> systemController, int id)
        {
            // Short-TTL cache to avoid re-reading the same settings from the database.
            if (_winAgentSettingsShortCache.TryGetValue(id, out var cached) && cached.Expiry > DateTime.UtcNow)
                return cached.Settings?.Clone();

            // The entry is written with a new expiry on every miss, and a second clone is returned
            // so the cached copy and the caller's copy stay separate.
            var result = GetWinAgentSettings(systemController, new { Id = id });
            _winAgentSettingsShortCache[id] = (result?.Clone(), DateTime.UtcNow.Add(WinAgentSettingsShortCacheTtl));
            return result?.Clone();
        }
        /// <summary>
        /// Reads the global settings with no item, through the same short cache as
        /// GetWinAgentSettingsById.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsDefault(Defer<ISystemController> systemController)
        {
            // Key -1 holds the global default in the same dictionary as lookups by id, so the
            // Clear call in CreateOrUpdateWinAgentSettings also drops it.
            const int defaultWinAgentSettingsCacheKey = -1;
            if (_winAgentSettingsShortCache.TryGetValue(defaultWinAgentSettingsCacheKey, out var cached) && cached.Expiry > DateTime.UtcNow)
                return cached.Settings?.Clone();

            // ItemId is cast to int? so the anonymous object gets a typed null property to filter
            // on, together with the Global type.
            var result = GetWinAgentSettings(systemController, new { Type = (int)WinAgentSettingsType.Global, ItemId = (int?)null });
            _winAgentSettingsShortCache[defaultWinAgentSettingsCacheKey] = (result?.Clone(), DateTime.UtcNow.Add(WinAgentSettingsShortCacheTtl));
            return result?.Clone();
        }
        #endregion
    }
}
