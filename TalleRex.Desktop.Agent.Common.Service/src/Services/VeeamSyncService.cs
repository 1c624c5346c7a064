/*
 * Collects backup data from a SQL Server backup database and uploads it to the agent's server as
 * one JSON package, at most once per six hours. Run takes the lock and calls RunInternal, which
 * gets the connection string, tests the database, reads a time mark and queries only rows changed
 * since that mark, each query on its own SqlConnection. If sessions changed or the running-job set
 * moved, the full package is sent and the time mark and running-job cache advance; otherwise a
 * package of nulls is sent. The time mark and connection string are kept in DeviceSettings and in
 * fields that last across runs.
 */
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public partial class VeeamSyncService : Singleton<VeeamSyncService>
    {
        /// <summary>
        /// Shared by Run and ResetTimeMark, so a reset cannot clear the time mark while a run is
        /// reading or writing it.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Local time of the last run attempt; null until the first run, so the first call is never
        /// skipped.
        /// </summary>
        private DateTime? _lastSyncDate;

        /// <summary>
        /// Running-job ids from the last full package, kept for the comparison in RunInternal.
        /// </summary>
        private Guid[] _cacheRunningJobs;
        /// <summary>
        /// In-memory copy of the time mark; when null, GetTimeMark reloads it from settings or the
        /// server.
        /// </summary>
        private BackupTimeMark _cacheTimeMark;
        /// <summary>
        /// Set after the first fetch of the connection string from the server, even if that fetch
        /// gives nothing, so later runs do not ask again.
        /// </summary>
        private bool _cacheConnectionStringWasReceived;
        /// <summary>
        /// Last connection outcome reported to the server; null until the first report.
        /// </summary>
        private ConnectResult _cacheConnectResult;

        private VeeamSyncService() { }

        /// <summary>
        /// Runs at most once per six hours; calls inside that window return at once without
        /// touching the database or the service, unless forced (the server's ForceVeeamSync).
        /// </summary>
        public void Run(AgentAccessModel accessModel, bool force = false)
        {
            lock (lockObj)
            {
                // A forced call skips the window check but still waits for the lock.
                if (_lastSyncDate.HasValue && !force)
                {
                    // Example: last run at 08:00, a call at 13:59 sees 14:00 > 13:59 and returns;
                    // a call at 14:01 runs.
                    if (_lastSyncDate.Value.AddHours(6) > DateTime.Now)
                        return;
                }
                try
                {
                    RunInternal(accessModel);
                }
                finally
                {
                    // Set in finally, so a run that throws still counts and the next unforced
                    // attempt waits six hours.
                    _lastSyncDate = DateTime.Now;
                }
            }
        }

        private void RunInternal(AgentAccessModel accessModel)
        {
            var connString = GetVeeamConnectionString(accessModel);
            // A missing connection string ends the run quietly; Run still records it as a sync.
            if (string.IsNullOrEmpty(connString))
            {
                Log.Info("VeeamConnectionString is null");
                return;
            }

            // Check Veeam db
            using (var conn = new SqlConnection(connString))
            {
                try
                {
                    // Opened only to test reachability; each query below opens its own connection.
                    conn.Open();
                    // if connection is success, update device settings
                    UpdateDeviceSettingsVeeamLastConnectResult(accessModel, true, null);
                }
                catch (Exception ex)
                {
                    // if connection is failed, update device settings and return result
                    UpdateDeviceSettingsVeeamLastConnectResult(accessModel, false, ex.Message);
                    Log.Error(ex);
                    // Nothing is queried or uploaded when the database cannot be opened.
                    return;
                }
            }

            // Taken before the data queries, so rows written while they run fall after the mark
            // and are read again next time rather than lost.
            var nextTimeMark = GetNextTimeMark(connString);
            Log.Info(string.Format("NextTimeMark: {0}", nextTimeMark));
            // Without a stored mark an empty one is used, whose null times make every
            // time-filtered query below return the full history.
            var timeMark = GetTimeMark(accessModel) ?? new BackupTimeMark();
            Log.Info(string.Format("LastSessionTime: {0}, LastStorageTime: {1}", timeMark.LastSessionTime, timeMark.LastStorageTime));
            // Sessions are read first because their count, together with the running-job
            // comparison, decides whether a full package is built.
            var jobSessions = GetJobSessions(accessModel, connString, timeMark);

            var runningJobs = GetRunningJobs(connString);            
            // A full package is built when at least one new session exists or the running-job set
            // differs from the cached one, as AreRunningJobsSameInCache judges.
            if (jobSessions.Rows.Count > 0 || !AreRunningJobsSameInCache(runningJobs))
            {
                Log.Info("Preparing package...");
                var storages = GetStorages(connString, timeMark);
                var restorePoints = GetRestorePoints(connString, timeMark);
                var objects = GetObjects(connString, timeMark);
                var jobs = GetJobs(connString, timeMark);
                var activeObjectGuids = GetActiveObjectGuids(connString);
                var expirationDate = GetExpirationDate();
                // A second read catches jobs that began while the package queries ran; Union keeps
                // the first list's order and adds only new ids.
                runningJobs = runningJobs.Union(GetRunningJobs(connString)).ToArray();

                Sync(accessModel, jobs, jobSessions, storages, objects, restorePoints, activeObjectGuids, runningJobs, expirationDate);
                // The cache and time mark advance only after Sync returns, so a failed upload
                // leaves both unchanged and the same data is queried again next run.
                SaveRunningJobsToCache(runningJobs);
                UpdateTimeMark(jobSessions, storages, nextTimeMark);
            }
            else
            {
                Log.Info("Package is empty");
                // The server is still called, with every field null.
                Sync(accessModel, null, null, null, null, null, null, null, null);
            }
        }

        private DateTime GetNextTimeMark(string connString)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Earliest creation time of any session in state 5, or the server's current
                    // time if there is none. Example: if such sessions began at 10:00 and 10:30,
                    // the mark is 10:00, so the next run rereads everything after 10:00 and picks
                    // up those sessions once they end.
                    cmd.CommandText = @"SELECT 
	ISNULL(MIN(js.creation_time), GETDATE())
FROM [Backup.Model.JobSessions] js
JOIN BJobs j ON js.job_id=j.id
WHERE 
	js.state = 5
";
                    // The cast cannot meet a null because ISNULL always returns a value.
                    var res = (DateTime)cmd.ExecuteScalar();
                    Log.Info(string.Format("Next time mark: {0}", res));
                    return res;
                }
            }
        }

        private DateTime? GetExpirationDate()
        {
            // The 64-bit registry view is read; a missing value gives null and no date is sent.
            var license = Singleton<RegistryService>.Inst.GetHklmKeyX64(@"SOFTWARE\Veeam\Veeam Backup and Replication\license", "Lic1");
            if (license == null)
                return null;
            var xml = new XmlDocument();
            using (var ms = new MemoryStream((byte[])license))
            {
                xml.Load(ms);
            }
            // The element text is split into lines on carriage returns and the first line starting
            // with "Expiration date=" is taken; the part after the first '=' is the date.
            var expirationDateStr = xml.SelectSingleNode("/Licenses/License").InnerText.Split('\r').Select(o => o.Trim()).Where(o => o.StartsWith("Expiration date=")).Select(o => o.Split('=')[1]).FirstOrDefault();
            if (expirationDateStr != null)
            {
                // Example: "Expiration date=31/12/2030" gives 31 December 2030; text in any other
                // layout makes ParseExact throw a FormatException.
                return DateTime.ParseExact(expirationDateStr, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            return null;
        }

        private void Sync(AgentAccessModel accessModel, DataTable jobs, DataTable sessions, DataTable storages, DataTable objects, DataTable restorePoints, Guid[] activeObjectGuids, Guid[] runningJobs, DateTime? expirationDate)
        {
            // Property names become the JSON field names the server receives; DataTables are
            // serialized as arrays of row objects keyed by column alias.
            var data = new
            {
                Jobs = jobs,
                Sessions = sessions,
                Storages = storages,
                Objects = objects,
                RestorePoints = restorePoints,
                ActiveObjectGuids = activeObjectGuids,
                RunningJobs = runningJobs,
                LicenseExpirationDate = expirationDate
            };
            var requestStr = JsonConvert.SerializeObject(data);
            // A 15-minute timeout allows for large packages, such as a full history after a
            // time-mark reset.
            Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + "/api/v2/backup/SyncBackups", requestStr, TimeSpan.FromMinutes(15));
        }

        private DataTable GetJobs(string connString, BackupTimeMark timeMark)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // A job is sent only if it has no state-5 session, and then if it had sessions
                    // or storages after the marks, is deleted, has its schedule off, or had its
                    // schedule enabled at or after a mark. With both marks null, each ISNULL
                    // yields the column itself, so every enabled job with a schedule_enabled_time
                    // passes.
                    cmd.CommandText = @"SELECT 
	[id] as Id,
	[name] as Name,
	[is_deleted] as IsDeleted,
	[latest_result] as LatestResult,
	[description] as Description,
	[creation_date_utc] as CreationDate,
	[version] as Version,
	[type] as Type,
	[schedule_enabled] as Enabled
FROM BJobs
JOIN (
    SELECT DISTINCT j.id as StoppedJobId
    FROM [BJobs] j
    LEFT JOIN [Backup.Model.JobSessions] js ON js.job_id=j.id AND js.state=5
    WHERE js.id IS NULL
) StoppedJobs ON StoppedJobs.StoppedJobId=BJobs.id
LEFT JOIN (
    SELECT  DISTINCT [job_id] as JobId
    FROM [Backup.Model.JobSessions] js
    JOIN BJobs j ON j.id= js.job_id
    WHERE  
        js.creation_time <= js.end_time
        AND (@sessiondate IS NULL OR @sessiondate IS NOT NULL AND (js.creation_time > @sessiondate OR js.end_time>@sessiondate))
    UNION SELECT DISTINCT b.job_id as JobId
    FROM [dbo].[Backup.Model.Storages] s
    JOIN  [Backup.Model.Backups] b ON b.id = s.backup_id
    WHERE @storagedate IS NULL OR @storagedate IS NOT NULL AND (s.creation_time > @storagedate OR s.modification_time>@storagedate)
) filter
	ON filter.JobId = BJobs.id
WHERE
	filter.JobId IS NOT NULL 
    OR BJobs.is_deleted=1 
    OR BJobs.schedule_enabled=0
    OR (BJobs.schedule_enabled=1 AND BJobs.schedule_enabled_time IS NOT NULL AND (BJobs.schedule_enabled_time >= ISNULL(@sessiondate,BJobs.schedule_enabled_time) OR BJobs.schedule_enabled_time>=ISNULL(@storagedate,BJobs.schedule_enabled_time)))
";
                    // A null mark becomes DBNull, which turns the time tests into "take all".
                    cmd.Parameters.AddWithValue("@sessiondate", (!timeMark.LastSessionTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastSessionTime.Value));
                    cmd.Parameters.AddWithValue("@storagedate", (!timeMark.LastStorageTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastStorageTime.Value));

                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Jobs: {0}", res.Rows.Count));
                        return res;
                    }
                }
            }
        }

        private void UpdateDeviceSettingsVeeamLastConnectResult(AgentAccessModel accessModel, bool result, string message)
        {
            // Uploads only when the outcome or message differs from the last one sent; the cache
            // is set after the upload, so an upload that throws is retried on the next run.
            if (_cacheConnectResult != null &&
                _cacheConnectResult.Result == result &&
                _cacheConnectResult.Message == message)
                return;

            var dto = JsonConvert.SerializeObject(new { result, message });
            Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + "/api/v2/setting/UpdateDeviceSettingsVeeamLastConnectResult", dto);

            _cacheConnectResult = new ConnectResult { Result = result, Message = message };
        }

        private DataTable GetJobSessions(AgentAccessModel accessModel, string connString, BackupTimeMark timeMark)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Sessions of jobs with no state-5 session, created or ended after the mark;
                    // rows whose end_time is before creation_time are left out.
                    cmd.CommandText = @"SELECT 
	js.[id] as Id,
	[job_id] as JobId,
	[creation_time] as CreationTime,
	[end_time] as EndTime,
	[result] as Result,		
	[progress] as Progress,
	[log_xml] as LogXml,
	[reason] as Reason
