/*
 * Reads and maintains backup-report data for Windows agent devices in SQL Server, using a fluent
 * SqlCommandBuilder that turns anonymous objects into command parameters or column values. The one
 * write path updates a backup object's thresholds and appends a history row only when tracked
 * fields change, all inside a single repeatable-read transaction. Read methods return DataTables
 * or typed arrays for report copies, users, events, sessions, storages, restore points, jobs and
 * active objects. Several lookups take an optional transaction so they can join a caller's. A
 * cleanup method removes report data older than one year, deleting child rows before the rows they
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Text.Json;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using Microsoft.VisualBasic;
using TalleRex.EnterpriseServer.Base.Scheduling;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public partial class WindowsAgentDataProvider : DataProviderBase
	{
		/// <summary>
		/// Updates the object's archive flag and policy thresholds, then reads the newest history
		/// row inside the same transaction. A new history row is inserted only if notes, reason,
		/// status or archive flag differ from it. With no history, lastItem is null and every
		/// comparison is against null, so a row is inserted whenever any of those four fields has a
		/// value.
		/// </summary>
		public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
		{
			// Empty or whitespace-only notes become null, so "  " compares equal to stored null
			// notes and does not create a history row on its own.
			if (string.IsNullOrEmpty(item.Notes?.Trim()))
			{
				item.Notes = null;
			}

			using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
			{
				// The property is read only for its side effect and the value is discarded; keep
				// it ahead of the Transaction access.
				_ = uow.Connection;
				using (var trans = uow.Transaction)
				{
					// The properties of the anonymous object become the written values, and
					// DeviceId and Id name the key columns that pick the row.
					var cmd1 = new SqlCommandBuilder()
						.AddObject(new { DeviceId = deviceId, Id = objectId, item.IsArchived, item.MaxLastSeenDaysCount, item.MinCopiesCount, item.MinRestorePointsCount })
						.GetUpdateCommand("DeviceBackupObject", "DeviceId", "Id");

					cmd1.ExecuteNonQuery(ConnectionString, trans);

					// Passing the transaction lets the read see the update above, and under
					// RepeatableRead the rows read stay locked until commit.
					var lastItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, trans);

					if (lastItem?.Notes != item.Notes
						|| lastItem?.ReasonCode != item.ReasonCode
						|| lastItem?.StatusCode != item.StatusCode
						|| lastItem?.IsArchived != item.IsArchived)
					{
						SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, item, trans);
					}

					// Commit is reached only if every step succeeded; if anything throws,
					// disposing the uncommitted transaction rolls back the update and the insert
					// together.
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// The named threshold properties are left out of the history row; the caller writes the
		/// first three to DeviceBackupObject. CreationTime uses local server time.
		/// </summary>
		private void SetLastBackupReportObjectHistoryItemInternal(int deviceId, Guid objectId, BackupReportObjectHistoryItem item, SqlTransaction transaction)
		{
			var cmd = new SqlCommandBuilder()
				.AddObject(item, "MaxLastSeenDaysCount", "MinCopiesCount", "MinRestorePointsCount", "MinRpoDaysAllowed")
				.AddObject(new { DeviceId = deviceId, ObjectId = objectId, CreationTime = DateTime.Now })
				.GetInsertCommand("DeviceBackupObjectHistory");

			cmd.ExecuteNonQuery(ConnectionString, transaction);
		}

		/// <summary>
		/// Adds display-text columns to a report table, looking up English text by code in the
		/// dictionary below. Tables with a Result column also get result, copy-count, day-count and
		/// category-reason text; other tables get only status and reason text.
		/// </summary>
		private DataTable PrepareObjectDataTable(DataTable dt)
		{
			var dic = new Dictionary<string, string>
				{
					["BackupReport.CategoryNameFormat.1"] = "Compliant",
			["BackupReport.CategoryNameFormat.2"] = "Not compliant: device not seen for more than {0} days",
			["BackupReport.CategoryNameFormat.4"] = "Not compliant: valid restore points {3} (minimum {1})",
			["BackupReport.CategoryNameFormat.8"] = "Not compliant: valid backup copies less than required {2}",
			["BackupReport.CategoryNameFormat.16"] = "Not seen",
			["BackupReport.CategoryNameFormat.32"] = "Not compliant: last backup older than {4} days",
					["BackupReport.Result.0"] = "Success",
					["BackupReport.Result.1"] = "Warning",
					["BackupReport.Result.2"] = "Error",
					["BackupReport.Result.3"] = "Not Seen",
					["BackupReport.Status.0"] = "Optimal",
					["BackupReport.Status.1"] = "Failed",
					["BackupReport.Reason.1"] = "Reason 1",
					["BackupReport.Reason.2"] = "Reason 2",
					["BackupReport.PolicyValueFormat"] = "{0} of {1}",
					["BackupReport.NotSeen"] = "Not seen",
					["BackupReport.LastSeenDaysFormat"] = "{0} / {1}",
					["BackupReport.Today"] = "Today",
					["BackupReport.Yesterday"] = "Yesterday",
					["BackupReport.DaysAgo"] = "{0:n0} days ago"
				};

			// True when the table has no Result column, which switches to the reduced set of added
			// columns.
			var IsDeviceBackupObjectView = !dt.Columns.Contains("Result");

			if (!IsDeviceBackupObjectView)
			{
				dt.Columns.Add("ResultStr");
				dt.Columns.Add("SuccessCopiesCountStr");
				dt.Columns.Add("NumberOfDaysSinceLastSeen");
				dt.Columns.Add("NumberOfDaysSinceLastBackup");
				dt.Columns.Add("ResultReason");
			}
			
			dt.Columns.Add("StatusStr");
			dt.Columns.Add("ReasonStr");

			foreach (DataRow row in dt.Rows)
			{
				// Keys are built from the code, e.g. StatusCode 1 gives "BackupReport.Status.1",
				// which is "Failed". A code with no entry makes the indexer throw
				// KeyNotFoundException.
				row["StatusStr"] = row["StatusCode"] == DBNull.Value ? "" : dic["BackupReport.Status." + row["StatusCode"]];
				row["ReasonStr"] = row["ReasonCode"] == DBNull.Value ? "" : dic["BackupReport.Reason." + row["ReasonCode"]];

				if (!IsDeviceBackupObjectView)
				{
					// Each non-Unknown category flag set in CategoryMask is mapped to its text by
					// its integer value, and the texts are joined with ", ". If the mask has the
					// flags with values 2 and 4 set, the result is the two texts for those keys
					// separated by a comma.
					row["ResultReason"] = string.Join(", ", Enum.GetValues(typeof(BackupReportObjectCategory))
							.Cast<BackupReportObjectCategory>()
							.Where(o => o != BackupReportObjectCategory.Unknown)
							.Where(o => ((BackupReportObjectCategory)row["CategoryMask"] & o) != 0)
							.Select(o => dic["BackupReport.CategoryNameFormat." + (int)(BackupReportObjectCategory)o]));
					row["ResultStr"] = dic["BackupReport.Result." + row["Result"]];
					// With 2 successful copies and a minimum of 3 this yields "2 of 3".
					row["SuccessCopiesCountStr"] = string.Format(dic["BackupReport.PolicyValueFormat"], row["SuccessCopiesCount"], row["MinValidCopyCount"]);

					// Day counts are measured from the report row's CreationTime and rounded with
					// Math.Round's default to-even rule: 60 hours is 2.5 days and rounds to 2. A
					// missing date gives null.
					var lastSeenDaysCount = row["LastSeenDate"] != DBNull.Value ? (int?)Math.Round(((DateTime)row["CreationTime"] - (DateTime)row["LastSeenDate"]).TotalDays, 0) : null;
					var rpoDaysCount = row["LastBackupDate"] != DBNull.Value ? (int?)Math.Round(((DateTime)row["CreationTime"] - (DateTime)row["LastBackupDate"]).TotalDays, 0) : null;

					row["NumberOfDaysSinceLastSeen"] = FormatNumberOfDaysCount(lastSeenDaysCount, row["MaxLastSeenDaysCount"]);
					row["NumberOfDaysSinceLastBackup"] = FormatNumberOfDaysCount(rpoDaysCount, row["MinRpoDaysAllowed"]);
				}
			}

			return dt;
		}

		/// <summary>
		/// Returns one report object's copies, optionally filtered by result; a null result returns
		/// them all. The inner join on the job drops copies whose job row is absent, the left join
		/// keeps copies with no session, and JobIsRunning defaults to false.
		/// </summary>
		public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
		{
			var sql = @"SELECT
	copy.DeviceId,
	copy.Id,
	job.Name as JobName,
	ISNULL(job.IsRunning, CAST(0 as bit))as JobIsRunning,
	job.Enabled as JobEnabled,
	copy.LastBackupDate,
	copy.ValidRestorePointsCount,
	copy.Result AS Result,
	copy.FullBackupIsOk,
	copy.RestorePointsCountIsOk,
	copy.LastBackupIsOk,
	copy.LastBackupDateIsOk,
	copy.MinRestorePointsCount,
	session.Reason as LastJobSessionReason
FROM DeviceBackupReportObjectCopy copy
JOIN DeviceBackupJob job ON job.DeviceId = copy.DeviceId AND job.Id= copy.JobId
LEFT JOIN DeviceBackupJobSession session ON session.DeviceId = copy.DeviceId AND session.Id= copy.LastSessionId
WHERE 
	copy.ReportObjectId=@objectId
	AND copy.DeviceId=@deviceId
	AND (@result IS NULL OR  @result IS NOT NULL AND copy.Result =@result)";

			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, ObjectId = objectId, Result = result })
				.GetCommand(sql).FillDataTable(ConnectionString);
		}

		/// <summary>
		/// Returns the distinct owners of devices that have report objects created in the half-open
		/// day [date, date + 1 day). Pass a midnight value; a time part shifts the window.
		/// </summary>
		public DataTable GetBackupReportUsersByDate(DateTime date)
		{
			var sql = @"SELECT DISTINCT u.UserID, u.Username
FROM DeviceBackupReportObject obj
JOIN Device d ON obj.DeviceId = d.ID
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
WHERE obj.CreationTime >= @date AND obj.CreationTime < DATEADD(day, 1, @date)
ORDER BY u.Username";

			return new SqlCommandBuilder()
				.AddObject(new { date })
				.GetCommand(sql)
				.FillDataTable(ConnectionString);
		}

		/// <summary>
		/// Category and Vm select their own SQL, and every other view type falls through to the job
		/// query.
		/// </summary>
		public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
		{
			return new SqlCommandBuilder()
				.AddObject(new { UserId = userId, Start = start, End = end })
				.GetCommand(viewType == BackupReportViewType.Category ? GetBackupReportEvents_CategorySql :
						viewType == BackupReportViewType.Vm ? GetBackupReportEvents_VmSql : GetBackupReportEvents_JobSql)
				.All<BackupReportEvent>(ConnectionString).ToArray();
		}

		public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
		{
			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, Id = id })
				.GetSelectCommand("DeviceBackupJobSession").First<BackupJobSession>(ConnectionString);
		}

		/// <summary>
		/// Picks storages for the session's job whose creation time falls inside the session's
		/// start-to-end window, newest first by creation time and then by modification time, and
		/// returns the first. A session with a null EndTime matches no storage.
		/// </summary>
		public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
		{
			var storageSql = @"
SELECT 
storage.*
FROM DeviceBackupStorage storage
JOIN DeviceBackupJobSession session
ON session.DeviceId=storage.DeviceId AND session.JobID=storage.JobId  AND storage.CreationTime >= session.CreationTime AND storage.CreationTime <= session.EndTime
WHERE 
	session.Id=@sessionId
	AND session.DeviceId=@deviceId
ORDER BY 
	storage.CreationTime DESC, ModificationTime DESC
";

			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, SessionId = sessionId })
				.GetCommand(storageSql)
				.First<BackupStorage>(ConnectionString);
		}

		/// <summary>
		/// Returns the storage's restore points that existed at the date: created on or before it
		/// and not yet deleted at it. Each point's backup object is then loaded with a separate
		/// query per point.
		/// </summary>
		public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
		{
			var sql = @"SELECT * FROM DeviceBackupRestorePoint
WHERE
    DeviceId=@deviceId
    AND StorageId=@storageId
    AND(@date IS NULL OR (CreationTime<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
";

			var points = new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, StorageId = storageId, Date = date })
				.GetCommand(sql)
				.All<BackupRestorePointWithObject>(ConnectionString).ToArray();

			foreach (var point in points)
			{
				point.Object = new SqlCommandBuilder()
					.AddObject(new { DeviceId = deviceId, Id = point.ObjectId })
					.GetSelectCommand("DeviceBackupObject").First<BackupObject>(ConnectionString);
			}

			return points;
		}

		public BackupJob GetBackupJob(int deviceId, Guid id, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, Id = id })
				.GetSelectCommand("DeviceBackupJob").First<BackupJob>(ConnectionString, trans);
		}

		/// <summary>
		/// Returns (DeviceId, object Id) pairs for objects not deleted as of the date on devices
		/// with VeeamEnabled set and not deleted. An object deleted after the date still counts as
		/// active. The date defaults to now, so the deleted-after branch always has a value to
		/// compare with.
		/// </summary>
		public KeyValuePair<int, Guid>[] GetDeviceBackupActiveObjects(int? deviceId = null, DateTime? date = null, SqlTransaction trans = null)
		{
			date = date ?? DateTime.Now;

			var sql = @"exec dbo.OpenCYNEDEXKey;
SELECT obj.*
FROM DeviceBackupObject obj
JOIN DeviceSettingsView d ON obj.DeviceId=d.Id
JOIN Device dev ON dev.Id=obj.DeviceId
WHERE
    (@deviceId IS NULL OR @deviceId IS NOT NULL AND @deviceId=obj.DeviceId)
    AND (obj.DeletedAt IS NULL OR obj.DeletedAt IS NOT NULL AND @date IS NOT NULL AND obj.DeletedAt>ISNULL(@date, GETDATE()))
    AND d.VeeamEnabled=1
    AND dev.Deleted=0;
exec dbo.CloseCYNEDEXKey;";

			// The SELECT runs between two stored-procedure calls in one batch, and the reader
			// consumes its result set.
			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, Date = date })
				.GetCommand(sql).Execute(ConnectionString, trans, cmd =>
			{
				var list = new List<KeyValuePair<int, Guid>>();
				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						list.Add(new KeyValuePair<int, Guid>((int)reader["DeviceId"], (Guid)reader["Id"]));
					}
				}
				return list.ToArray();
			});
		}

		public int GetDeviceUserId(int deviceId)
		{
			var sql = @"SELECT
p.UserID
FROM Device d
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
WHERE d.ID=@deviceId";

			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId })
				.GetCommand(sql).ExecuteScalar<int>(ConnectionString);
		}

		/// <summary>
		/// For each running job that copied the object in reports created before the date, takes
		/// that job's copy with the highest Id and maps the job Id to its last session Id, or null.
		/// The grouping gives one row per job for the single device, so Add meets no duplicate
		/// keys.
		/// </summary>
		private Dictionary<Guid, Guid?> GetBackupRunningJobsPreviousSessions(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
		{
			var sql = @"SELECT copy.JobId, copy.LastSessionId
FROM DeviceBackupReportObjectCopy copy
JOIN
(
SELECT copy.JobId, copy.DeviceId, MAX(copy.Id) as Id
FROM DeviceBackupReportObjectCopy copy
JOIN DeviceBackupReportObject obj ON obj.Id = copy.ReportObjectId and obj.DeviceId=copy.DeviceId
JOIN DeviceBackupJob job ON job.DeviceId = copy.DeviceId AND job.Id = copy.JobId
WHERE 
	obj.DeviceId=@deviceId 
	AND obj.ObjectId = @objectId 
	AND obj.CreationTime < @date
	AND job.IsRunning = 1
GROUP BY copy.JobId, copy.DeviceId) t
ON copy.Id = t.Id AND copy.DeviceId=t.DeviceId
";

			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, ObjectId = objectId, Date = date })
				.GetCommand(sql)
				.Execute(ConnectionString, trans, cmd =>
				{
					var restultSet = new Dictionary<Guid, Guid?>();
					using (var dataReader = cmd.ExecuteReader())
					{
						while (dataReader.Read())
						{
							restultSet.Add((Guid)dataReader["JobId"], dataReader["LastSessionId"] != DBNull.Value ? (Guid?)dataReader["LastSessionId"] : (Guid?)null);
						}
					}
					return restultSet;
				});
		}

		/// <summary>
		/// Uses the same latest-copy-per-running-job selection as the method above, but returns the
		/// restore points recorded for those copies, with RestorePointId returned as Id.
		/// </summary>
		private BackupRestorePoint[] GetBackupRunningJobsPreviousRestorePoints(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
		{
			var sql = @"SELECT 
	point.RestorePointId as Id,
	point.StorageId,
	point.ObjectId,
	point.IsCorrupted,
	point.IsConsistent,
	point.State,
	point.Type,
	point.Alg,
	point.IsRecheckCorrupted,
	point.CreationTime,
	point.ApproxSize,
	point.JobId
FROM DeviceBackupReportObjectCopyRestorePoint point
JOIN
(
SELECT copy.JobId, copy.DeviceId, MAX(copy.Id) as Id
FROM DeviceBackupReportObjectCopy copy
JOIN DeviceBackupReportObject obj ON obj.Id = copy.ReportObjectId and obj.DeviceId=copy.DeviceId
JOIN DeviceBackupJob job ON job.DeviceId = copy.DeviceId AND job.Id = copy.JobId
WHERE 
	obj.DeviceId=@deviceId 
	AND obj.ObjectId = @objectId 
	AND obj.CreationTime < @date
	AND job.IsRunning = 1
GROUP BY copy.JobId, copy.DeviceId) t
ON point.CopyId = t.Id AND point.DeviceId=t.DeviceId
";

			return new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId, ObjectId = objectId, Date = date })
				.GetCommand(sql).All<BackupRestorePoint>(ConnectionString, trans).ToArray();
		}

		/// <summary>
		/// The cutoff is local midnight one year before today. The statements delete in dependency
		/// order: copy restore-point links, copies, report objects, then orphaned restore points,
		/// storages and sessions. Each runs as its own command with a 1000-second timeout and no
		/// shared transaction, so a failure leaves earlier deletions in place, and running the
		/// method again resumes the work.
		/// </summary>
		public void ClearOldDeviceBackupReports()
		{
			DateTime date = DateTime.Now.Date.AddYears(-1);

			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete point
from DeviceBackupReportObjectCopyRestorePoint point
join DeviceBackupReportObjectCopy copy ON copy.Id = point.CopyId AND copy.DeviceId = point.DeviceId 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime <@date
").ExecuteNonQuery(ConnectionString);

			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete copy
from DeviceBackupReportObjectCopy copy 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime < @date
").ExecuteNonQuery(ConnectionString);

			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete from DeviceBackupReportObject where CreationTime <@date
").ExecuteNonQuery(ConnectionString);

			// Only restore points already marked deleted are removed, and only when no remaining
			// copy restore-point row on the same device references them; the links deleted above
			// no longer hold them.
			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete from DeviceBackupRestorePoint where CreatedAt < @date and DeletedAt is not null and Id not in (select RestorePointId from DeviceBackupReportObjectCopyRestorePoint WHERE DeviceId=DeviceBackupRestorePoint.DeviceId)
").ExecuteNonQuery(ConnectionString);

			// A storage is kept while any restore point on its device still references it, so this
			// statement must follow the restore-point delete.
			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete from DeviceBackupStorage where CreationTime < @date AND Id NOT IN (SELECT StorageId FROM DeviceBackupRestorePoint WHERE DeviceId=DeviceBackupStorage.DeviceId)
").ExecuteNonQuery(ConnectionString);

			// The IS NOT NULL filter matters: NOT IN against a subquery that returns a null
			// matches nothing, and no session would be deleted.
			new SqlCommandBuilder()
				.AddObject(new { date })
				.SetTimeout(1000)
				.GetCommand(@"
delete from DeviceBackupJobSession where CreationTime < @date AND ID NOT IN (SELECT LastSessionId FROM DeviceBackupReportObjectCopy WHERE DeviceId=DeviceBackupJobSession.DeviceId AND LastSessionId IS NOT NULL)
")
				.ExecuteNonQuery(ConnectionString);
		}
	}
}
