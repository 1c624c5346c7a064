/*
 * Copies backup job, session, storage, object and restore-point rows from a SQL Server backup
 * database to the agent API. Run first asks the API for a connection string and a time mark, and
 * stops if the string is empty. GetJobSessions opens the first connection, reports whether it
 * succeeded, and decides whether the other tables are read at all. Each query opens its own
 * connection and uses the time mark so that only rows created or changed after the last sync are
 * read; a null mark disables the filter. Sync then posts everything in one JSON body, with null
 * tables when there were no new sessions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Services
{
    public class VeeamSyncService
    {
        /// <summary>
        /// Supplies the API base URL and the Auth fields that every post in this class repeats.
        /// </summary>
        private readonly AgentAccessModel _accessModel;        

        public VeeamSyncService(AgentAccessModel accessModel)
        {
            _accessModel = accessModel;
        }

        public void Run()
        {
            var str = ApiHelper.GetFromApi<string>(_accessModel, "/api/WindowsAgentSettings/GetVeeamConnectionString", true);

            // With no connection string nothing is queried and nothing is posted, not even the
            // empty sync.
            if (string.IsNullOrEmpty(str))
                return;

            // The two cut-off times in this mark feed the @date-style parameters of every filtered
            // query below.
            var timeMark = ApiHelper.GetFromApi<BackupTimeMark>(_accessModel, "/api/WindowsAgentSettings/GetBackupTimeMark", true);

            // Sessions are read first because this call also reports the connect result; a
            // connection failure is reported and then rethrown out of Run.
            var sessions = GetJobSessions(str, timeMark);

            // The other tables are read only when at least one session is newer than the mark;
            // with none, Sync still posts a payload whose tables are all null.
            if (sessions.Rows.Count > 0)
            {
                var storages = GetStorages(str, timeMark);
                var restorePoints = GetRestorePoints(str, timeMark);
                var objects = GetObjects(str, timeMark);
                var jobs = GetJobs(str, timeMark);
                // This list is not date-filtered, so the server receives the full current set of
                // objects that still have restore points.
                var activeObjectGuids = GetActiveObjectGuids(str);

                Sync(jobs, sessions, storages, objects, restorePoints, activeObjectGuids);
            }
            else
                Sync(null, null, null, null, null, null);
        }

        /// <summary>
        /// Newtonsoft serializes each DataTable as an array of row objects keyed by the SQL column
        /// aliases. The null-conditionals let a missing credential or API key go out as null
        /// instead of throwing.
        /// </summary>
        private void Sync(DataTable jobs, DataTable sessions, DataTable storages, DataTable objects,
            DataTable restorePoints, Guid[] activeObjectGuids)
        {
            var credential = _accessModel.Credentials;
            var bodyString = JsonConvert.SerializeObject(new
            {
                Auth = new
                {
                    Username = credential?.Username,
                    Password = credential?.Password,
                    DeviceGuid = _accessModel.DeviceGuid,
                    ApiKey = _accessModel.ApiKey?.Key
                },
                Jobs = jobs,
                Sessions = sessions,
                Storages = storages,
                Objects = objects,
                RestorePoints = restorePoints,
                ActiveObjectGuids = activeObjectGuids
            });

            // UploadString without a method argument sends a POST; the client is disposed once the
            // response returns.
            using (var webClient = ApiHelper.WebClient())
            {
                webClient.UploadString(_accessModel.ApiUrl + "/api/WindowsAgentSettings/SyncBackups", bodyString);
            }
        }

        /// <summary>
        /// Returns jobs that have a session or a storage newer than their respective marks, joined
        /// by UNION into one id filter. Every deleted job is also returned, whatever the marks.
        /// Example: with LastSessionTime null, any job with a session whose creation_time &lt;=
        /// end_time qualifies.
        /// </summary>
        private DataTable GetJobs(string connString, BackupTimeMark timeMark)
        {
            using (var con = new SqlConnection(connString))
            {
                con.Open();

                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"SELECT 
	[id] as Id,
	[name] as Name,		
	[is_deleted] as IsDeleted,
	[latest_result] as LatestResult,		
	[description] as Description,
	[creation_date] as CreationDate,
	[version] as Version,
	[type] as Type
FROM BJobs
LEFT JOIN (
    SELECT  DISTINCT [job_id] as JobId
    FROM [Backup.Model.JobSessions] js
    JOIN BJobs j ON j.id= js.job_id
    WHERE  
        js.creation_time <= js.end_time
        AND (@sessindate IS NULL OR @sessindate IS NOT NULL AND (js.creation_time > @sessindate OR js.end_time>@sessindate))
    UNION SELECT DISTINCT b.job_id as JobId
    FROM [dbo].[Backup.Model.Storages] s
    JOIN  [Backup.Model.Backups] b ON b.id = s.backup_id
    WHERE @storatedate IS NULL OR @storatedate IS NOT NULL AND (s.creation_time > @storatedate OR s.modification_time>@storatedate)
) filter
	ON filter.JobId = BJobs.id
WHERE
	filter.JobId IS NOT NULL OR BJobs.is_deleted=1
";
                    // DBNull makes the SQL "IS NULL" branch true, so that side of the filter lets
                    // every row through.
                    command.Parameters.AddWithValue("@sessindate",
                        !timeMark.LastSessionTime.HasValue ? DBNull.Value : (object)timeMark.LastSessionTime.Value);
                    command.Parameters.AddWithValue("@storatedate",
                        !timeMark.LastStorageTime.HasValue ? DBNull.Value : (object)timeMark.LastStorageTime.Value);

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        return dataTable;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Posts whether the database connection opened; on success the message is null, on failure
        /// it is the exception text.
        /// </summary>
        private void UpdateDeviceSettingsVeeamLastConnectResult(bool result, string message)
        {
            var credential = _accessModel.Credentials;
            var bodyString = JsonConvert.SerializeObject(new
            {
                Auth = new
                {
                    Username = credential?.Username,
                    Password = credential?.Password,
                    DeviceGuid = _accessModel.DeviceGuid,
                    ApiKey = _accessModel.ApiKey?.Key
                },
                Result = result,
                Message = message
                
            });

            using (var webClient = ApiHelper.WebClient())
            {
                webClient.UploadString(_accessModel.ApiUrl + "/api/WindowsAgentSettings/UpdateDeviceSettingsVeeamLastConnectResult", bodyString);
            }
        }

        private DataTable GetJobSessions(string connString, BackupTimeMark timeMark)
        {
            using (var con = new SqlConnection(connString))
            {
                // Only Open and the result report are wrapped, so query errors further down are
                // not reported as connect failures.
                try
                {
                    con.Open();
                    UpdateDeviceSettingsVeeamLastConnectResult(true, null);
                }
                catch (Exception e)
                {
                    UpdateDeviceSettingsVeeamLastConnectResult(false, e.Message);
                    throw;
                }

                using (var command = con.CreateCommand())
                {
                    // A session is included if it started or ended after the mark. Example: with a
                    // mark of 10:00, a session from 09:50 to 10:20 is resent because its end_time
                    // is later.
                    command.CommandText = @"SELECT 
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
WHERE 
js.creation_time <= js.end_time
AND (@date IS NULL OR @date IS NOT NULL AND (js.creation_time > @date OR js.end_time>@date))";
                    command.Parameters.AddWithValue("@date",
                        !timeMark.LastSessionTime.HasValue ? DBNull.Value : (object)timeMark.LastSessionTime);

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Storage rows are reached through their backup's job and kept if they were created or
        /// modified after LastStorageTime.
        /// </summary>
        private DataTable GetStorages(string connString, BackupTimeMark timeMark)
        {
            using (var con = new SqlConnection(connString))
            {
                con.Open();

                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"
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
WHERE @date IS NULL OR @date IS NOT NULL AND (s.creation_time > @date OR s.modification_time>@date)
";
                    command.Parameters.AddWithValue("@date",
                        !timeMark.LastStorageTime.HasValue ? DBNull.Value : (object)timeMark.LastStorageTime);

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Lists each object id and name once, even when the object appears in many restore points
        /// on storages that changed since LastStorageTime.
        /// </summary>
        private DataTable GetObjects(string connString, BackupTimeMark timeMark)
        {
            using (var con = new SqlConnection(connString))
            {
                con.Open();

                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"
SELECT 
	DISTINCT
    oibs.object_id as Id,
	obj.object_name as ObjectName
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [BObjectsSensitiveInfo] obj ON obj.bObject_id=oibs.object_id
JOIN [Backup.Model.Backups] b ON s.backup_id=b.id
JOIN BJobs j ON b.job_id = j.id
WHERE @date IS NULL OR @date IS NOT NULL AND (s.creation_time > @date OR s.modification_time>@date)
";
                    command.Parameters.AddWithValue("@date",
                        !timeMark.LastStorageTime.HasValue ? DBNull.Value : (object)timeMark.LastStorageTime);

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same joins as GetObjects but has no date filter, and returns only the ids.
        /// </summary>
        private Guid[] GetActiveObjectGuids(string connString)
        {
            using (var con = new SqlConnection(connString))
            {
                con.Open();

                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"
SELECT 
	DISTINCT
    oibs.object_id as Id
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [BObjectsSensitiveInfo] obj ON obj.bObject_id=oibs.object_id
JOIN [Backup.Model.Backups] b ON s.backup_id=b.id
JOIN BJobs j ON b.job_id = j.id
";
                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        // The direct cast unboxes, so it works only when the Id column comes back
                        // as a uniqueidentifier.
                        return dataTable.Rows.Cast<DataRow>().Select(o=>(Guid)o["Id"]).ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Restore-point rows are filtered by their storage's creation or modification time, not by
        /// their own creation_time.
        /// </summary>
        private DataTable GetRestorePoints(string connString, BackupTimeMark timeMark)
        {
            using (var con = new SqlConnection(connString))
            {
                con.Open();

                using (var command = con.CreateCommand())
                {
                    command.CommandText = @"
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
	oibs.approx_size as ApproxSize
FROM [Backup.Model.OIBs] oibs
JOIN [dbo].[Backup.Model.Storages] s ON s.id=oibs.storage_id
JOIN [Backup.Model.Backups] b ON b.id = s.backup_id
JOIN BJobs j ON b.job_id = j.id
WHERE @date IS NULL OR @date IS NOT NULL AND (s.creation_time > @date OR s.modification_time>@date)
";
                    command.Parameters.AddWithValue("@date",
                        !timeMark.LastStorageTime.HasValue ? DBNull.Value : (object)timeMark.LastStorageTime);

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// Deserialized from the API; a null property means that stream has no cut-off, so its
        /// queries return all rows.
        /// </summary>
        public class BackupTimeMark
        {
            public DateTime? LastSessionTime { get; set; }
            public DateTime? LastStorageTime { get; set; }
        }
    }
}