FROM [Backup.Model.JobSessions] js
JOIN BJobs j ON js.job_id=j.id
JOIN (
    SELECT DISTINCT j.id as StoppedJobId
    FROM [BJobs] j
    LEFT JOIN [Backup.Model.JobSessions] js ON js.job_id=j.id AND js.state=5
    WHERE js.id IS NULL
) StoppedJobs ON StoppedJobs.StoppedJobId=j.id
WHERE 
js.creation_time <= js.end_time
AND (@date IS NULL OR @date IS NOT NULL AND (js.creation_time > @date OR js.end_time>@date))";
                    cmd.Parameters.AddWithValue("@date", (!timeMark.LastSessionTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastSessionTime));

                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Job sessions: {0}", res.Rows.Count));
                        return res;
                    }
                }
            }
        }

        private DataTable GetStorages(string connString, BackupTimeMark timeMark)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Storage files of jobs with no state-5 session, created or modified after the
                    // storage mark.
                    cmd.CommandText = @"
SELECT 
	s.id as Id,
	file_path as FilePath,
	j.id as JobId,
	s.creation_time as CreationTime,
	s.modification_time as ModificationTime,
	s.version as Version,
	s.backup_size as BackupSize,
	s.data_size as DataSize, 
	s.dedup_ratio as DedupRatio,
	s.compress_ratio as CompressRatio,
	s.type as Type
