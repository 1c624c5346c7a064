/*
 * Reads and writes device records: IoT names, JSON device settings stored through database
 * encrypt/decrypt functions wrapped in key open and close calls, account-to-device lookups, and
 * backup state pushed for a device. SyncBackups is the entry point for backup data. It stamps the
 * device's sync date. Then, for a non-empty package, it holds a per-device named mutex and runs
 * the job, session, storage, object, restore point and active-object steps on one transaction that
 * is committed only after the last step. The settings update methods read settings once without a
 * transaction to skip no-op writes, then re-read and write under a RepeatableRead unit of work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public partial class WindowsAgentDataProvider : DataProviderBase
	{
		/// <summary>
		/// Several Device rows can share a Guid, so the row with the latest LastHeartbeat decides
		/// the name.
		/// </summary>
		public string GetDeviceIoTName(Guid deviceGuid)
			=> new SqlCommandBuilder()
				.AddObject(new { guid = deviceGuid })
				.GetCommand(@"SELECT TOP 1 IoTName FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC")
				.ExecuteScalar<string>(this.ConnectionString);

		/// <summary>
		/// Maps each non-empty IoT name of a non-deleted device to its Id.
		/// </summary>
		public Dictionary<string, int> GetActiveDeviceIoTNameMappings()
		{
			Dictionary<string, int> res = new Dictionary<string, int>();
			using (SqlDataReader reader = SqlHelper.ExecuteReader(this.ConnectionString, CommandType.Text,
				@"SELECT Id, IoTName FROM Device WHERE IoTName IS NOT NULL AND IoTName != '' AND Deleted = 0"))
			{
				while (reader.Read())
				{
					string iotName = reader["IoTName"].ToString();
					int id = (int)reader["Id"];

					// The SQL already excludes null and empty names, so this check is only a
					// second guard.
					if (!string.IsNullOrEmpty(iotName))
					{
						// TryAdd keeps the first Id read for a repeated IoTName and skips later
						// ones. The query has no ORDER BY, so which duplicate wins is up to the
						// database.
						res.TryAdd(iotName, id);
					}
				}

				return res;
			}
		}
		/// <summary>
		/// With one match that Id is returned, and with none FirstOrDefault gives 0. With several,
		/// each candidate's connection string from GetAzureIotConnectionString is compared with the
		/// argument, and 0 means none matched. Example: ids [4, 9] where only device 9's string
		/// equals the argument returns 9.
		/// </summary>
		public int GetDeviceIdByIoTName(string connectionString, string ioTName)
		{

			List<int> ids = new SqlCommandBuilder()
				.AddObject(new { ioTName })
				.GetCommand("SELECT Id FROM Device WHERE IoTName=@ioTName")
				.All<int>(this.ConnectionString);

			if (ids.Count > 1)
			{
				foreach (int id in ids)
				{
					if (this.GetAzureIotConnectionString(id) == connectionString)
					{
						return id;
					}
				}

				return 0;
			}

			return ids.FirstOrDefault();
		}
		public void SetDeviceIoTName(int id, string iotName)
			=> SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure, $@"{ObjectQualifier}SetDeviceIoTName",
				new SqlParameter("@Id", id),
				new SqlParameter("@IoTName", iotName));

		/// <summary>
		/// Serialises the whole settings object and overwrites the column. ISNULL stores the plain
		/// JSON when the encrypt function returns NULL. The key open, update and key close run as
		/// one batch inside the transaction.
		/// </summary>
		public void SetDeviceSettings(int deviceId, DeviceSettings settings)
		{
			using (SqlConnection connection = new SqlConnection(this.ConnectionString))
			{
				connection.Open();
				using (SqlTransaction trans = connection.BeginTransaction())
				{
					string json = JsonConvert.SerializeObject(settings);
					new SqlCommandBuilder()
						.AddObject(new { iD = deviceId, settings = json })
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE ID=@ID;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(this.ConnectionString, trans);
					trans.Commit();
				}
			}
		}

		/// <summary>
		/// ISNULL returns the raw column when decryption yields NULL, so unencrypted rows still
		/// read back. A missing row or empty column yields a default DeviceSettings rather than
		/// null, so callers can read fields without a null check.
		/// </summary>
		public DeviceSettings GetDeviceSettings(int deviceId, SqlTransaction trans = null)
		{
			string res = new SqlCommandBuilder()
				.AddObject(new { iD = deviceId })
				.GetCommand(@"EXEC OpenCYNEDEXKey;
SELECT ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device WHERE ID=@ID;
EXEC CloseCYNEDEXKey;")
				.ExecuteScalar<string>(this.ConnectionString, trans);

			if (!string.IsNullOrEmpty(res))
			{
				return JsonConvert.DeserializeObject<DeviceSettings>(res);
			}

			return new DeviceSettings();
		}

		/// <summary>
		/// The subquery finds each device's latest LastHeartbeat across DeviceUsers rows that have
		/// an account. Joining back on that time keeps only the newest-heartbeat rows, so a device
		/// is returned only if this account is on its newest row. Example: device 5 with rows
		/// (account 1, 10:00) and (account 2, 11:00) is returned for account 2 but not for account
		/// 1.
		/// </summary>
		public List<DeviceInfo> GetDevicesInfoByAccountId(int accountId)
			=> new SqlCommandBuilder()
				.AddObject(new { accountId })
				.GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT DISTINCT du.DeviceId, d.Name, d.Guid, d.ID, dbo.CYNEDEXDecryptBigString(di.Info) as Info
FROM DeviceUsers du
JOIN (SELECT DeviceId, MAX(LastHeartbeat) as LastHeartbeat
FROM DeviceUsers
WHERE AccountId IS NOT NULL
GROUP BY DeviceId) lastHeartbeat ON lastHeartbeat.DeviceId = du.DeviceId AND lastHeartbeat.LastHeartbeat = du.LastHeartbeat
JOIN DeviceInfoView d ON d.ID = du.DeviceId
JOIN DeviceInfo di ON di.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId
exec dbo.CloseCYNEDEXKey;")
				.All<DeviceInfo>(this.ConnectionString);

		/// <summary>
		/// Unlike GetDevicesInfoByAccountId, any DeviceUsers row for the account counts, not only
		/// the newest heartbeat row, so this can return more devices.
		/// </summary>
		public IEnumerable<int> GetDevicesByAccountId(int accountId)
			=> new SqlCommandBuilder()
				.AddObject(new { accountId })
				.GetCommand(@"SELECT DISTINCT du.DeviceId 
FROM DeviceUsers du
JOIN Device d ON d.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId")
				.All<int>(this.ConnectionString);

		/// <summary>
		/// The first read, outside any transaction, skips the write when both fields already match.
		/// The re-read inside the RepeatableRead transaction repeats the check, and the read row
		/// stays locked against changes until commit.
		/// </summary>
		public void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
		{
			DeviceSettings currentSettings = this.GetDeviceSettingsByGuid(guid);
			if (currentSettings.AdLastLoginResult == result && currentSettings.AdLastLoginMessage == message)
			{
				return;
			}

			using (UnitOfWork unitOfWork = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
			{
				var conn = unitOfWork.Connection;
				using (SqlTransaction trans = unitOfWork.Transaction)
				{
					currentSettings = this.GetDeviceSettingsByGuid(guid, trans);
					if (currentSettings.AdLastLoginResult == result && currentSettings.AdLastLoginMessage == message)
					{
						// Returning here disposes the transaction without commit, which discards a
						// transaction that only read.
						return;
					}

					// Only these two fields change. Every other setting is written back exactly as
					// read inside the transaction.
					currentSettings.AdLastLoginResult = result;
					currentSettings.AdLastLoginMessage = message;

					string settingsStr = JsonConvert.SerializeObject(currentSettings);
					// The UPDATE matches by Guid, so every Device row sharing that Guid receives
					// this JSON, although it was read from the newest-heartbeat row only.
					new SqlCommandBuilder()
						.AddObject(new { guid, settings = settingsStr })
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(this.ConnectionString, trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Same two-read pattern as UpdateDeviceSettingsAdLastLoginResult, applied to the
		/// VeeamLastConnect result and message pair.
		/// </summary>
		public void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
		{
			DeviceSettings currentSettings = this.GetDeviceSettingsByGuid(guid);
			if (currentSettings.VeeamLastConnectResult == result && currentSettings.VeeamLastConnectMessage == message)
			{
				return;
			}

			using (UnitOfWork unitOfWork = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
			{
				var conn = unitOfWork.Connection;
				using (SqlTransaction trans = unitOfWork.Transaction)
				{
					currentSettings = this.GetDeviceSettingsByGuid(guid, trans);
					if (currentSettings.VeeamLastConnectResult == result && currentSettings.VeeamLastConnectMessage == message)
					{
						return;
					}

					currentSettings.VeeamLastConnectResult = result;
					currentSettings.VeeamLastConnectMessage = message;

					string settingsStr = JsonConvert.SerializeObject(currentSettings);
					new SqlCommandBuilder()
						.AddObject(new { guid, settings = settingsStr })
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(this.ConnectionString, trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Same two-read pattern, applied to the VeeamO365LastConnect result and message pair.
		/// </summary>
		public void UpdateDeviceSettingsVeeamO365LastConnectResult(Guid guid, bool result, string message)
		{
			DeviceSettings currentSettings = this.GetDeviceSettingsByGuid(guid);
			if (currentSettings.VeeamO365LastConnectResult == result && currentSettings.VeeamO365LastConnectMessage == message)
			{
				return;
			}

			using (UnitOfWork unitOfWork = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
			{
				var conn = unitOfWork.Connection;
				using (SqlTransaction trans = unitOfWork.Transaction)
				{
					currentSettings = this.GetDeviceSettingsByGuid(guid, trans);
					if (currentSettings.VeeamO365LastConnectResult == result && currentSettings.VeeamO365LastConnectMessage == message)
					{
						return;
					}

					currentSettings.VeeamO365LastConnectResult = result;
					currentSettings.VeeamO365LastConnectMessage = message;

					string settingsStr = JsonConvert.SerializeObject(currentSettings);
					new SqlCommandBuilder()
						.AddObject(new { guid, settings = settingsStr })
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(this.ConnectionString, trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Guid-keyed counterpart of GetDeviceSettings. The newest-heartbeat row among those
		/// sharing the Guid is read, with the same plain-text fallback and the same default on
		/// empty.
		/// </summary>
		public DeviceSettings GetDeviceSettingsByGuid(Guid guid, SqlTransaction trans = null)
		{
			string res = new SqlCommandBuilder()
				.AddObject(new { guid })
				.GetCommand(@"EXEC OpenCYNEDEXKey;
SELECT TOP 1 ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC;
EXEC CloseCYNEDEXKey;")
				.ExecuteScalar<string>(this.ConnectionString, trans);

			if (!string.IsNullOrEmpty(res))
			{
				return JsonConvert.DeserializeObject<DeviceSettings>(res);
			}

			return new DeviceSettings();
		}

		/// <summary>
		/// Nulls LastBackupSyncDate, so GetBackupTimeMark returns null for both marks until the
		/// next SyncBackups stamps the date again.
		/// </summary>
		public void ForceFullBackupSync(int deviceId)
			=> new SqlCommandBuilder()
				.AddObject(new { id = deviceId, LastBackupSyncDate = (DateTime?)null })
				.GetUpdateCommand($"Device", $"id")
				.ExecuteNonQuery(this.ConnectionString);

		/// <summary>
		/// Each mark is the latest over rows of the greater of EndTime or ModificationTime and
		/// CreationTime. Example: a session created at 10:00 and ended at 10:30 counts as 10:30.
		/// One whose EndTime is NULL or earlier counts as its CreationTime. A device with no rows
		/// gets NULL through the LEFT JOIN.
		/// </summary>
		public BackupTimeMark GetBackupTimeMark(Guid guid)
			=> new SqlCommandBuilder()
				.AddObject(new { guid = guid })
				.GetCommand(@"SELECT TOP 1
	CASE WHEN Device.LastBackupSyncDate IS NULL THEN NULL ELSE sess.Date END as LastSessionTime,
	CASE WHEN Device.LastBackupSyncDate IS NULL THEN NULL ELSE storage.Date END as LastStorageTime
FROM Device
LEFT JOIN (SELECT DeviceId, MAX(CASE WHEN EndTime > CreationTime THEN EndTime ELSE CreationTime END) as Date FROM DeviceBackupJobSession GROUP BY DeviceId) as sess ON sess.DeviceId=Device.ID
LEFT JOIN (SELECT DeviceId, MAX(CASE WHEN ModificationTime > CreationTime THEN ModificationTime ELSE CreationTime END) as Date FROM DeviceBackupStorage GROUP BY DeviceId) as storage ON storage.DeviceId=Device.ID

WHERE Device.Guid =@guid ORDER BY Device.LastHeartbeat DESC")
				.First<BackupTimeMark>(this.ConnectionString);

		/// <summary>
		/// Named mutex that serialises backup syncs for one device across processes on this
		/// machine. WaitOne blocks with no timeout. An abandoned mutex is owned and returned. Any
		/// other exception yields null, and the caller then proceeds without the lock.
		/// </summary>
		private Mutex TryOpenMutex(string key)
		{
			Mutex mutex = null;
			try
			{
				mutex = new Mutex(false, key);
				mutex.WaitOne();
				return mutex;
			}
			catch (AbandonedMutexException) { return mutex; }
			catch { }

			return null;
		}
		/// <summary>
		/// ReleaseMutex throws when the calling thread does not own the mutex; that is swallowed
		/// and reported as false, and the handle is disposed either way. A null mutex means no lock
		/// was taken and counts as success.
		/// </summary>
		private bool TryCloseMutex(Mutex mutex)
		{
			if (mutex == null)
			{
				return true;
			}

			try
			{
				mutex.ReleaseMutex();
				return true;
			}
			catch { }
			finally { mutex.Dispose(); }

			return false;
		}

		/// <summary>
		/// Returns the Ids touched by this package: reported objects, objects just marked deleted,
		/// and objects referenced by restore points, with duplicates removed. If package.Objects is
		/// null the whole expression is null, even when other parts carry data.
		/// </summary>
		public Guid[] SyncBackups(ITaskManager taskManager, Guid guid, BackupPackage package)
		{

			taskManager.Write($"SyncBackups started for device guid={guid}");

			var dev = this.GetDeviceIdName(guid);
			var deviceId = dev.Key;

			taskManager.Write($"DeviceName={dev.Value}, DeviceId={deviceId}");

			taskManager.ItemName = dev.Value;

			// An empty package only writes the sync date, so no lock is taken for it.
			var mutex = package.IsEmpty ? null : TryOpenMutex(GetDeviceBackupMutexName(deviceId));
			taskManager.Write("Mutex is " + (mutex == null ? "null" : "opened") + "...");
			try
			{
				// Stamps LastBackupSyncDate on every row with this Guid outside the transaction,
				// so the stamp stays even if a later step fails. The license expiration date is
				// written only when the package carries one.
				new SqlCommandBuilder()
					.AddObject(new { guid = guid, LastBackupSyncDate = DateTime.Now })
					.AddObjectIf(new { VeeamLicenseExpirationDate = package.LicenseExpirationDate }, package.LicenseExpirationDate != null)
					.GetUpdateCommand($"Device", $"Guid")
					.ExecuteNonQuery(this.ConnectionString);

				// Starts empty so the returned union still works when the package is empty and the
				// transaction block is skipped.
				var activeObjects = Enumerable.Empty<Guid>();

				taskManager.Write($"package.IsEmpty={package.IsEmpty}...");

				if (!package.IsEmpty)
				{
					using (var conn = new SqlConnection(this.ConnectionString))
					{
						conn?.Open();
						using (var trans = conn.BeginTransaction())
						{
							taskManager.Write("SQL transaction started...");

							////Update in DB

							taskManager.Write($"SyncBackupJobs - {package.Jobs?.Length ?? 0}...");
							this.SyncBackupJobs(package.Jobs, deviceId, trans);
							taskManager.Write("SyncBackupJobs - ok...");
							taskManager.Write($"SyncBackupRunningJobs - {package.RunningJobs?.Length ?? 0}...");
							this.SyncBackupRunningJobs(package.RunningJobs, deviceId, trans);
							taskManager.Write("SyncBackupRunningJobs - ok...");
							taskManager.Write($"SyncBackupSessions - {package.Sessions?.Length ?? 0}...");
							this.SyncBackupSessions(package.Sessions, deviceId, trans);
							taskManager.Write("SyncBackupSessions - ok...");
							taskManager.Write($"SyncBackupStorages - {package.Storages?.Length ?? 0}...");
							this.SyncBackupStorages(package.Storages, deviceId, trans);
							taskManager.Write("SyncBackupStorages - ok...");
							taskManager.Write($"SyncBackupObjects - {package.Objects?.Length ?? 0}...");
							// Objects are upserted before SyncBackupActiveObjects runs. So an
							// object upserted here but absent from ActiveObjectGuids is still
							// marked deleted in the same transaction.
							this.SyncBackupObjects(package.Objects, deviceId, trans);
							taskManager.Write("SyncBackupObjects - ok...");
							taskManager.Write($"SyncBackupRestorePoints - {package.RestorePoints?.Length ?? 0}...");
							this.SyncBackupRestorePoints(package.RestorePoints, deviceId, trans);
							taskManager.Write("SyncBackupRestorePoints - ok...");
							taskManager.Write($"SyncBackupActiveObjects - {package.ActiveObjectGuids?.Length ?? 0}...");
							activeObjects = this.SyncBackupActiveObjects(package.ActiveObjectGuids, deviceId, trans);
							taskManager.Write("SyncBackupActiveObjects - ok...");

							trans?.Commit();

							taskManager.Write("SQL transaction commited...");
						}
					}
				}

				return package.Objects?.Select(o => o.Id).Union(activeObjects).Union(package.RestorePoints?.Select(o => o.ObjectId) ?? Enumerable.Empty<Guid>()).Distinct().ToArray();
			}
			finally
			{
				// Runs even when a step throws. By then, leaving the using blocks has disposed the
				// uncommitted transaction, so its work is rolled back before the mutex is
				// released.
				TryCloseMutex(mutex);
				taskManager.Write("Mutex was closed...");
			}
		}

		/// <summary>
		/// The same device Id gives the same name, so syncs for one device wait on each other while
		/// syncs for different devices do not.
		/// </summary>
		private string GetDeviceBackupMutexName(int deviceId)
			=> "DeviceBackup_" + deviceId;


		/// <summary>
		/// Upserts each object keyed by (DeviceId, Id). An existing row gets the new name, has
		/// DeletedAt cleared and is stamped as seen now; a missing row is inserted. A null array
		/// syncs nothing.
		/// </summary>
		private void SyncBackupObjects(BackupObject[] objects, int deviceId, SqlTransaction transaction)
		{
			foreach (var obj in objects ?? Enumerable.Empty<BackupObject>())
			{
				new SqlCommandBuilder()
					.AddObject(new { DeviceId = deviceId, date = DateTime.Now })
					.AddObject(obj)
					.GetCommand(@"IF EXISTS(SELECT * FROM [DeviceBackupObject] WHERE DeviceId=@deviceId AND Id=@Id)
BEGIN
	UPDATE [DeviceBackupObject] SET ObjectName=@ObjectName, DeletedAt=NULL, LastSeenDate=@date
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupObject([DeviceId], [Id], ObjectName, LastSeenDate) SELECT @DeviceId, @Id, @ObjectName, @date
END")
					.ExecuteNonQuery(this.ConnectionString, transaction);
			}
		}

		/// <summary>
		/// Soft-deletes every live object of the device whose Id is missing from activeObjects,
		/// then stamps LastSeenDate on the listed ones, all with one timestamp. A null or empty
		/// activeObjects marks every live object deleted and skips the stamp. Example: live {A, B}
		/// and active {B, C} gives A a DeletedAt, stamps B and C where rows exist, and returns [A].
		/// </summary>
		private Guid[] SyncBackupActiveObjects(Guid[] activeObjects, int deviceId, SqlTransaction transaction)
		{
			var date = DateTime.Now;

			var deletedObjects = new List<Guid>();

			// The whole list is read and the reader closed before any UPDATE runs. Another command
			// cannot run on the same connection while a reader is open unless multiple active
			// result sets are enabled.
			var dbObjects = new SqlCommandBuilder()
				.AddObject(new { DeviceId = deviceId })
				.GetCommand(@"SELECT obj.Id
    FROM DeviceBackupObject obj
    WHERE
        obj.DeviceId=@deviceId
        AND obj.DeletedAt IS NULL")
				.Execute(this.ConnectionString, transaction, cmd =>
				{
					var list = new List<Guid>();
					using (SqlDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							list.Add((Guid)reader["Id"]);
						}
					}

					return list.ToArray();
				});

			foreach (var o in dbObjects)
			{
				if (activeObjects == null || !activeObjects.Contains(o))
				{
					new SqlCommandBuilder()
						.AddObject(new { DeviceId = deviceId, date = date, id = o })
						.GetCommand($@"UPDATE [DeviceBackupObject] SET DeletedAt=@date WHERE [DeviceId]=@deviceId AND Id=@id")
						.ExecuteNonQuery(this.ConnectionString, transaction);

					// Only Ids newly marked deleted are collected; rows that were already deleted
					// were excluded by the query.
					deletedObjects.Add(o);
				}
			}

			if (activeObjects != null && activeObjects.Length > 0)
			{
				new SqlCommandBuilder()
					.AddObject(new { DeviceId = deviceId, date = date })
					.GetCommand(@"UPDATE [DeviceBackupObject] SET LastSeenDate=@date
WHERE [DeviceId]=@deviceId AND Id IN ('" + string.Join("','", activeObjects) + "')")
					.ExecuteNonQuery(this.ConnectionString, transaction);
			}

			return deletedObjects.ToArray();
		}

		/// <summary>
		/// Upserts each restore point keyed by (DeviceId, Id). CreatedAt, StorageId and ObjectId
		/// are set only on insert, and an update clears DeletedAt. A null or empty array changes
		/// nothing.
		/// </summary>
		private void SyncBackupRestorePoints(BackupRestorePoint[] restorePoints, int deviceId, SqlTransaction transaction)
		{
			var dt = DateTime.Now;

			foreach (var rp in restorePoints ?? Enumerable.Empty<BackupRestorePoint>())
			{
				new SqlCommandBuilder()
					.AddObject(new { DeviceId = deviceId, createdAt = dt })
					.AddObject(rp)
					.GetCommand($@"IF EXISTS(SELECT * FROM [DeviceBackupRestorePoint] WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE [DeviceBackupRestorePoint] SET IsCorrupted=@IsCorrupted, IsConsistent=@IsConsistent, State=@State, Type=@Type, Alg=@Alg, CreationTime=@CreationTime, ApproxSize=@ApproxSize, IsRecheckCorrupted=@IsRecheckCorrupted, JobId=@JobId, DeletedAt = NULL
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupRestorePoint([DeviceId], [Id], CreatedAt, StorageId, ObjectId, IsCorrupted, IsConsistent, State, Type, Alg, CreationTime, ApproxSize, IsRecheckCorrupted, JobId) SELECT @DeviceId, @Id, @createdAt, @StorageId, @ObjectId, @IsCorrupted, @IsConsistent, @State, @Type, @Alg, @CreationTime, @ApproxSize, @IsRecheckCorrupted, @JobId 
END")
					.ExecuteNonQuery(this.ConnectionString, transaction);
			}

			// For each (JobId, ObjectId) pair present in the package, live stored rows of that
			// pair whose Id is absent from the package are soft-deleted with the same timestamp.
			// Pairs not in the package are left alone. Example: the package holds R1 and R2 for
			// job J and object O, and R1, R2, R3 are stored live, so R3 gets DeletedAt.
			foreach (var rpGroup in (restorePoints ?? Enumerable.Empty<BackupRestorePoint>()).GroupBy(o => new { o.JobId, o.ObjectId }))
			{
				new SqlCommandBuilder()
					.AddObject(new { DeviceId = deviceId, jobId = rpGroup.Key.JobId, objectId = rpGroup.Key.ObjectId, deletedAt = dt })
					.GetCommand($@"UPDATE
DeviceBackupRestorePoint
SET DeletedAt=@deletedAt
WHERE [DeviceId]=@DeviceId AND JobId=@jobId AND ObjectId=@objectId AND DeletedAt IS NULL
AND Id NOT IN ('" + string.Join("','", rpGroup.Select(o => o.Id.ToString())) + @"')
")
					.ExecuteNonQuery(this.ConnectionString, transaction);
			}
		}
	}
}
