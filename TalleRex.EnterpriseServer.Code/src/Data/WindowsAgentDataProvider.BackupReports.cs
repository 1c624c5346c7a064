/*
 * Reads and writes per-device backup data in SQL Server for reporting: the private Sync methods
 * upsert an agent's reported storages, sessions and jobs, and mark which jobs are running, all
 * inside a transaction the caller supplies. The public methods build dashboard metrics, per-metric
 * device lists and per-object report, history and restore-point tables. Queries that return
 * encrypted columns run between calls to dbo.OpenCYNEDEXKey and dbo.CloseCYNEDEXKey. The decrypt
 * functions are wrapped in ISNULL, so the stored value is returned as-is when decryption yields
 * NULL. Several queries change their joins and filters with the BackupReportMetric value by
 * inserting fixed SQL fragments into the query text.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class WindowsAgentDataProvider : DataProviderBase
    {
        /// <summary>
        /// Upserts each storage, keyed by device and storage Id: the row is updated if it exists
        /// and inserted otherwise. Parameters come from the anonymous DeviceID object plus the
        /// properties of the storage. A null array writes nothing, and storages missing from the
        /// array are left untouched. Each statement runs on the caller's transaction, so a failure
        /// can roll back the whole sync.
        /// </summary>
        private void SyncBackupStorages(BackupStorage[] storages, int deviceId, SqlTransaction transaction)
        {
            foreach (var v in storages ?? Enumerable.Empty<BackupStorage>())
            {
                var query = new SqlCommandBuilder().AddObject(new { DeviceID = deviceId }).AddObject(v)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupStorage WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupStorage SET FilePath=@FilePath, JobId=@JobId, CreationTime=@CreationTime, ModificationTime=@ModificationTime, Version=@Version, BackupSize=@BackupSize, DataSize=@DataSize, DedupRatio=@DedupRatio, CompressRatio=@CompressRatio, Type=@Type
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupStorage([DeviceId], [Id], FilePath, JobId, CreationTime, ModificationTime, Version, BackupSize, DataSize, DedupRatio, CompressRatio, Type) VALUES (@DeviceId, @Id, @FilePath, @JobId, @CreationTime, @ModificationTime, @Version, @BackupSize, @DataSize, @DedupRatio, @CompressRatio, @Type);
END");
                query.ExecuteNonQuery(ConnectionString, transaction);
            }
        }

        /// <summary>
        /// Same per-item upsert pattern as SyncBackupStorages, applied to job sessions keyed by
        /// device and session Id.
        /// </summary>
        private void SyncBackupSessions(BackupJobSession[] sessions, int deviceId, SqlTransaction transaction)
        {
            foreach (var v in sessions ?? Enumerable.Empty<BackupJobSession>())
            {
                var query = new SqlCommandBuilder().AddObject(new { DeviceID = deviceId }).AddObject(v)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupJobSession WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupJobSession SET JobId=@JobId, CreationTime=@CreationTime, EndTime=@EndTime, Result=@Result, Progress=@Progress, LogXml=@LogXml, Reason=@Reason
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupJobSession([DeviceId], [Id], JobId, CreationTime, EndTime, Result, Progress, LogXml, Reason) VALUES (@DeviceId, @Id, @JobId, @CreationTime, @EndTime, @Result, @Progress, @LogXml, @Reason);
END");
                query.ExecuteNonQuery(ConnectionString, transaction);
            }
        }

        private void SyncBackupRunningJobs(Guid[] runningJobs, int deviceId, SqlTransaction transaction)
        {
            // SQL rejects an empty IN () list, so an empty or null array is replaced with one
            // empty Guid. Unless a job's Id is the empty Guid, every job of the device then ends
            // up with IsRunning=0.
            if (runningJobs == null || runningJobs.Length == 0)
            {
                runningJobs = new[] { Guid.Empty };
            }

            // Builds a quoted literal list from the Guids' string form. For two ids a and b this
            // gives 'a','b', which both statements below reuse.
            var lst = "'" + String.Join("','", runningJobs) + "'";
            // The first statement sets the listed jobs as running and the second clears every
            // other job of the device, so after the call the flag matches the array exactly.
            var query = new SqlCommandBuilder().AddObject(new { DeviceID = deviceId })
                .GetCommand($@"UPDATE DeviceBackupJob SET IsRunning=1 WHERE DeviceId=@deviceId AND Id IN ({lst});
UPDATE DeviceBackupJob SET IsRunning=0 WHERE DeviceId=@deviceId AND Id NOT IN ({lst});");
            query.ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Per-item upsert of job definitions keyed by device and job Id. IsDeleted is copied from
        /// the agent, so no rows are removed here.
        /// </summary>
        private void SyncBackupJobs(BackupJob[] jobs, int deviceId, SqlTransaction transaction)
        {
            foreach (var v in jobs ?? Enumerable.Empty<BackupJob>())
            {
                var query = new SqlCommandBuilder().AddObject(new { DeviceID = deviceId }).AddObject(v)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupJob WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupJob SET [Name]=@Name, [IsDeleted]=@IsDeleted, [LatestResult]=@LatestResult, [Description]=@Description, [CreationDate]=@CreationDate, [Version]=@Version, [Type]=@Type, [Enabled]=@Enabled
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupJob([DeviceId], [Id], [Name], [IsDeleted], [LatestResult], [Description], [CreationDate], [Version], [Type], [Enabled]) VALUES (@DeviceId, @Id, @Name, @IsDeleted, @LatestResult, @Description, @CreationDate, @Version, @Type, @Enabled);
END");
                query.ExecuteNonQuery(ConnectionString, transaction);
            }
        }

        /// <summary>
        /// Returns each user at most once (DISTINCT) who owns, through the Device → ServiceItems →
        /// Packages → Users chain, a device that has at least one job session, sorted by username.
        /// </summary>
        public List<UserInfo> GetDeviceBackupUsers()
        {
            return new SqlCommandBuilder().GetCommand(@"SELECT
	DISTINCT u.UserID, u.Username, u.RoleId as Role, u.StatusID as Status
FROM Device d
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
WHERE 
	EXISTS(SELECT TOP 1 DeviceId FROM DeviceBackupJobSession sess WHERE sess.DeviceId=d.ID)
ORDER BY u.Username").All<UserInfo>(ConnectionString);
        }

        /// <summary>
        /// Returns a single-row table of dashboard counters over Veeam-enabled, non-deleted
        /// devices, optionally limited to packages owned by userId. SUM over no rows is NULL, so
        /// ISNULL turns each counter into 0 when nothing matches. A NULL VeeamLastConnectResult
        /// counts as a successful connection. A license counts as an error once it expires within
        /// 30 days or has already expired. NotSeenVmCount counts active objects whose LastSeenDate
        /// plus NotSeenMetricHoursCount is earlier than now. For example, with 48 hours, an object
        /// last seen 50 hours ago counts.
        /// </summary>
        public DataTable GetDeviceBackupMetrics(int? userId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { userId, NotSeenMetricHoursCount })
                .GetCommand(@"exec dbo.OpenCYNEDEXKey
SELECT
	ISNULL(SUM(CASE WHEN dv.IsOnline = 1 THEN 0 ELSE 1 END), 0) as OfflineCount,
	ISNULL(SUM(CASE WHEN ISNULL(ds.VeeamLastConnectResult,1) =1 THEN 0 ELSE 1 END), 0) as DbConnectionErrorCount,
    ISNULL(SUM(CASE WHEN DATEADD(day, 30, GETDATE())>=dv.VeeamLicenseExpirationDate THEN 1 ELSE 0 END ), 0) as LicenseErrorCount,
    ISNULL(SUM(CASE WHEN lowSpaceDevices.DeviceId IS NOT NULL THEN 1 ELSE 0 END ), 0) as LowSpaceCount,
    (SELECT COUNT(obj.Id)
FROM DeviceBackupObject obj 
JOIN Device d ON d.ID=obj.DeviceId
JOIN DeviceSettingsView ds ON ds.ID=d.ID
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
WHERE 
    ds.VeeamEnabled=1
    AND d.Deleted=0
	AND obj.IsArchived=0 AND DeletedAt IS NULL
	AND DATEADD(hour, @NotSeenMetricHoursCount, obj.LastSeenDate) < GETDATE()
	AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)) as NotSeenVmCount,
    @NotSeenMetricHoursCount as NotSeenHours
FROM DeviceView dv
JOIN DeviceSettingsView ds ON ds.ID=dv.ID
JOIN ServiceItems items ON items.ItemID = dv.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
LEFT JOIN DeviceLowVeeamDiskSpace lowSpaceDevices ON lowSpaceDevices.DeviceId=dv.ID
WHERE ds.VeeamEnabled=1
	AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    AND dv.deleted=0
exec dbo.CloseCYNEDEXKey")
                .FillDataTable(ConnectionString);
        }

        /// <summary>
        /// Returns the devices behind one dashboard counter, or null for
        /// BackupReportMetric.Nothing. The metric picks the extra filter: offline devices, a
        /// connect result of 0, or a license expiring within 30 days. LowSpace instead inner-joins
        /// DeviceLowVeeamDiskSpace, which keeps only devices with a low-space row and exposes their
        /// Reasons. Any other metric adds no filter.
        /// </summary>
        public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            if (metric == BackupReportMetric.Nothing)
            {
                return null;
            }

            var table = new SqlCommandBuilder()
                .AddObject(new { userId })
                .GetCommand($@"exec dbo.OpenCYNEDEXKey
SELECT
	dv.ID as DeviceId,
	dv.Guid as DeviceGuid,
	dv.SettingId as DeviceSettingId,
	dv.DeviceType,
	dv.ItemID,
	p.PackageID,
	dv.Name as DeviceName,
	dv.IsOnline,
	dv.LastHeartbeat,
	ds.Settings,
	dv.VeeamLicenseExpirationDate,
    ISNULL(dbo.CYNEDEXDecryptString(u.CompanyName), u.CompanyName) as CompanyName,
    ISNULL(dbo.CYNEDEXDecryptBigString(Info), Info) as DeviceInfo,
    {(metric == BackupReportMetric.LowSpace ? "low.Reasons" : "''") } as LowSpaceReasons 
FROM DeviceView dv
JOIN DeviceSettingsView ds ON ds.ID=dv.ID
JOIN ServiceItems items ON items.ItemID = dv.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
{(metric == BackupReportMetric.LowSpace ? "JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = dv.ID" : "") } 
WHERE ds.VeeamEnabled=1
    AND ISNULL(dv.Deleted,0)=0
	AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    {(metric == BackupReportMetric.Online ? "AND dv.IsOnline = 0" : "") } 
	{(metric == BackupReportMetric.DbConnection ? "AND ds.VeeamLastConnectResult = 0" : "") } 
	{(metric == BackupReportMetric.License ? "AND DATEADD(day, 30, GETDATE())>=dv.VeeamLicenseExpirationDate" : "") } 
exec dbo.CloseCYNEDEXKey")
                .FillDataTable(ConnectionString);

            // The column is added for every metric so callers always see it, but it is filled only
            // for DbConnection and stays DBNull otherwise.
            table.Columns.Add("VeeamLastConnectMessage");

            if (metric == BackupReportMetric.DbConnection)
            {
                // add connect error
                foreach (DataRow r in table.Rows)
                {

                    // The connect message is not a column; it is read from the device's JSON
                    // Settings text.
                    var settings = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettings>(r["Settings"].ToString());
                    r["VeeamLastConnectMessage"] = settings.VeeamLastConnectMessage;
                }
            }

            return table;
        }

        /// <summary>
        /// MAX yields NULL when DeviceBackupReportObject has no rows.
        /// </summary>
        public DateTime? GetLatestDeviceBackupReportDate()
        {
            return new SqlCommandBuilder()
                .GetCommand("SELECT MAX(CreationTime) FROM DeviceBackupReportObject")
                .ExecuteScalar<DateTime?>(ConnectionString);
        }

        /// <summary>
        /// Builds one report row per device and object for the calendar day of date, using that
        /// day's latest report row by Id. Objects deleted before that row was created are excluded.
        /// The history columns come from the newest history entry created before the end of that
        /// day. RestorePointsCount is the smallest ValidRestorePointsCount among the row's copies
        /// whose Result is not 2, or 0 when there are none. Category is matched as a bit mask:
        /// category 6 keeps rows whose Category is 6 or 7 but not 2. For NotSeen, the hour count is
        /// written into the SQL text rather than passed as a parameter.
        /// </summary>
        public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result = null, int? category = null, BackupReportMetric metric = BackupReportMetric.None)
        {
            var query = $@"
exec dbo.OpenCYNEDEXKey;
SELECT 
	u.Username as UserName,
	obj.Id,
	obj.DeviceId as DeviceId,
	d.Name as DeviceName,
	d.Guid as DeviceGuid,
	d.LastHeartbeat,
	d.SettingId as DeviceSettingId,
	d.DeviceType,
	ISNULL(dbo.CYNEDEXDecryptBigString(d.Info), d.Info) as DeviceInfo,
	{(metric == BackupReportMetric.DbConnection ? "ds.Settings," : "") }
	d.ItemId,
	si.PackageId,
	o.ObjectName,
	o.Id as ObjectId,
    obj.LastSeenDate,
	obj.CreationTime,
	obj.Result,
	obj.SuccessCopiesCount,
	obj.ErrorCopiesCount,
	obj.WarningCopiesCount,
	obj.SuccessCopiesCount + obj.WarningCopiesCount + obj.ErrorCopiesCount as CopiesCount,
	obj.WarningCopiesCount + obj.ErrorCopiesCount as NotSuccessCopiesCount,
	obj.MinValidCopyCount,
	obj.MaxLastSeenDaysCount,
	obj.MinRestorePointsCount,
	obj.MinRpoDaysAllowed,
	obj.Result,
	obj.LastBackupSyncDate,
	obj.LastBackupDate,
	obj.Category,
	history.ReasonCode,
	history.Notes,
	history.StatusCode,
    ISNULL(restorePointsCount.Cnt, 0) as RestorePointsCount
FROM DeviceBackupReportObject obj
JOIN
(
	SELECT obj.DeviceId, obj.ObjectId, MAX(obj.Id) Id
	FROM DeviceBackupReportObject obj
	JOIN DeviceBackupObject o ON o.Id = obj.ObjectId AND o.DeviceId= obj.DeviceId
	WHERE obj.CreationTime >= @date AND obj.CreationTime < DATEADD(day, 1, @date)
		AND (o.DeletedAt IS NULL OR o.DeletedAt IS NOT NULL AND o.DeletedAt > obj.CreationTime)
	GROUP BY obj.DeviceId, obj.ObjectId, CONVERT(date, CreationTime)
) t ON t.DeviceId= obj.DeviceId AND t.ObjectId=obj.ObjectId AND t.Id=obj.Id
JOIN {((metric == BackupReportMetric.Online) ? "DeviceView" : "DeviceInfoView")} d ON t.DeviceId = d.ID
{(metric == BackupReportMetric.DbConnection ? "JOIN DeviceSettingsView ds ON ds.ID =d.ID" : "") } 
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
JOIN DeviceBackupObject o ON obj.ObjectId = o.Id and obj.DeviceId=o.DeviceId
LEFT JOIN 
(
	SELECT h1.* 
	FROM [DeviceBackupObjectHistory] h1
	JOIN (
		SELECT MAX(Id) Id, DeviceId,ObjectId
		FROM [DeviceBackupObjectHistory]
		WHERE CreationTime < DATEADD(dd, 1, @date)
		GROUP BY DeviceId,	ObjectId) h2
	ON h1.Id = h2.Id AND h1.DeviceId=h2.DeviceId AND h1.ObjectId=h2.ObjectId
) history ON history.DeviceId=o.DeviceId AND history.ObjectId=o.Id
LEFT JOIN (
    SELECT ReportObjectId, DeviceId, MIN(ValidRestorePointsCount) as Cnt
    FROM DeviceBackupReportObjectCopy
    WHERE Result <> 2
    GROUP BY ReportObjectId, DeviceId
) restorePointsCount ON restorePointsCount.ReportObjectId=obj.Id AND restorePointsCount.DeviceId=obj.DeviceId 
JOIN ServiceItems si ON si.ItemID = d.ItemId
{(metric == BackupReportMetric.LowSpace ? "JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = d.ID" : "") } 
WHERE 
	(@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
	AND (@result IS NULL OR  @result IS NOT NULL AND obj.Result =@result)
	AND (@category IS NULL OR  @category IS NOT NULL AND (obj.Category&@category = @category))
    {(metric == BackupReportMetric.Online ? "AND d.IsOnline = 0" : "") } 
	{(metric == BackupReportMetric.DbConnection ? "AND ds.VeeamLastConnectResult = 0" : "") } 
	{(metric == BackupReportMetric.License ? "AND DATEADD(day, 30, GETDATE())>=d.VeeamLicenseExpirationDate" : "") } 
	{(metric == BackupReportMetric.NotSeen ? $"AND DATEADD(hour, {NotSeenMetricHoursCount}, obj.LastSeenDate) < GETDATE()" : "")} 
ORDER BY u.Username, d.Name, o.ObjectName;
exec dbo.CloseCYNEDEXKey;";

            // date.Date removes the time of day, so the window runs from that midnight to the
            // next. The @ in @date is only C# verbatim-identifier syntax; the property is still
            // named date.
            var table = PrepareObjectDataTable(
                new SqlCommandBuilder()
                    .AddObject(new { userId, @date = date.Date, result, category })
                    .GetCommand(query)
                    .FillDataTable(ConnectionString));

            // Only the DbConnection variant selects ds.Settings, so the JSON can be read only in
            // this branch.
            if(metric == BackupReportMetric.DbConnection)
            {
                table.Columns.Add("ConnectError");
                // add connect error
                foreach (DataRow r in table.Rows)
                {

                    var settings = JsonConvert.DeserializeObject<DeviceSettings>(r["Settings"].ToString());
                    r["ConnectError"] = settings.VeeamLastConnectMessage;
                }
            }

            return table;
        }

        /// <summary>
        /// Returns the report history of one object up to the end of the given day, newest first.
        /// GROUP BY includes the calendar date, so each day keeps only its highest-Id report row,
        /// giving at most one row per day. Unlike GetBackupReportObjectsByDate, there is no lower
        /// date bound and no user or metric filter.
        /// </summary>
        public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
        {
            var query = @"SELECT 
	obj.CreationTime as Date,
	u.Username as UserName,
	obj.Id,
	obj.DeviceId as DeviceId,
	d.Name as DeviceName,
	o.ObjectName,
	o.Id as ObjectId,
	obj.CreationTime,
	obj.Result,
	obj.SuccessCopiesCount,
	obj.ErrorCopiesCount,	
	obj.WarningCopiesCount,
	obj.SuccessCopiesCount + obj.WarningCopiesCount + obj.ErrorCopiesCount as CopiesCount,
	obj.WarningCopiesCount + obj.ErrorCopiesCount as NotSuccessCopiesCount,
	obj.MinValidCopyCount,
	obj.MaxLastSeenDaysCount,
	obj.MinRestorePointsCount,
	obj.MinRpoDaysAllowed,
	obj.Result,
	obj.LastBackupSyncDate,
	obj.LastBackupDate,
	obj.LastSeenDate,
	obj.Category,
	history.ReasonCode,
	history.Notes,
	history.StatusCode,
    ISNULL(restorePointsCount.Cnt, 0) as RestorePointsCount
FROM DeviceBackupReportObject obj
JOIN
(
	SELECT obj.DeviceId, obj.ObjectId, MAX(obj.Id) Id
	FROM DeviceBackupReportObject obj
	JOIN DeviceBackupObject o ON o.Id = obj.ObjectId AND o.DeviceId= obj.DeviceId
	WHERE obj.CreationTime < DATEADD(day, 1, @date)
		AND (o.DeletedAt IS NULL OR o.DeletedAt IS NOT NULL AND o.DeletedAt > obj.CreationTime)
	GROUP BY obj.DeviceId, obj.ObjectId, CONVERT(date, CreationTime)
) t ON t.DeviceId= obj.DeviceId AND t.ObjectId=obj.ObjectId AND t.Id=obj.Id
JOIN Device d ON t.DeviceId = d.ID
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
JOIN DeviceBackupObject o ON obj.ObjectId = o.Id and obj.DeviceId=o.DeviceId
LEFT JOIN 
(
	SELECT h1.* 
	FROM [DeviceBackupObjectHistory] h1
	JOIN (
		SELECT MAX(Id) Id, DeviceId,ObjectId
		FROM [DeviceBackupObjectHistory]
		WHERE CreationTime < DATEADD(dd, 1, @date)
		GROUP BY DeviceId,	ObjectId) h2
	ON h1.Id = h2.Id AND h1.DeviceId=h2.DeviceId AND h1.ObjectId=h2.ObjectId
) history ON history.DeviceId=o.DeviceId AND history.ObjectId=o.Id
LEFT JOIN (
    SELECT ReportObjectId, DeviceId, MIN(ValidRestorePointsCount) as Cnt
    FROM DeviceBackupReportObjectCopy
    WHERE Result <> 2
    GROUP BY ReportObjectId, DeviceId
) restorePointsCount ON restorePointsCount.ReportObjectId=obj.Id AND restorePointsCount.DeviceId=obj.DeviceId 
WHERE 
	o.DeviceId=@deviceId AND
	o.Id = @objectId
ORDER BY obj.CreationTime DESC";
            return PrepareObjectDataTable(
                new SqlCommandBuilder()
                    .AddObject(new { deviceId, objectId, @date = date.Date })
                    .GetCommand(query)
                    .FillDataTable(ConnectionString));
        }

        /// <summary>
        /// Returns the raw history entries of one object created before the end of the given day,
        /// newest first, without joining report data.
        /// </summary>
        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            var query = @"SELECT 
    * FROM DeviceBackupObjectHistory 
WHERE
    CreationTime < DATEADD(dd, 1, @date)
    AND DeviceId=@deviceId
    AND ObjectId =@objectId
ORDER BY CreationTime DESC";
            return PrepareObjectDataTable(
                new SqlCommandBuilder()
                    .AddObject(new { deviceId, objectId, @date = date.Date })
                    .GetCommand(query)
                    .FillDataTable(ConnectionString));
        }

        /// <summary>
        /// Returns the restore points stored for one report copy of a device, newest first.
        /// </summary>
        public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { deviceId, copyId })
                .GetCommand(@"SELECT reportPoint.*
    FROM DeviceBackupReportObjectCopyRestorePoint reportPoint 
WHERE reportPoint.CopyId = @copyId AND reportPoint.DeviceId=@deviceId
ORDER BY reportPoint.CreationTime DESC")
                .All<BackupRestorePoint>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns the object's thresholds together with its newest history entry. When date is
        /// null, the newest entry overall is used; otherwise it is the newest entry created before
        /// the end of that day. The LEFT JOIN still returns the object's threshold columns when no
        /// history entry qualifies, leaving the history fields NULL. The optional transaction lets
        /// a caller read inside the same transaction it writes with.
        /// </summary>
        public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date, SqlTransaction trans = null)
        {
            var query = @"SELECT h1.*,
obj.MaxLastSeenDaysCount,
obj.MinRestorePointsCount,
obj.MinCopiesCount
FROM DeviceBackupObject obj
LEFT JOIN 
    (SELECT h1.* FROM [DeviceBackupObjectHistory] h1
	JOIN (
		SELECT MAX(Id) Id, DeviceId,ObjectId
		FROM [DeviceBackupObjectHistory]
		WHERE (@date IS NULL OR @date IS NOT NULL AND CreationTime < DATEADD(dd, 1, @date))
		GROUP BY DeviceId,	ObjectId) h2
	ON h1.Id = h2.Id AND h1.DeviceId=h2.DeviceId AND h1.ObjectId=h2.ObjectId) h1
ON h1.DeviceId=obj.DeviceId AND h1.ObjectId=obj.Id
WHERE 
    obj.DeviceId=@deviceId AND obj.Id=@objectId
";
            // date?.Date keeps a null date null, which turns off the date filter in the query.
            return new SqlCommandBuilder()
                .AddObject(new { deviceId, objectId, @date = date?.Date })
                .GetCommand(query)
                .First<BackupReportObjectHistoryItem>(ConnectionString, trans);
        }
    }
}