FROM [dbo].[Backup.Model.Storages] s
JOIN [Backup.Model.Backups] b ON b.id = s.backup_id
JOIN BJobs j ON b.job_id = j.id
JOIN (
    SELECT DISTINCT j.id as StoppedJobId
    FROM [BJobs] j
    LEFT JOIN [Backup.Model.JobSessions] js ON js.job_id=j.id AND js.state=5
    WHERE js.id IS NULL
) StoppedJobs ON StoppedJobs.StoppedJobId=j.id
WHERE @date IS NULL OR @date IS NOT NULL AND (s.creation_time > @date OR s.modification_time>@date)
";
                    cmd.Parameters.AddWithValue("@date", (!timeMark.LastStorageTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastStorageTime));

                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Storages: {0}", res.Rows.Count));
                        return res;
                    }
                }
            }
        }

        private DataTable GetObjects(string connString, BackupTimeMark timeMark)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Distinct objects backed up in storages created or modified after the storage
                    // mark, limited to jobs with no state-5 session and to objects having a
                    // BObjectsSensitiveInfo row.
                    cmd.CommandText = @"
SELECT 
	DISTINCT
    oibs.object_id as Id,
	obj.object_name as ObjectName
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [BObjectsSensitiveInfo] obj ON obj.bObject_id=oibs.object_id
JOIN [Backup.Model.Backups] b ON s.backup_id=b.id
JOIN BJobs j ON b.job_id = j.id
JOIN (
    SELECT DISTINCT j.id as StoppedJobId
    FROM [BJobs] j
    LEFT JOIN [Backup.Model.JobSessions] js ON js.job_id=j.id AND js.state=5
    WHERE js.id IS NULL
) StoppedJobs ON StoppedJobs.StoppedJobId=j.id
WHERE @date IS NULL OR @date IS NOT NULL AND (s.creation_time > @date OR s.modification_time>@date)
";
                    cmd.Parameters.AddWithValue("@date", (!timeMark.LastStorageTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastStorageTime));

                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Objects: {0}", res.Rows.Count));
                        return res;
                    }
                }
            }
        }

        private Guid[] GetActiveObjectGuids(string connString)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Unlike GetObjects, this has no time or job-state filter, so every object
                    // with a restore point in a job is listed on each full package.
                    cmd.CommandText = @"
SELECT 
	DISTINCT
    oibs.object_id as Id
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [BObjectsSensitiveInfo] obj ON obj.bObject_id=oibs.object_id
JOIN [Backup.Model.Backups] b ON s.backup_id=b.id
JOIN BJobs j ON b.job_id = j.id
";
                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Active objects: {0}", res.Rows.Count));
                        return res.Rows.Cast<DataRow>().Select(o => (Guid)o["Id"]).ToArray();
                    }
                }
            }
        }

        private Guid[] GetRunningJobs(string connString)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Ordered by id so the same set always gives the same array for the cache
                    // comparison.
                    cmd.CommandText = @"
SELECT distinct j.id as Id
 FROM [Backup.Model.JobSessions] js
 JOIN [BJobs] j ON js.job_id=j.id
WHERE js.state=5
";
                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Running jobs: {0}", res.Rows.Count));
                        return res.Rows.Cast<DataRow>().Select(o => (Guid)o["Id"]).OrderBy(o => o).ToArray();
                    }
                }
            }
        }

        //Points of safe storage
        private DataTable GetRestorePoints(string connString, BackupTimeMark timeMark)
        {
            using (var conn = new SqlConnection(connString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // Three steps: jobs with sessions or storages after the marks, objects with
                    // restore points in those jobs, then jobs with no state-5 session. The result
                    // is every restore point of a job with no state-5 session whose object
                    // changed, even through another job, plus all restore points of deleted jobs.
                    cmd.CommandText = @"
DECLARE @startedJobs TABLE (JobId uniqueidentifier);
INSERT INTO @startedJobs (JobId) 
SELECT  DISTINCT [job_id] as JobId
FROM [Backup.Model.JobSessions] js
JOIN BJobs j ON j.id= js.job_id
WHERE  
    js.creation_time <= js.end_time
    AND (@sessiondate IS NULL OR @sessiondate IS NOT NULL AND (js.creation_time > @sessiondate OR js.end_time>@sessiondate))
UNION SELECT DISTINCT b.job_id as JobId
FROM [dbo].[Backup.Model.Storages] s
JOIN  [Backup.Model.Backups] b ON b.id = s.backup_id
WHERE @storagedate IS NULL OR @storagedate IS NOT NULL AND (s.creation_time > @storagedate OR s.modification_time>@storagedate);

DECLARE @changedObjects TABLE (ObjectId uniqueidentifier);
INSERT INTO @changedObjects (ObjectId)
SELECT 
    DISTINCT
    oibs.object_id as Id
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [Backup.Model.Backups] b ON s.backup_id=b.id
JOIN @startedJobs j ON b.job_id = j.JobId;

DECLARE @stoppedJobs TABLE (JobId uniqueidentifier);
INSERT INTO @stoppedJobs (JobId)
SELECT DISTINCT j.id as StoppedJobId
    FROM [BJobs] j
    LEFT JOIN [Backup.Model.JobSessions] js ON js.job_id=j.id AND js.state=5
    WHERE js.id IS NULL;

SELECT 
    oibs.id as Id, 
    oibs.storage_id as StorageId,
    oibs.object_id as ObjectId,
    oibs.is_corrupted as IsCorrupted,
    oibs.is_consistent as IsConsistent,
    oibs.[state] as [State],
    oibs.[type] as [Type],
    oibs.alg as Alg,
    oibs.is_recheck_corrupted as IsRecheckCorrupted,
    oibs.creation_time as CreationTime,
    oibs.approx_size as ApproxSize,
    j.id as JobId
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [Backup.Model.Backups] b ON b.id = s.backup_id
JOIN BJobs j ON b.job_id = j.id
JOIN @stoppedJobs StoppedJobs ON StoppedJobs.JobId=j.id
LEFT JOIN @changedObjects filter ON filter.ObjectId = oibs.object_id
WHERE
    filter.ObjectId IS NOT NULL OR j.is_deleted=1
";
                    cmd.Parameters.AddWithValue("@sessiondate", (!timeMark.LastSessionTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastSessionTime.Value));
                    cmd.Parameters.AddWithValue("@storagedate", (!timeMark.LastStorageTime.HasValue ? (object)DBNull.Value : (object)timeMark.LastStorageTime.Value));
                    using (var adapter = new SqlDataAdapter(cmd))
                    {
                        var res = new DataTable();
                        adapter.Fill(res);
                        Log.Info(string.Format("Restore points: {0}", res.Rows.Count));
                        return res;
                    }
                }
            }
        }

        private BackupTimeMark GetTimeMark(AgentAccessModel accessModel)
        {
            // Prefers the mark saved in device settings, then asks the server; a null result is
            // not cached, so the next run asks again.
            return _cacheTimeMark ?? (_cacheTimeMark =
                DeviceSettingsHelper.Get<BackupTimeMark>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.VeeamBackupDateTime)
                ?? Singleton<SystemApiService>.Inst.GetFromApi<BackupTimeMark>(accessModel, "/api/v2/backup/GetBackupTimeMark"));
        }

        /// <summary>
        /// Drops the time mark (the server's ResetVeeamCheckpoint): the next run reads it from the server again,
        /// which then sends the whole history.
        /// </summary>
        public void ResetTimeMark()
        {
            lock (lockObj)
            {
                _cacheTimeMark = null;
                // Clearing the setting as well as the field makes GetTimeMark fall through to the
                // server.
                Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamBackupDateTime] = null;
            }
        }

        private void UpdateTimeMark(DataTable sessions, DataTable storages, DateTime timeMark)
        {
            // Both marks get the same value, the session-based mark from GetNextTimeMark, and are
            // saved so they outlast a restart.
            var result = _cacheTimeMark = new BackupTimeMark
            {
                LastSessionTime = timeMark,
                LastStorageTime = timeMark
            };
            DeviceSettingsHelper.Set(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.VeeamBackupDateTime, result);
        }

        private void SaveRunningJobsToCache(Guid[] runningJobs)
        {
            _cacheRunningJobs = runningJobs;
        }

        private string GetVeeamConnectionString(AgentAccessModel accessModel)
        {
            string connString = Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamConnectionString];
            // When the local setting is empty, the server's device settings are fetched once and
            // the built string is stored for later runs.
            if (string.IsNullOrEmpty(connString) && !_cacheConnectionStringWasReceived)
            {
                Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamConnectionString] = GetVeeamConnectionString(Singleton<SystemSettingsService>.Inst.GetIndividualDeviceSetting(accessModel));
                _cacheConnectionStringWasReceived = true;
            }
            return connString;
        }

        public static string GetVeeamConnectionString(EnterpriseServer.Base.WindowsAgent.DeviceSettings settings)
        {
            // Null when the feature is off or the server or database name is empty; RunInternal
            // then stops.
            if (!settings.VeeamEnabled || string.IsNullOrEmpty(settings.VeeamServer) || string.IsNullOrEmpty(settings.VeeamDb))
                return null;
            // When IntegratedSecurity is true, SqlClient signs in with the Windows account and the
            // login and password are not used.
            return new SqlConnectionStringBuilder
            {
                DataSource = settings.VeeamServer,
                InitialCatalog = settings.VeeamDb,
                UserID = settings.VeeamLogin,
                Password = settings.VeeamPass,
                IntegratedSecurity = settings.VeeamTrusted
            }.ToString();
        }

        /// <summary>
        /// Lower bounds for the time-filtered queries; null means no bound.
        /// </summary>
        class BackupTimeMark
        {
            //latest session marker
            public DateTime? LastSessionTime { get; set; }
            //latest storage marker
            public DateTime? LastStorageTime { get; set; }
        }

        /// <summary>
        /// Last reported connection outcome, compared field by field before each new report.
        /// </summary>
        class ConnectResult
        {
            public string Message { get; set; }
            public bool Result { get; set; }
        }
    }
}
