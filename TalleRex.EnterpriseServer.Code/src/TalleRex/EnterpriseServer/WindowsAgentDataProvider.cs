/*
 * Reads and writes agent device data in SQL Server: device rows and heartbeats, device users and
 * commands, per-device settings kept as JSON, agent setting profiles, and the backup jobs,
 * sessions, storages, objects and restore points that devices push. Simple operations call stored
 * procedures through SqlHelper, and the rest build SQL with SqlCommandBuilder, which turns the
 * properties of the anonymous objects it is given into @parameters. SyncBackups writes a device's
 * backup package in one transaction. GenerateDeviceBackupReport later reads those same tables to
 * store a daily report per object, with its copies and restore points, and the two serialize on
 * the same per-device named mutex. The report readers then pass rows through
 * PrepareObjectDataTable to add display text columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.Providers.WinAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Data.Common;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Holds static members, callable without an instance, next to instance members; both kinds run
	/// against the same ConnectionString, and every query here opens its own connection unless a
	/// SqlTransaction is passed in.
	/// </summary>
	public class WindowsAgentDataProvider : DataProviderBase<WindowsAgentDataProvider>
	{
		private const string GetBackupReportEvents_JobSql = @"
SELECT 
	CAST(d.Id as varchar(36)) + '|' + CAST(s.Id as varchar(36)) as Id,
    CASE WHEN @userId IS NULL THEN (u.Username + ' ' COLLATE  Latin1_General_CI_AS) ELSE '' END + '[' + d.Name + ']: ' + j.Name as Name,
	s.CreationTime as [Start],
	s.EndTime as [End],
	CASE WHEN corruptedSessions.Id IS NOT NULL THEN 2 ELSE s.Result END as Result
FROM DeviceBackupJobSession s
JOIN DeviceBackupJob j ON j.Id = s.JobId
JOIN Device d ON j.DeviceId = d.ID
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
LEFT JOIN (SELECT DISTINCT  session.Id, session.DeviceId
FROM DeviceBackupRestorePoint p 
JOIN DeviceBackupStorage s ON s.Id= p.StorageId AND s.DeviceId= p.DeviceId
JOIN DeviceBackupJobSession session ON session.DeviceId=s.DeviceId AND session.JobID=s.JobId  AND s.CreationTime >= session.CreationTime AND s.CreationTime <= session.EndTime
WHERE p.IsCorrupted = 1) corruptedSessions ON corruptedSessions.Id=s.Id AND corruptedSessions.DeviceId=s.DeviceId
WHERE 
    s.Result>=0
    AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    AND (s.CreationTime >= @start AND s.CreationTime <= @end OR s.EndTime >= @start AND s.EndTime <= @end)
";

		/// <summary>
		/// Calendar events for the per-object view. For each device, object and day it keeps only
		/// the report row with the highest Id, and skips objects that were already deleted when
		/// that report was made. It then counts those rows per day and Result, giving one all-day
		/// event per pair: Id is "date|result", Name is the count, and EventOrder equals Result.
		/// </summary>
		private const string GetBackupReportEvents_VmSql = @"
SELECT 
	cast(t.CreationTime as varchar) + '|' + CAST(t.Result as varchar) as Id,
	CAST(t.Cnt as nvarchar) as Name,
	t.CreationTime as [Start],
	t.CreationTime as [End],
	t.Result,
	CAST(1 as bit) as AllDay,
    t.Result as EventOrder
FROM 
(
	SELECT 
		CONVERT(date, CreationTime) as CreationTime,
		Result as Result,
		COUNT(*) as Cnt
	FROM
	(
		SELECT 
			obj.DeviceId as DeviceId,
			obj.CreationTime,
			obj.Result
		FROM DeviceBackupReportObject obj
		JOIN
		(
			SELECT obj.DeviceId, obj.ObjectId, MAX(obj.Id) Id
			FROM DeviceBackupReportObject obj
			JOIN DeviceBackupObject o ON o.Id = obj.ObjectId AND o.DeviceId= obj.DeviceId
			WHERE obj.CreationTime >= @start AND obj.CreationTime <= @end
				AND (o.DeletedAt IS NULL OR o.DeletedAt IS NOT NULL AND o.DeletedAt > obj.CreationTime)
			GROUP BY obj.DeviceId, obj.ObjectId, CONVERT(date, CreationTime)
		) t ON t.DeviceId= obj.DeviceId AND t.ObjectId=obj.ObjectId AND t.Id=obj.Id
		JOIN Device d ON t.DeviceId = d.ID
		JOIN ServiceItems items ON items.ItemID = d.ItemID
		JOIN Packages p ON p.PackageID = items.PackageID
		JOIN Users u ON u.UserID = p.UserID
		WHERE 
			(@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
	) t
	GROUP BY
		CONVERT(date, CreationTime),
		Result
) t
WHERE
	t.Cnt>0
";

		/// <summary>
		/// Calendar events per compliance category. Category is a bit mask, so joining it against
		/// 1, 2, 4, 8 and 16 counts one row under each bit it has set: a row with Category 6 is
		/// counted under 2 and under 4. Result maps category 1 to 0, 16 to 3 and every other
		/// category to 2. PolicyValue is the threshold that belongs to the category, and it is NULL
		/// for 1 and 16. Grouping by PolicyValue splits one day into separate events when objects
		/// were judged under different thresholds.
		/// </summary>
		private const string GetBackupReportEvents_CategorySql = @"
SELECT 
	cast(t.CreationTime as varchar) + '|' + CAST(t.Category as varchar) as Id,
	CAST(t.Category as nvarchar) as NameFormatResourceKey,
	CAST(t.Cnt as nvarchar) as Name,
	t.CreationTime as [Start],
	t.CreationTime as [End],
	CASE WHEN t.Category=1 THEN 0 WHEN t.Category=16 THEN 3 ELSE 2 END as Result,
	CAST(1 as bit) as AllDay,
	t.Category as EventOrder,
	t.PolicyValue
FROM 
(
	SELECT 
		CONVERT(date, CreationTime) as CreationTime,
		Category,
		CASE 
			WHEN Category=2 THEN MaxLastSeenDaysCount 
			WHEN Category=4 THEN MinRestorePointsCount 
			WHEN Category=8 THEN MinValidCopyCount
		END as PolicyValue, 
		COUNT(*) as Cnt	
	FROM
	(
		SELECT 
			obj.DeviceId as DeviceId,
			obj.CreationTime,
			c.Category,
			obj.MinRestorePointsCount,
			obj.MinValidCopyCount,
			obj.MaxLastSeenDaysCount
		FROM DeviceBackupReportObject obj
		JOIN
		(
			SELECT obj.DeviceId, obj.ObjectId, MAX(obj.Id) Id
			FROM DeviceBackupReportObject obj
			JOIN DeviceBackupObject o ON o.Id = obj.ObjectId AND o.DeviceId= obj.DeviceId
			WHERE obj.CreationTime >= @start AND obj.CreationTime <= @end
				AND (o.DeletedAt IS NULL OR o.DeletedAt IS NOT NULL AND o.DeletedAt > obj.CreationTime)
			GROUP BY obj.DeviceId, obj.ObjectId, CONVERT(date, CreationTime)
		) t ON t.DeviceId= obj.DeviceId AND t.ObjectId=obj.ObjectId AND t.Id=obj.Id
		JOIN (SELECT 1 as Category UNION SELECT 2 UNION SELECT 4 UNION SELECT 8 UNION SELECT 16) c ON (obj.Category & c.Category) = c.Category
		JOIN Device d ON t.DeviceId = d.ID
		JOIN ServiceItems items ON items.ItemID = d.ItemID
		JOIN Packages p ON p.PackageID = items.PackageID
		JOIN Users u ON u.UserID = p.UserID
		WHERE 
			(@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
	) t
	GROUP BY
		CONVERT(date, CreationTime),
		Category,
		CASE 
			WHEN Category=2 THEN MaxLastSeenDaysCount 
			WHEN Category=4 THEN MinRestorePointsCount 
			WHEN Category=8 THEN MinValidCopyCount
		END
) t
WHERE
	t.Cnt>0
";

		/// <summary>
		/// Hours since an object's LastSeenDate after which it counts as not seen. It is passed as
		/// a SQL parameter in GetDeviceBackupMetrics and written straight into the SQL text in
		/// GetBackupReportObjectsByDate.
		/// </summary>
		private const int NotSeenMetricHoursCount = 72;

		#region Devices

		/// <summary>
		/// Returns an open reader from SqlHelper. The caller must read it and dispose it, and
		/// closing the reader also releases the connection SqlHelper opened for it.
		/// </summary>
		public static IDataReader GetDevice(int id, bool withInfo)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevice",
				new SqlParameter("@Id", id),
				new SqlParameter("@WithInfo", withInfo));
		}

		/// <summary>
		/// Same as GetDevice, but looks the device up by its Guid instead of its numeric id.
		/// </summary>
		public static IDataReader GetDeviceByGuid(Guid guid, bool withInfo)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceByGuid",
				new SqlParameter("@DeviceGuid", guid),
				new SqlParameter("@WithInfo", withInfo));
		}

		/// <summary>
		/// The filter and sort column names go through VerifyColumnName, and the filter value goes
		/// through VerifyColumnValue, before the procedure receives them. A null deleted argument
		/// becomes a parameter with no value.
		/// </summary>
		public static IDataReader GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows, bool? deleted, bool withInfo)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevicesPaged", 60,
				new SqlParameter("@ItemID", itemId),
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows),
				new SqlParameter("@Deleted", deleted),
				new SqlParameter("@WithInfo", withInfo));
		}

		/// <summary>
		/// Same contract as GetDevicesPaged, with two more parameters: the organization location,
		/// and an optional settings profile id.
		/// </summary>
		public static IDataReader GetDevicesGridPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows, bool? deleted, bool withInfo, int organizationLocationId, int? settingId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevicesGridPaged", 60,
				new SqlParameter("@ItemID", itemId),
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows),
				new SqlParameter("@Deleted", deleted),
				new SqlParameter("@WithInfo", withInfo),
				new SqlParameter("@OrganizationLocationId", organizationLocationId),
				new SqlParameter("@SettingId", settingId));
		}

		/// <summary>
		/// Creates or updates the device row through the SetDevice procedure and casts its scalar
		/// result to int. The cast throws when the procedure returns no value. A null settingId is
		/// sent as DBNull.Value, so the procedure gets SQL NULL instead of a parameter with no
		/// value, which ADO.NET would treat as not supplied.
		/// </summary>
		public static int SetDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int accountId, int itemId, string info, bool firstHeartbeat,
			int? settingId)
		{
			return (int)SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDevice",
				new SqlParameter("@UserGuid", userGuid),
				new SqlParameter("@DeviceGuid", deviceGuid),
				new SqlParameter("@DeviceType", (int)deviceType),
				new SqlParameter("@UserName", userName),
				new SqlParameter("@DeviceName", deviceName),
				new SqlParameter("@AccountID", accountId),
				new SqlParameter("@ItemID", itemId),
				new SqlParameter("@Info", info),
				new SqlParameter("@FirstHeartbeat", firstHeartbeat),
				new SqlParameter("@SettingId", settingId.HasValue ? (object) settingId.Value : DBNull.Value));
		}

		/// <summary>
		/// Sets the device's last heartbeat through a stored procedure, identified only by the
		/// device Guid.
		/// </summary>
		public static void UpdateLastHeartbeat(Guid deviceGuid)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLastHeartbeat",
				new SqlParameter("@DeviceGuid", deviceGuid));
		}

		public static void LightHeartbeat(Guid deviceGuid, Guid? userGuid)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeviceLightHeartbeat",
				new SqlParameter("@DeviceGuid", deviceGuid),
				new SqlParameter("@UserGuid", userGuid.HasValue ? (object) userGuid.Value : DBNull.Value));
		}

		/// <summary>
		/// Removes the device through the DeleteDevice procedure. MarkDeviceAsDeleted below only
		/// sets a flag.
		/// </summary>
		public static void DeleteDevice(int id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDevice",
				new SqlParameter("@Id", id));
		}

		/// <summary>
		/// Sets or clears the Deleted flag. The flag is what ForeachDeletedDevicesForClearIoT and
		/// several queries below filter on.
		/// </summary>
		public static void MarkDeviceAsDeleted(int id, bool deleted)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MarkDeviceAsDeleted",
				new SqlParameter("@Id", id),
				new SqlParameter("@Deleted", deleted));
		}

		/// <summary>
		/// Walks every deleted device that still has an IoTName and whose last heartbeat is more
		/// than 7 days old, and decides whether its IoT name can be released. Every failure is
		/// written as a warning and never thrown, so one bad device does not stop the others.
		/// </summary>
		public static void ForeachDeletedDevicesForClearIoT(Func<int, string, bool> iteration)
		{
			try
			{
				// NOLOCK reads rows that may be uncommitted, and the 7-day cutoff uses the
				// database server's clock through GETDATE().
				var devices = new SqlCommandBuilder().GetCommand(@"SELECT Id, IoTName FROM Device WITH (NOLOCK) WHERE Deleted =1 and IoTName is not null and LastHeartbeat < dateadd(day, -7, GETDATE())")
					.All<DeviceInfo>(ConnectionString);
				foreach (var device in devices)
				{
					try
					{
						// True when some other device row, deleted or not, still carries the same
						// IoTName.
						var countExceptId = new SqlCommandBuilder().AddObject(new {device.ID, device.IoTName})
							.GetCommand("SELECT Id FROM Device WITH (NOLOCK) WHERE IoTName=@IoTName AND Id<>@ID")
							.Any(ConnectionString);

						// When the name is shared, only this row's name is cleared and the
						// callback is not called, so the registration the other device uses is
						// left alone.
						if (countExceptId)
						{
							SetDeviceIoTName(device.ID, null);
						}

						else
						{
							// The callback gets the device id and IoT name, and the name is
							// cleared only when it returns true. On false the row stays and is
							// offered again on the next run.
							if (iteration(device.ID, device.IoTName))
							{
								SetDeviceIoTName(device.ID, null);
							}
						}
                    }
					catch (Exception ex)
					{
						// The per-device catch logs the error and the loop goes on to the next
						// device.
						TaskManager.WriteWarning($"ForeachDeletedDevicesForClearIoT failed (for deviceId={device.ID}): " + ex);
                    }
				}
            }
			catch (Exception ex)
			{
				// This outer catch covers a failure of the first query, when there is no device
				// list to walk.
				TaskManager.WriteWarning("ForeachDeletedDevicesForClearIoT failed: " + ex);
            }
		}	

		public static void SetDeviceInfo(int id, string info)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceInfo",
				new SqlParameter("@Id", id),
				new SqlParameter("@Info", info));
		}

		/// <summary>
		/// Calls the procedure without the ObjectQualifier prefix. A NULL or missing result turns
		/// into "0", which gives location 0. Any non-integer text gives -1. Example: "17" gives 17,
		/// no row gives 0, and "abc" gives -1.
		/// </summary>
		public static int GetLocationByIPAddress(string ipAddress)
		{
			var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, "GetLocationByIPAddress",
				new SqlParameter("@IPAddress", ipAddress))?.ToString() ?? "0";
			int locationId = 0;
			if (!int.TryParse(result, out locationId))
				return -1;

			return locationId;
		}

		public static List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId = 0)
		{
			return ObjectUtils.CreateListFromDataReader<DeviceUserInfo>(SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceUsers",
				new SqlParameter("@DeviceId", deviceId),
				new SqlParameter("@ItemId", itemId)));
		}

		/// <summary>
		/// Fills one DeviceUserInfo from the first row the procedure returns for that user Guid.
		/// </summary>
		public static DeviceUserInfo GetDeviceUser(Guid guid)
		{
			return ObjectUtils.FillObjectFromDataReader<DeviceUserInfo>(SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceUser",
				new SqlParameter("@Guid", guid)));
		}

		/// <summary>
		/// Stores the antivirus status string for the device user with this Guid, through a stored
		/// procedure.
		/// </summary>
		public static void SetDeviceAntivirusStatus(Guid guid, string status)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceAntivirusStatus",
				new SqlParameter("@Guid", guid),
				new SqlParameter("@AntivirusStatus", status));
		}

		/// <summary>
		/// Stores the API key for the device with this Guid, through the SetDeviceApiKey procedure.
		/// </summary>
		public static void SetDeviceApiKey(Guid guid, string apiKey)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceApiKey",
				new SqlParameter("@Guid", guid),
				new SqlParameter("@ApiKey", apiKey));
		}

		/// <summary>
		/// Reads the IoTName of the device with this Guid, using a NOLOCK read.
		/// </summary>
		public static string GetDeviceIoTName(Guid deviceGuid)
		{
			return new SqlCommandBuilder()
				.AddObject(new {guid = deviceGuid})
				.GetCommand(@"SELECT IoTName FROM Device with (NOLOCK) WHERE Guid=@guid")
				.ExecuteScalar<string>(ConnectionString);
		}

	    /// <summary>
	    /// Here connectionString is an IoT connection string to compare against, not the database
	    /// connection. With zero matching devices the result is 0, because FirstOrDefault on an
	    /// empty int list gives 0. With exactly one match that id is returned.
	    /// </summary>
	    public int GetDeviceIdByIoTName(string connectionString, string ioTName)
	    {
	        var deviceIds = new SqlCommandBuilder()
	            .AddObject(new {ioTName})
	            .GetCommand("SELECT Id FROM Device with (NOLOCK) WHERE IoTName=@ioTName")
	            .All<int>(ConnectionString);

	        if (deviceIds.Count <= 1)
	            return deviceIds.FirstOrDefault();

	        // When several devices share the IoT name, each one costs one procedure call until the
	        // first device whose IoT connection string equals the given one.
	        foreach (var id in deviceIds)
	        {
	            if (GetAzureIotConnectionString(id) == connectionString)
	            {
	                return id;
	            }
	        }

	        // Several devices carry the name, but none of them has a matching connection string.
	        return 0;
	    }

		/// <summary>
		/// Passing null clears the name. ForeachDeletedDevicesForClearIoT uses it that way.
		/// </summary>
		public static void SetDeviceIoTName(int id, string iotName)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceIoTName",
				new SqlParameter("@Id", id),
				new SqlParameter("@IoTName", iotName));
		}

		#endregion

		#region Device commands

		/// <summary>
		/// Pages the commands for one device and one device user. Column names and the filter value
		/// are checked the same way as for device paging.
		/// </summary>
		public static IDataReader GetDeviceCommandsPaged(int deviceId, int deviceUserId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceCommandsPaged",
				new SqlParameter("@DeviceId", deviceId),
				new SqlParameter("@DeviceUserId", deviceUserId),
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows));
		}

		/// <summary>
		/// Same as GetDeviceCommandsPaged, but for every user of the device.
		/// </summary>
		public static IDataReader GetDeviceCommandsPagedByDeviceId(int deviceId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceCommandsPagedByDeviceId",
				new SqlParameter("@DeviceId", deviceId),
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows));
		}

		/// <summary>
		/// Returns an open reader over the single command; the caller must read it and dispose it.
		/// </summary>
		public static IDataReader GetDeviceCommandById(int commandId)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceCommandById",
				new SqlParameter("@ID", commandId));
		}

		/// <summary>
		/// Queues a command. serializedContent is stored as given, so the reader of the command has
		/// to understand its format.
		/// </summary>
		public static void AddDeviceCommand(int deviceId, int deviceUserId, string commandType, string serializedContent)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDeviceCommand",
				new SqlParameter("@DeviceId", deviceId),
				new SqlParameter("@DeviceUserId", deviceUserId),
				new SqlParameter("@CommandType", commandType),
				new SqlParameter("@SerializedContent", serializedContent));
		}

		/// <summary>
		/// Removes one queued command by its id.
		/// </summary>
		public static void DeleteDeviceCommand(int id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceCommand",
				new SqlParameter("@ID", id));
		}

		#endregion

		#region Device Settings

		/// <summary>
		/// Returns AccountId by user principal name and itemId or device ident
		/// </summary>
		/// <param name="deviceId">Device ID</param>
		/// <param name="itemId">Organization id</param>
		/// <param name="username">User principal name without domain name</param>
		/// <returns>Account ID or 0 if not exists</returns>
		public int AccountIdByUserPrincipalName(int? deviceId, int? itemId, string username)
		{
			// Matches either the exact user principal name or any name that starts with username
			// followed by '@'. A null deviceId or itemId is replaced by -1, so that side matches
			// no device, and the lookup falls back to the other side. TOP 1 has no ORDER BY, so
			// when several mapped accounts match, which one comes back is not fixed. The
			// decrypting view is read between OpenCYNEDEXKey and CloseCYNEDEXKey in the same
			// batch.
			return new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					username,
					itemId
				})
				.GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT TOP 1 users.MappedAccountId 
FROM RemoteAdUsersDecrypted users
JOIN Device device with (NOLOCK) ON device.ID = users.DeviceId
WHERE 
	(device.ID=ISNULL(@deviceId,-1) OR device.ItemId=ISNULL(@itemId,-1))
	AND (users.UserPrincipalName=@username OR users.UserPrincipalName LIKE (@username + '@%'))
	AND users.MappedAccountId IS NOT NULL
exec dbo.CloseCYNEDEXKey;")
				.ExecuteScalar<int>(ConnectionString);
	    }

		/// <summary>
		/// Saves device settings as serialized object
		/// </summary>
		/// <param name="deviceId">Device ID</param>
		public static void SetDeviceSettings(int deviceId, DeviceSettings settings)
		{
			// ISNULL stores the plain JSON when CYNEDEXEncryptString returns NULL. The read side uses
			// the same fallback when decrypting.
			var js = new JavaScriptSerializer();
			// The transaction wraps a single UPDATE, so the key open, the write and the key close
			// succeed or fail together.
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var tran = conn.BeginTransaction())
				{
					new SqlCommandBuilder()
						.AddObject(new {ID = deviceId, Settings = js.Serialize(settings)})
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE ID=@ID;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(ConnectionString, tran);
					// Without this commit, disposing the transaction rolls the update back.
					tran.Commit();
				}
            }
	    }

		/// <summary>
		/// Returns device settings deserialized object
		/// </summary>
		/// <param name="deviceId">Device ID</param>
		/// <returns>Windows Agent Device Settings Object</returns>
	    public static DeviceSettings GetDeviceSettings(int deviceId, SqlTransaction trans = null)
	    {
			// Reads through NOLOCK, and passes trans when the caller is inside a transaction.
			// ISNULL falls back to the raw column when decryption gives NULL, which matches how
			// SetDeviceSettings writes.
			var res = new SqlCommandBuilder()
				.AddObject(new {ID = deviceId})
				.GetCommand(@"EXEC OpenCYNEDEXKey;
SELECT ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device with (NOLOCK) WHERE ID=@ID;
EXEC CloseCYNEDEXKey;")
				.ExecuteScalar<string>(ConnectionString, trans);

			// A NULL or empty column counts as "no settings yet" and yields a DeviceSettings with
			// default values instead of null.
			if (!string.IsNullOrEmpty(res))
			{
				var js = new JavaScriptSerializer();
				return js.Deserialize<DeviceSettings>(res);
			}

			return new DeviceSettings();
	    }

        /// <summary>
        /// For each device it keeps only the device-user rows that have the device's latest
        /// LastHeartbeat among rows with an account set. A device is returned only when this
        /// account was its most recent signed-in user; if two users share the same latest
        /// heartbeat, both count. Deleted devices are left out, and Info is decrypted.
        /// </summary>
        public List<DeviceInfo> GetDevicesInfoByAccountId(int accountId)
        {
            return new SqlCommandBuilder().AddObject(new { accountId }).GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT DISTINCT du.DeviceId, d.Name, d.Guid, d.ID, dbo.CYNEDEXDecryptBigString(d.Info) as Info
FROM (SELECT du.* FROM DeviceUsers du
JOIN (SELECT 
	DeviceId, 
	MAX(LastHeartbeat) as LastHeartbeat
FROM DeviceUsers
WHERE AccountID IS NOT NULL
GROUP BY DeviceId) l ON l.LastHeartbeat = du.LastHeartbeat AND l.DeviceId = du.DeviceId
WHERE du.AccountID IS NOT NULL) du
JOIN Device d ON d.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId
exec dbo.CloseCYNEDEXKey;")
               .All<DeviceInfo>(ConnectionString);
        }

        /// <summary>
        /// Unlike GetDevicesInfoByAccountId, this returns every non-deleted device the account has
        /// ever appeared on, not only devices where it was the latest user.
        /// </summary>
        public IEnumerable<int> GetDevicesByAccountId(int accountId)
        {
            return new SqlCommandBuilder().AddObject(new { accountId }).GetCommand(@"SELECT DISTINCT du.DeviceId 
FROM DeviceUsers du
JOIN Device d ON d.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId")
               .All<int>(ConnectionString);
        }

	    /// <summary>
	    /// The first read happens outside any transaction, so a repeat report of the same result
	    /// and message returns without opening a connection.
	    /// </summary>
	    public static void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
	    {
			var beforeSettings = GetDeviceSettingsByGuid(guid);
		    if (beforeSettings.AdLastLoginResult == result && beforeSettings.AdLastLoginMessage == message)
		    {
			    return;
		    }

	        // Compares and writes inside one RepeatableRead transaction, so the write is based on
	        // the settings read just before it.
	        using (var conn = new SqlConnection(ConnectionString))
	        {
	            conn.Open();
	            using (var tran = conn.BeginTransaction(IsolationLevel.RepeatableRead))
	            {
			        // The settings are read again inside the transaction, because they may have
			        // changed since the first read.
			        var settings = GetDeviceSettingsByGuid(guid, tran);
					if (settings.AdLastLoginResult == result && settings.AdLastLoginMessage == message)
					{
						// Returning here disposes the transaction without a commit. Nothing has
						// been written yet, so nothing is lost.
						return;
					}

			        // Only these two properties change. Every other setting goes back as it was
			        // read, so the whole JSON document is rewritten.
			        settings.AdLastLoginResult = result;
			        settings.AdLastLoginMessage = message;

			        var js = new JavaScriptSerializer();
			        new SqlCommandBuilder()
				        .AddObject(new { Guid = guid, Settings = js.Serialize(settings) })
				        .GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
				        .ExecuteNonQuery(ConnectionString, tran);
		            // The commit makes the settings update durable. Leaving before it rolls the
		            // update back.
		            tran.Commit();
		        }
		    }
		}

		/// <summary>
		/// Same check, re-check and write pattern as UpdateDeviceSettingsAdLastLoginResult, applied
		/// to the VeeamLastConnectResult and VeeamLastConnectMessage pair.
		/// </summary>
		public static void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
		{
			var beforeSettings = GetDeviceSettingsByGuid(guid);
			if (beforeSettings.VeeamLastConnectResult == result && beforeSettings.VeeamLastConnectMessage == message)
			{
				return;
			}

			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var tran = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					// The second read inside the transaction catches a change made since the first
					// check.
					var settings = GetDeviceSettingsByGuid(guid, tran);
					if (settings.VeeamLastConnectResult == result && settings.VeeamLastConnectMessage == message)
					{
						return;
					}

					// Only the connect result and message change, and the rest of the serialized
					// settings is kept.
					settings.VeeamLastConnectResult = result;
					settings.VeeamLastConnectMessage = message;

					var js = new JavaScriptSerializer();
					new SqlCommandBuilder()
						.AddObject(new { Guid = guid, Settings = js.Serialize(settings) })
						.GetCommand(@"EXEC OpenCYNEDEXKey;
UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
						.ExecuteNonQuery(ConnectionString, tran);
					// A return before this line leaves the stored settings as they were.
					tran.Commit();
				}
			}
		}

		/// <summary>
		/// Lookup by Guid instead of id. Otherwise the behaviour is the same as GetDeviceSettings,
		/// and an empty column returns default settings.
		/// </summary>
		public static DeviceSettings GetDeviceSettingsByGuid(Guid guid, SqlTransaction trans = null)
		{
			var res = new SqlCommandBuilder()
				.AddObject(new { Guid = guid })
				.GetCommand(@"EXEC OpenCYNEDEXKey;
SELECT ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device with (NOLOCK) WHERE Guid=@guid;
EXEC CloseCYNEDEXKey;")
				.ExecuteScalar<string>(ConnectionString, trans);

			if (!string.IsNullOrEmpty(res))
			{
				var js = new JavaScriptSerializer();
				return js.Deserialize<DeviceSettings>(res);
			}

			return new DeviceSettings();
		}

		#endregion Device Settings

		#region Device Backup sync

		/// <summary>
		/// Sets LastBackupSyncDate to NULL. From then on GetBackupTimeMark reports both marks as
		/// NULL for this device, until the next SyncBackups writes the date again.
		/// </summary>
		public void ForceFullBackupSync(int deviceId)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					Id = deviceId,
					LastBackupSyncDate = (DateTime?)null
				})
				.GetUpdateCommand("Device",  new []{ "id"})
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// LastSessionTime is the latest of each session's EndTime or CreationTime, whichever is
		/// later. For example, a session created at 10:00 and ended at 11:00 counts as 11:00.
		/// Storages are handled the same way with ModificationTime. Both marks come back NULL while
		/// LastBackupSyncDate is NULL, even if sessions exist.
		/// </summary>
		public BackupTimeMark GetBackupTimeMark(Guid guid)
		{
			return new SqlCommandBuilder()
				.AddObject(new {guid})
				.GetCommand(@"SELECT 
	CASE WHEN Device.LastBackupSyncDate IS NULL THEN NULL ELSE sess.Date END as LastSessionTime,
	CASE WHEN Device.LastBackupSyncDate IS NULL THEN NULL ELSE storage.Date END as LastStorageTime
FROM Device  with (NOLOCK)
LEFT JOIN (SELECT DeviceId, MAX(CASE WHEN EndTime > CreationTime THEN EndTime ELSE CreationTime END) as Date FROM DeviceBackupJobSession GROUP BY DeviceId) as sess ON sess.DeviceId=Device.ID
LEFT JOIN (SELECT DeviceId, MAX(CASE WHEN ModificationTime > CreationTime THEN ModificationTime ELSE CreationTime END) as Date FROM DeviceBackupStorage GROUP BY DeviceId) as storage ON storage.DeviceId=Device.ID

WHERE Device.Guid =@guid")
				.First<BackupTimeMark>(ConnectionString);
        }

		/// <summary>
		/// Opens a named system mutex and blocks with no timeout until it is acquired. An abandoned
		/// mutex is still owned and returned; on any other exception it returns null, and callers
		/// then carry on without the lock.
		/// </summary>
		private Mutex TryOpenMutex(string key)
		{
			try
			{
				// The mutex is created without initial ownership, so WaitOne below is what
				// acquires it. A name without a "Global\" prefix lives in the session's local
				// namespace, so the lock covers threads and processes in that session only.
				var mutex = new Mutex(false, key);
				try
				{
					// AbandonedMutexException means the previous owner ended without releasing the
					// mutex. This thread still gets ownership, so the mutex is returned as
					// acquired.
					mutex.WaitOne();
				}
				catch (AbandonedMutexException)
				{
				}
                return mutex;
            }
			catch
			{
				return null;
            }
		}

		/// <summary>
		/// A null mutex means no lock was taken and counts as success. ReleaseMutex throws when the
		/// calling thread does not own the mutex, so it must run on the thread that acquired it.
		/// The handle is disposed in every case.
		/// </summary>
		private bool TryCloseMutex(Mutex mutex)
		{
            if(mutex == null)
				return true;

			try
			{
				mutex.ReleaseMutex();
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				mutex.Dispose();
            }
		}

		/// <summary>
		/// Writes a whole backup package for one device. GetDeviceIdName throws
		/// IndexOutOfRangeException before any lock is taken when the Guid is unknown.
		/// LastBackupSyncDate is always set to now, together with the license expiry when the
		/// package carries one. Only a non-empty package then runs the seven sync steps in one
		/// transaction, while holding the per-device mutex.
		/// </summary>
		public Guid[] SyncBackups(Guid guid, BackupPackage package)
		{
			TaskManager.Write($"SyncBackups started for device guid={guid}");

			var deviceIdName = GetDeviceIdName(guid);
			TaskManager.Write($"DeviceName={deviceIdName.Value}, DeviceId={deviceIdName.Key}");
			var deviceId = deviceIdName.Key;
			// An empty package takes no lock, because it writes only the Device row. A non-empty
			// one blocks while GenerateDeviceBackupReport for the same device holds the same-named
			// mutex.
			var mutex = package.IsEmpty ? null : TryOpenMutex(GetDeviceBackupMutexName(deviceId));
			TaskManager.Write(@"Mutex is " + (mutex == null ? "null" : "opened") + "...");
			try
			{
				// This update runs on its own connection before the transaction. It stays in place
				// even if a later sync step fails and rolls back.
				new SqlCommandBuilder()
				.AddObject(new
				{
					Guid = guid,
					LastBackupSyncDate = DateTime.Now
				})
				.AddObjectIf(new
				{
					LicenseExpirationDate = package.LicenseExpirationDate
				}, package.LicenseExpirationDate.HasValue)
				.GetUpdateCommand("Device", new[] { "Guid" })
				.ExecuteNonQuery(ConnectionString);

				// Stays empty for an empty package, so the result is built from the package
				// contents alone.
				var activeObjectGuids = Enumerable.Empty<Guid>();
			TaskManager.Write($"package.IsEmpty={package.IsEmpty}...");
			if (!package.IsEmpty)
			{
				using (var conn = new SqlConnection(ConnectionString))
				{
					if (conn != null)
					    conn.Open();
					// Every step below shares this transaction. An exception in any of them leaves
					// the using block without a commit, which rolls back all seven steps.
					using (var transaction = conn.BeginTransaction())
					{
						TaskManager.Write("SQL transaction started...");

						TaskManager.Write($"SyncBackupJobs - {package.Jobs?.Length ?? 0}...");
						// Jobs go first, so the running-job flags set next can apply to jobs
						// inserted in this same package.
						SyncBackupJobs(package.Jobs, deviceId, transaction);
						TaskManager.Write("SyncBackupJobs - ok...");

						TaskManager.Write($"SyncBackupRunningJobs - {package.RunningJobs?.Length ?? 0}...");
						// Sets IsRunning to 1 for the listed jobs and to 0 for every other job of
						// the device.
						SyncBackupRunningJobs(package.RunningJobs, deviceId, transaction);
						TaskManager.Write("SyncBackupRunningJobs - ok...");

						TaskManager.Write($"SyncBackupSessions - {package.Sessions?.Length ?? 0}...");
						SyncBackupSessions(package.Sessions, deviceId, transaction);
						TaskManager.Write("SyncBackupSessions - ok...");

						TaskManager.Write($"SyncBackupStorages - {package.Storages?.Length ?? 0}...");
						// Storages must be in place before restore points, because a restore point
						// is inserted only when its storage row already exists for the device.
						SyncBackupStorages(package.Storages, deviceId, transaction);
						TaskManager.Write("SyncBackupStorages - ok...");

						TaskManager.Write($"SyncBackupObjects - {package.Objects?.Length ?? 0}...");
						// Objects are upserted here, which sets DeletedAt back to NULL for every
						// object the package lists.
						SyncBackupObjects(package.Objects, deviceId, transaction);
						TaskManager.Write("SyncBackupObjects - ok...");

						TaskManager.Write($"SyncBackupRestorePoints - {package.RestorePoints?.Length ?? 0}...");
						SyncBackupRestorePoints(package.RestorePoints, deviceId, transaction);
						TaskManager.Write("SyncBackupRestorePoints - ok...");

						TaskManager.Write($"SyncBackupActiveObjects - {package.ActiveObjectGuids?.Length ?? 0}...");
						// Runs after SyncBackupObjects, so an object that is in Objects but
						// missing from ActiveObjectGuids is still marked deleted here.
						activeObjectGuids = SyncBackupActiveObjects(package.ActiveObjectGuids, deviceId, transaction);
						TaskManager.Write("SyncBackupActiveObjects - ok...");

						// The commit makes all seven steps durable together.
						transaction?.Commit();
						TaskManager.Write("SQL transaction commited...");
				    }
				}
			}

			// Returns the distinct union of the package's object ids, the ids just marked deleted,
			// and the object ids of its restore points. When package.Objects is null the whole
			// expression is null, whatever the other two sets hold.
			return package.Objects?.Select(o => o.Id).Union(activeObjectGuids).Union(package.RestorePoints?.Select(o => o.ObjectId) ?? Enumerable.Empty<Guid>()).Distinct().ToArray();
			}
			finally
			{
			    // The release runs on the thread that called WaitOne, which ReleaseMutex requires.
			    // A failed release is not reported.
			    TryCloseMutex(mutex);
			TaskManager.Write("Mutex was closed...");
			}
		}

	    /// <summary>
	    /// For example, device 42 gives "DeviceBackup_42". SyncBackups and
	    /// GenerateDeviceBackupReport must build the name the same way for the lock to work.
	    /// </summary>
	    private static string GetDeviceBackupMutexName(int deviceId)
	    {
	        return "DeviceBackup_" + deviceId;
	    }

	    /// <summary>
	    /// Upserts each object by device and id, and a null array does nothing. An existing row
	    /// gets its name refreshed, DeletedAt cleared and LastSeenDate set to now, so an object
	    /// that comes back is revived. A new row gets the same LastSeenDate.
	    /// </summary>
	    private void SyncBackupObjects(BackupObject[] objects, int deviceId, SqlTransaction transaction)
	    {
	        foreach (var backupObject in objects ?? Enumerable.Empty<BackupObject>())
	        {
	            new SqlCommandBuilder()
	                .AddObject(new {deviceId, date = DateTime.Now})
                    .AddObject(backupObject)
                    .GetCommand(@"IF EXISTS(SELECT * FROM [DeviceBackupObject] WHERE DeviceId=@deviceId AND Id=@Id)
BEGIN
	UPDATE [DeviceBackupObject] SET ObjectName=@ObjectName, DeletedAt=NULL, LastSeenDate=@date
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupObject([DeviceId], [Id], ObjectName, LastSeenDate) SELECT @DeviceId, @Id, @ObjectName, @date
END")
	                .ExecuteNonQuery(ConnectionString, transaction);
	        }
	    }

	    /// <summary>
	    /// Marks as deleted every stored object of the device that is not deleted yet and is not in
	    /// activeObjects, and returns those ids. For example, stored A, B and C with a list of A
	    /// and C marks B and returns [B]. A null list marks every active object deleted.
	    /// </summary>
	    private Guid[] SyncBackupActiveObjects(Guid[] activeObjects, int deviceId, SqlTransaction transaction)
	    {
	        var disctinct = new List<Guid>();

	        foreach (var item in new SqlCommandBuilder()
	                .AddObject(new {deviceId})
	                .GetCommand(@"SELECT obj.Id 
    FROM DeviceBackupObject obj
    WHERE 
        obj.DeviceId=@deviceId
        AND obj.DeletedAt IS NULL")
                .Execute(ConnectionString, transaction, cmd =>
                {
                    // All ids are read into an array first, and the reader is closed before the
                    // loop runs its UPDATEs. A connection cannot run another command while a
                    // reader on it is still open.
                    var activeObjectsInDb = new List<Guid>();
                    using(var reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            activeObjectsInDb.Add((Guid)reader["Id"]);
                        }

                    return activeObjectsInDb.ToArray();
	            }))
	        {
	            if (activeObjects == null || !activeObjects.Contains(item))
	            {
	                new SqlCommandBuilder()
                        .AddObject(new {deviceId, date = DateTime.Now, id = item})
                        .GetCommand(@"UPDATE [DeviceBackupObject] SET DeletedAt=@date WHERE [DeviceId]=@deviceId AND Id=@id")
                        .ExecuteNonQuery(ConnectionString, transaction);
	                disctinct.Add(item);
	            }
	        }

	        return disctinct.ToArray();
	    }

	    /// <summary>
	    /// One createdAt timestamp is used as CreatedAt for every inserted point and as DeletedAt
	    /// for every point retired below, so one sync leaves one consistent time on all of them.
	    /// </summary>
	    private void SyncBackupRestorePoints(BackupRestorePoint[] restorePoints, int deviceId, SqlTransaction transaction)
	    {
		    var createdAt = DateTime.Now;

			foreach (var restorePoint in restorePoints ?? Enumerable.Empty<BackupRestorePoint>())
	        {
                // An existing point is updated and revived by setting DeletedAt to NULL. A new
                // point is inserted through SELECT ... FROM DeviceBackupStorage, so it is skipped
                // without error when its storage is not known for the device.
                new SqlCommandBuilder()
                    .AddObject(new {deviceId, createdAt})
                    .AddObject(restorePoint)
                    .GetCommand(@"IF EXISTS(SELECT * FROM [DeviceBackupRestorePoint] WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE [DeviceBackupRestorePoint] SET IsCorrupted=@IsCorrupted, IsConsistent=@IsConsistent, State=@State, Type=@Type, Alg=@Alg, CreationTime=@CreationTime, ApproxSize=@ApproxSize, IsRecheckCorrupted=@IsRecheckCorrupted, JobId=@JobId, DeletedAt = NULL
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupRestorePoint([DeviceId], [Id], CreatedAt, StorageId, ObjectId, IsCorrupted, IsConsistent, State, Type, Alg, CreationTime, ApproxSize, IsRecheckCorrupted, JobId) SELECT @DeviceId, @Id, @createdAt, @StorageId, @ObjectId, @IsCorrupted, @IsConsistent, @State, @Type, @Alg, @CreationTime, @ApproxSize, @IsRecheckCorrupted, @JobId FROM DeviceBackupStorage WHERE Id=@StorageId AND [DeviceId]=@DeviceId;
END")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }

            // For each job in the package, any still-active point of that job whose id the package
            // does not list gets DeletedAt. For example, stored P1, P2 and P3 for job J with P1
            // and P3 sent retires P2. Jobs with no points in the package are left alone.
            foreach (var group in (restorePoints ?? Enumerable.Empty<BackupRestorePoint>()).GroupBy(o => o.JobId))
            {
                new SqlCommandBuilder()
                    .AddObject(new {deviceId, jobId=group.Key, deletedAt = createdAt})
                    .GetCommand(@"UPDATE
DeviceBackupRestorePoint
SET DeletedAt=@deletedAt
WHERE [DeviceId]=@DeviceId AND JobId=@jobId AND DeletedAt IS NULL
AND Id NOT IN (" + string.Join(",", group.Select(o => "'"+o.Id+"'")) + @")
")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }
        }

	    /// <summary>
	    /// Upserts each storage by device and id; a null array does nothing. The UPDATE branch
	    /// overwrites every column the package carries.
	    /// </summary>
	    private static void SyncBackupStorages(BackupStorage[] storages, int deviceId, SqlTransaction transaction)
	    {
			foreach (var storage in storages ?? Enumerable.Empty<BackupStorage>())
			{
                new SqlCommandBuilder()
                    .AddObject(new {DeviceId=deviceId})
                    .AddObject(storage)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupStorage WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupStorage SET FilePath=@FilePath, JobId=@JobId, CreationTime=@CreationTime, ModificationTime=@ModificationTime, Version=@Version, BackupSize=@BackupSize, DataSize=@DataSize, DedupRatio=@DedupRatio, CompressRatio=@CompressRatio, Type=@Type
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupStorage([DeviceId], [Id], FilePath, JobId, CreationTime, ModificationTime, Version, BackupSize, DataSize, DedupRatio, CompressRatio, Type) VALUES (@DeviceId, @Id, @FilePath, @JobId, @CreationTime, @ModificationTime, @Version, @BackupSize, @DataSize, @DedupRatio, @CompressRatio, @Type);
END")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }
        }

	    /// <summary>
	    /// Upserts each job session by device and id, including its log XML and reason; a null
	    /// array does nothing.
	    /// </summary>
	    private static void SyncBackupSessions(BackupJobSession[] sessions, int deviceId, SqlTransaction transaction)
	    {
	        foreach (var session in sessions ?? Enumerable.Empty<BackupJobSession>())
	        {
                new SqlCommandBuilder()
                    .AddObject(new {DeviceId=deviceId})
                    .AddObject(session)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupJobSession WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupJobSession SET JobId=@JobId, CreationTime=@CreationTime, EndTime=@EndTime, Result=@Result, Progress=@Progress, LogXml=@LogXml, Reason=@Reason
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupJobSession([DeviceId], [Id], JobId, CreationTime, EndTime, Result, Progress, LogXml, Reason) VALUES (@DeviceId, @Id, @JobId, @CreationTime, @EndTime, @Result, @Progress, @LogXml, @Reason);
END")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }
        }

	    /// <summary>
	    /// Guid.Empty stands in for an empty or null list, so the IN list is never empty. In that
	    /// case every job of the device ends up with IsRunning = 0. For example, [J1] gives J1 the
	    /// value 1 and all other jobs 0.
	    /// </summary>
	    private static void SyncBackupRunningJobs(Guid[] runningJobs, int deviceId, SqlTransaction transaction)
	    {
            if (runningJobs == null || runningJobs.Length == 0)
                runningJobs = new[] { Guid.Empty };

            // Builds a quoted list such as 'g1','g2', which goes straight into the SQL text of
            // both UPDATEs.
            var ids = $@"'{string.Join("','", runningJobs)}'";

            new SqlCommandBuilder()
                .AddObject(new {deviceId})
                .GetCommand($@"UPDATE DeviceBackupJob SET IsRunning=1 WHERE DeviceId=@deviceId AND Id IN ({ids});
UPDATE DeviceBackupJob SET IsRunning=0 WHERE DeviceId=@deviceId AND Id NOT IN ({ids});")
                .ExecuteNonQuery(ConnectionString, transaction);
        }

	    /// <summary>
	    /// Upserts each job by device and id, including its IsDeleted flag; a null array does
	    /// nothing.
	    /// </summary>
	    private static void SyncBackupJobs(BackupJob[] jobs, int deviceId, SqlTransaction transaction)
	    {
	        foreach (var job in jobs ?? Enumerable.Empty<BackupJob>())
	        {
                new SqlCommandBuilder()
                    .AddObject(new {DeviceId=deviceId})
                    .AddObject(job)
                    .GetCommand(@"IF EXISTS(SELECT * FROM DeviceBackupJob WHERE DeviceId=@DeviceId AND Id=@Id)
BEGIN
	UPDATE DeviceBackupJob SET [Name]=@Name, [IsDeleted]=@IsDeleted, [LatestResult]=@LatestResult, [Description]=@Description, [CreationDate]=@CreationDate, [Version]=@Version, [Type]=@Type, [Enabled]=@Enabled
	WHERE [DeviceId]=@DeviceId AND Id=@Id
END
ELSE
BEGIN
	INSERT INTO DeviceBackupJob([DeviceId], [Id], [Name], [IsDeleted], [LatestResult], [Description], [CreationDate], [Version], [Type], [Enabled]) VALUES (@DeviceId, @Id, @Name, @IsDeleted, @LatestResult, @Description, @CreationDate, @Version, @Type, @Enabled);
END")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }
        }

        /// <summary>
        /// Distinct owners of devices that have at least one backup session, found through
        /// ServiceItems, Packages and Users, and sorted by username.
        /// </summary>
        public List<UserInfo> GetDeviceBackupUsers()
        {
            return new SqlCommandBuilder()
                .GetCommand(@"SELECT
	DISTINCT u.UserID, u.Username, u.RoleId as Role, u.StatusID as Status
FROM Device d with (NOLOCK)
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
WHERE 
	EXISTS(SELECT TOP 1 DeviceId FROM DeviceBackupJobSession sess WHERE sess.DeviceId=d.ID)
ORDER BY u.Username")
                .All<UserInfo>(ConnectionString);
        }

        /// <summary>
        /// Returns one row of counters over non-deleted devices with VeeamEnabled = 1, limited to
        /// one owner when userId is set. A device counts as a connection error unless its last
        /// connect result is 1 or NULL. The license counter includes licenses that expire within
        /// the next 30 days. NotSeenVmCount counts non-archived, non-deleted objects whose
        /// LastSeenDate plus NotSeenMetricHoursCount hours is already past. ISNULL turns the SUM
        /// over no devices into 0.
        /// </summary>
        public DataTable GetDeviceBackupMetrics(int? userId)
        {
            return new SqlCommandBuilder()
                .AddObject(new {userId, NotSeenMetricHoursCount})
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
        /// Returns null for None. Otherwise it builds the device list by adding fixed SQL fragments
        /// chosen by metric, while userId stays a parameter. LowDiskSpace both joins the low-space
        /// table, which keeps only those devices, and returns its Reasons. A metric that has no
        /// fragment below returns every matching device.
        /// </summary>
        public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
			if (metric == BackupReportMetric.None)
				return null;

			var dt= new SqlCommandBuilder()
				.AddObject(new { userId})
				.GetCommand(@"exec dbo.OpenCYNEDEXKey
SELECT
	dv.ID as DeviceId,
	dv.Guid as DeviceGuid,
	dv.ItemID,
	p.PackageID,
	dv.Name as DeviceName,
	dv.IsOnline,
	dv.LastHeartbeat,
	ds.Settings,
	dv.VeeamLicenseExpirationDate,
    ISNULL(dbo.CYNEDEXDecryptString(u.CompanyName), u.CompanyName) as CompanyName,
    ISNULL(dbo.CYNEDEXDecryptBigString(Info), Info) as DeviceInfo,
    " + (metric==BackupReportMetric.LowDiskSpace?"low.Reasons":"''") + @" as LowSpaceReasons 
FROM DeviceView dv
JOIN DeviceSettingsView ds ON ds.ID=dv.ID
JOIN ServiceItems items ON items.ItemID = dv.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
" + (metric == BackupReportMetric.LowDiskSpace ? "JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = dv.ID" : "") + @" 
WHERE ds.VeeamEnabled=1
    AND ISNULL(dv.Deleted,0)=0
	AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    " + (metric == BackupReportMetric.AgentOffline ? "AND dv.IsOnline = 0" : "") + @" 
	" + (metric == BackupReportMetric.DbConnectionError ? "AND ds.VeeamLastConnectResult = 0" : "") + @" 
	" + (metric == BackupReportMetric.LicenseExpired ? "AND DATEADD(day, 30, GETDATE())>=dv.VeeamLicenseExpirationDate" : "") + @" 
exec dbo.CloseCYNEDEXKey")
				.FillDataTable(ConnectionString);

            // The column is added for every metric so callers can always bind it, but it is filled
            // only for DbConnectionError, by parsing each row's Settings JSON with Json.NET.
            dt.Columns.Add("VeeamLastConnectMessage");

			if(metric == BackupReportMetric.DbConnectionError)
	        {
		        foreach (DataRow row in dt.Rows)
		        {
					row["VeeamLastConnectMessage"] = JsonConvert.DeserializeObject<DeviceSettings>(row["Settings"].ToString()).VeeamLastConnectMessage;
		        }
	        }

			return dt;
        }

		/// <summary>
		/// The newest report time over all devices. MAX over an empty table gives NULL.
		/// </summary>
		public DateTime? GetLatestDeviceBackupReportDate()
        {
            return new SqlCommandBuilder()
                .GetCommand("SELECT MAX(CreationTime) FROM DeviceBackupReportObject")
                .ExecuteScalar<DateTime?>(ConnectionString);
        }

        public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
        {
            var sql = @"
exec dbo.OpenCYNEDEXKey;
SELECT 
	u.Username as UserName,
	obj.Id,
	obj.DeviceId as DeviceId,
	d.Name as DeviceName,
	d.Guid as DeviceGuid,
	d.LastHeartbeat,
	ISNULL(dbo.CYNEDEXDecryptBigString(d.Info), d.Info) as DeviceInfo,
	" + (metric== BackupReportMetric.DbConnectionError?"ds.Settings,":"") + @"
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
JOIN " + (metric == BackupReportMetric.AgentOffline ? "DeviceView" : "Device") + @" d ON t.DeviceId = d.ID
" + (metric == BackupReportMetric.DbConnectionError ? "JOIN DeviceSettingsView ds ON ds.ID =d.ID" : "") + @" 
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
" + (metric== BackupReportMetric.LowDiskSpace?"JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = d.ID":"") + @" 
WHERE 
	(@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
	AND (@result IS NULL OR  @result IS NOT NULL AND obj.Result =@result)
	AND (@category IS NULL OR  @category IS NOT NULL AND (obj.Category&@category = @category))
    " + (metric == BackupReportMetric.AgentOffline ? "AND d.IsOnline = 0" : "") + @" 
	" + (metric == BackupReportMetric.DbConnectionError ? "AND ds.VeeamLastConnectResult = 0" : "") + @" 
	" + (metric == BackupReportMetric.LicenseExpired ? "AND DATEADD(day, 30, GETDATE())>=d.VeeamLicenseExpirationDate" : "") + @" 
	" + (metric == BackupReportMetric.NotSeen ? $"AND DATEADD(hour, {NotSeenMetricHoursCount}, obj.LastSeenDate) < GETDATE()" : "") + @" 
ORDER BY u.Username, d.Name, o.ObjectName;
exec dbo.CloseCYNEDEXKey;";

            // date.Date drops the time of day, so the window is midnight to midnight.
            // PrepareObjectDataTable then adds the display text columns.
            var dt = PrepareObjectDataTable(new SqlCommandBuilder()
                .AddObject(new {userId, date = date.Date, result, category})
                .GetCommand(sql)
                .FillDataTable(ConnectionString));

            // Settings is selected only for this metric, so parsing happens only here.
            // ConnectError gets each device's last connect message.
            if (metric == BackupReportMetric.DbConnectionError)
            {
                dt.Columns.Add("ConnectError");
                foreach (DataRow row in dt.Rows)
                {
                    row["ConnectError"] = JsonConvert
                        .DeserializeObject<DeviceSettings>(row["Settings"].ToString()).VeeamLastConnectMessage;
                }
            }
            return dt;
        }

		public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
		{
			var sql = @"SELECT 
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

			return PrepareObjectDataTable(new SqlCommandBuilder()
				.AddObject(new {deviceId, objectId, date=date.Date})
				.GetCommand(sql)
				.FillDataTable(ConnectionString));
		}

        /// <summary>
        /// Returns every history row of the object up to the end of the given day, newest first.
        /// The table has no Result column, so PrepareObjectDataTable fills only StatusStr and
        /// ReasonStr for it.
        /// </summary>
        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            var sql = @"SELECT 
    * FROM DeviceBackupObjectHistory 
WHERE
    CreationTime < DATEADD(dd, 1, @date)
    AND DeviceId=@deviceId
    AND ObjectId =@objectId
ORDER BY CreationTime DESC";

            return PrepareObjectDataTable(new SqlCommandBuilder()
                .AddObject(new { deviceId, objectId, date = date.Date })
                .GetCommand(sql)
                .FillDataTable(ConnectionString));
        }

		/// <summary>
		/// Returns the restore points saved with one report copy, newest first.
		/// </summary>
		public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
		{
			return new SqlCommandBuilder()
				.AddObject(new {deviceId, copyId})
				.GetCommand(@"SELECT reportPoint.*
    FROM DeviceBackupReportObjectCopyRestorePoint reportPoint 
WHERE reportPoint.CopyId = @copyId AND reportPoint.DeviceId=@deviceId
ORDER BY reportPoint.CreationTime DESC")
				.All<BackupRestorePoint>(ConnectionString).ToArray();
		}

		/// <summary>
		/// Starts from the object and LEFT JOINs its latest history row, so the object's policy
		/// thresholds come back even when there is no history yet; the history fields are then
		/// NULL. A null date means the latest row overall; otherwise it means the latest row before
		/// the end of that day.
		/// </summary>
		public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date, SqlTransaction trans)
		{
            var sql = @"SELECT h1.*,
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
            return new SqlCommandBuilder()
				.AddObject(new {deviceId, objectId, date = date?.Date })
				.GetCommand(sql)
				.First<BackupReportObjectHistoryItem>(ConnectionString, trans);
		}

        /// <summary>
        /// Blank or whitespace-only notes become null, so the comparison below treats them the same
        /// as no notes.
        /// </summary>
        public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            if(string.IsNullOrEmpty(item.Notes?.Trim()))
                item.Notes = null;

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // The object update and the history check and append happen in one RepeatableRead
                // transaction, so they commit together.
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The object's archive flag and its three policy thresholds are overwritten on
                    // every call, even when the history below is not touched.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            deviceId,
                            objectId,
                            isArchived = item.IsArchived,
                            maxLastSeenDaysCount = item.MaxLastSeenDaysCount,
                            minCopiesCount = item.MinCopiesCount,
                            minRestorePointsCount = item.MinRestorePointsCount
                        })
                        .GetUpdateCommand("DeviceBackupObject", new[] {"DeviceId", "Id"})
                        .ExecuteNonQuery(ConnectionString, transaction);

                    // Reads the latest history row inside the same transaction, so it is read
                    // after the update above.
                    var lastItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, transaction);

                    // A new history row is added only when the notes, reason, status or archive
                    // flag differ from the latest row, so saving an unchanged item adds nothing.
                    if (!(lastItem?.Notes == item.Notes
                        && lastItem?.ReasonCode == item.ReasonCode
                        && lastItem?.StatusCode == item.StatusCode
                        && lastItem.IsArchived == item.IsArchived))
                        SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, item, transaction);

                    transaction.Commit();
                }
            }

		}

	    /// <summary>
	    /// Inserts a history row from item. The three policy properties are left out because they
	    /// are stored on DeviceBackupObject, and the row is stamped with the current local time.
	    /// </summary>
	    private static void SetLastBackupReportObjectHistoryItemInternal(int deviceId, Guid objectId,
            BackupReportObjectHistoryItem item, SqlTransaction transaction)
	    {
	        new SqlCommandBuilder()
	            .AddObject(item, nameof(BackupReportObjectHistoryItem.MaxLastSeenDaysCount),
	                nameof(BackupReportObjectHistoryItem.MinCopiesCount),
	                nameof(BackupReportObjectHistoryItem.MinRestorePointsCount))
	            .AddObject(new {deviceId, objectId, creationTime = DateTime.Now})
	            .GetInsertCommand("DeviceBackupObjectHistory")
	            .ExecuteNonQuery(ConnectionString, transaction);
	    }

	    /// <summary>
	    /// Turns numeric codes into English text using a local table whose keys are built as prefix
	    /// plus code. A code with no key throws KeyNotFoundException. StatusCode and ReasonCode
	    /// columns must exist. Result-derived columns are added only when the table has a Result
	    /// column.
	    /// </summary>
	    private static DataTable PrepareObjectDataTable(DataTable dt)
		{
            var dic = new Dictionary<string, string>
            {
	            ["BackupReport.CategoryNameFormat.1"] = "Compliant",
                ["BackupReport.CategoryNameFormat.2"] =
                    "Not complaint \"Not Seen in {0} Days\"",
                ["BackupReport.CategoryNameFormat.4"] =
                    "Not compliant \"Min Restore Points Less than {1}\" - {3}",
                ["BackupReport.CategoryNameFormat.8"] =
                    "Not complaint \"Min Copy Count Less than {2}\"",
                ["BackupReport.CategoryNameFormat.16"] =
                    "Not seen",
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
                ["BackupReport.DaysAgo"] = "{0:n0} days ago",
            };

            // Tables without a Result column, such as raw history rows, skip the four result
            // columns and their work.
            var suppressed = !dt.Columns.Contains("Result");
	        if (!suppressed)
	        {
	            dt.Columns.Add("ResultStr");
	            dt.Columns.Add("SuccessCopiesCountStr");
	            dt.Columns.Add("NumberOfDaysSinceLastSeen");
	            dt.Columns.Add("ResultReason");
	        }

			dt.Columns.Add("StatusStr");
		    dt.Columns.Add("ReasonStr");

            foreach (DataRow row in dt.Rows)
            {
                // DBNull gives an empty string. Otherwise, for example, status code 1 gives
                // "Failed".
                row["StatusStr"] = row["StatusCode"] == DBNull.Value ? "" : dic["BackupReport.Status." + row["StatusCode"]];
                row["ReasonStr"] = row["ReasonCode"] == DBNull.Value ? "" : dic["BackupReport.Reason." + row["ReasonCode"]];

                if (!suppressed)
                {
                    // Lists one text for each non-None category flag set in Category, joined with
                    // ", ". The format arguments are {0} MaxLastSeenDaysCount, {1}
                    // MinRestorePointsCount, {2} MinValidCopyCount and {3} RestorePointsCount. For
                    // example, Category 4 with a minimum of 3 and a count of 1 gives: Not
                    // compliant "Min Restore Points Less than 3" - 1.
                    row["ResultReason"] = string.Join(", ", Enum.GetValues(typeof(BackupReportObjectCategory)).Cast<BackupReportObjectCategory>()
                            .Where(o => o != BackupReportObjectCategory.None)
                            .Where(o => (o & (BackupReportObjectCategory)row["Category"]) == o)
                            .Select(o=> string.Format(dic["BackupReport.CategoryNameFormat." + (int)o], row["MaxLastSeenDaysCount"],
                                row["MinRestorePointsCount"], row["MinValidCopyCount"], row["RestorePointsCount"])));
                    row["ResultStr"] = dic["BackupReport.Result." + row["Result"]];
                    // For example, 2 successful copies against a minimum of 3 gives "2 of 3".
                    row["SuccessCopiesCountStr"] = string.Format(dic["BackupReport.PolicyValueFormat"],
                        row["SuccessCopiesCount"].ToString(), row["MinValidCopyCount"]);
                    // Counts whole days from LastBackupDate to the report's CreationTime.
                    // Math.Round rounds halves to even, so 0.5 days gives 0 and 2.5 days gives 2.
                    // A NULL LastBackupDate gives no count.
                    var lastSeenDaysCount = row["LastBackupDate"] == DBNull.Value
                        ? (int?) null
                        : (int?)(int)Math.Round(((DateTime) row["CreationTime"] - (DateTime) row["LastBackupDate"]).TotalDays, 0);
                    // 0 days gives "Today / 7" and 1 day gives "Yesterday / 7" when the maximum is
                    // 7. Larger values give, for example, "3 days ago / 7". No count gives "Not
                    // seen".
                    row["NumberOfDaysSinceLastSeen"] = lastSeenDaysCount == null
                        ? dic["BackupReport.NotSeen"]
                        : string.Format(
                            dic["BackupReport.LastSeenDaysFormat"],
                            lastSeenDaysCount == 0
                                ? dic["BackupReport.Today"]
                                : (lastSeenDaysCount == 1 ? dic["BackupReport.Yesterday"] : string.Format(dic["BackupReport.DaysAgo"], lastSeenDaysCount)),
                            row["MaxLastSeenDaysCount"]);
                }

            }
		    return dt;
		}

		/// <summary>
		/// Here objectId is the report row's integer Id, matched to ReportObjectId, not the
		/// object's Guid. A copy must have a matching job to be returned. The last session is
		/// optional, and JobIsRunning is false when the job's flag is NULL.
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
				.AddObject(new {deviceId, objectId, result})
				.GetCommand(sql)
				.FillDataTable(ConnectionString);
		}
		/// <summary>
		/// The date is used as given. A time of day moves the 24-hour window, unlike
		/// GetBackupReportObjectsByDate, which truncates it.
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
				.AddObject(new {date})
				.GetCommand(sql)
				.FillDataTable(ConnectionString);
		}
		/// <summary>
		/// Category and VirtualMachines pick their own SQL. Any other view type falls through to
		/// the per-session job SQL.
		/// </summary>
		public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
		{
			var sql = new SqlCommandBuilder()
				.AddObject(new {userId, start, end})
				.GetCommand(viewType == BackupReportViewType.Category ? GetBackupReportEvents_CategorySql
					: (viewType == BackupReportViewType.VirtualMachines ? GetBackupReportEvents_VmSql : GetBackupReportEvents_JobSql));

			return sql.All<BackupReportEvent>(ConnectionString).ToArray();
		}
		/// <summary>
		/// The where filter comes from the anonymous object, matching on device id and session id.
		/// </summary>
		public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					id
				})
				.GetSelectCommand("DeviceBackupJobSession")
				.First<BackupJobSession>(ConnectionString);
		}
		/// <summary>
		/// Finds storages of the session's job that were created inside the session's time window,
		/// and takes the newest by CreationTime, then by ModificationTime.
		/// </summary>
		public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					sessionId,
				})
				.GetCommand(@"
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
")
				.First<BackupStorage>(ConnectionString);
		}
		/// <summary>
		/// Keeps points created by the date that are not deleted by then, filtered on CreationTime,
		/// unlike GetBackupRestorePointsByObjectId. It then runs one more query per point to attach
		/// its BackupObject, so the query count grows with the number of points.
		/// </summary>
		public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
		{
			var res = new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					storageId,
					date
				})
				.GetCommand(@"SELECT * FROM DeviceBackupRestorePoint
WHERE
    DeviceId=@deviceId
    AND StorageId=@storageId
    AND(@date IS NULL OR (CreationTime<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
")
				.All<BackupRestorePointWithObject>(ConnectionString).ToArray();

			foreach (var restorePoint in res)
            {
				restorePoint.Object = new SqlCommandBuilder()
					.AddObject(new
					{
						deviceId,
						objectId = restorePoint.ObjectId
					})
					.GetSelectCommand("DeviceBackupObject")
					.First<BackupObject>(ConnectionString);
            }

			return res;
		}

        /// <summary>
        /// Looks the job up by device and job id, inside trans when one is given.
        /// </summary>
        public BackupJob GetBackupJob(int deviceId, Guid id, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					id
				})
				.GetSelectCommand("DeviceBackupJob")
				.First<BackupJob>(ConnectionString, trans);
		}

        /// <summary>
        /// A null date becomes the current local time. An object counts as active when it is not
        /// deleted, or was deleted after that date. Only devices with VeeamEnabled = 1 are
        /// included, and a null deviceId covers all devices. The result holds (DeviceId, ObjectId)
        /// pairs.
        /// </summary>
        public KeyValuePair<int, Guid>[] GetDeviceBackupActiveObjects(int? deviceId = null, DateTime? date = null,
            SqlTransaction trans = null)
        {
            if (!date.HasValue)
                date = DateTime.Now;

            return new SqlCommandBuilder()
                .AddObject(new {deviceId, date})
                .GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT obj.* 
FROM DeviceBackupObject obj
JOIN DeviceSettingsView d ON obj.DeviceId=d.Id
WHERE 
    (@deviceId IS NULL OR @deviceId IS NOT NULL AND @deviceId=obj.DeviceId) 
    AND (obj.DeletedAt IS NULL OR obj.DeletedAt IS NOT NULL AND @date IS NOT NULL AND obj.DeletedAt>ISNULL(@date, GETDATE()))
    AND d.VeeamEnabled=1;
exec dbo.CloseCYNEDEXKey;")
                .Execute(ConnectionString, trans, cmd =>
                {
                    var result = new List<KeyValuePair<int, Guid>>();

                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            result.Add(new KeyValuePair<int, Guid>((int)reader["DeviceId"], (Guid)reader["Id"]));
                        }
                    return result.ToArray();
                });
        }

        /// <summary>
        /// Follows the device through ServiceItems to the owning package's UserID.
        /// </summary>
        public int GetDeviceUserId(int deviceId)
        {
	        return new SqlCommandBuilder()
                .AddObject(new {deviceId})
				.GetCommand(@"SELECT
p.UserID
FROM Device d with (NOLOCK)
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
WHERE d.ID=@deviceId")
				.ExecuteScalar<int>(ConnectionString);
        }

		/// <summary>
		/// For each job that is running now, takes the newest copy, by highest copy Id, from this
		/// object's reports made before the date, and maps JobId to that copy's LastSessionId, or
		/// to null. Grouping per job gives one row per job, so Dictionary.Add does not meet a
		/// duplicate key.
		/// </summary>
		private Dictionary<Guid, Guid?> GetBackupRunningJobsPreviousSessions(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
		{
		    return new SqlCommandBuilder()
                .AddObject(new {deviceId, objectId, date})
				.GetCommand(@"SELECT copy.JobId, copy.LastSessionId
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
")
                .Execute<Dictionary<Guid, Guid?>>(ConnectionString, trans, cmd =>
                {
                    var result = new Dictionary<Guid, Guid?>();
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            result.Add((Guid)reader["JobId"], reader["LastSessionId"] == DBNull.Value ? null : (Guid?)reader["LastSessionId"]);
                        }

                    return result;
                });
		}

		/// <summary>
		/// Returns the restore points saved with those same newest copies of running jobs.
		/// RestorePointId is renamed to Id so the rows map onto BackupRestorePoint.
		/// </summary>
		private BackupRestorePoint[] GetBackupRunningJobsPreviousRestorePoints(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new {deviceId, objectId, date})
				.GetCommand(@"SELECT 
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
")
                .All<BackupRestorePoint>(ConnectionString, trans).ToArray();
		}

		/// <summary>
		/// Deletes reports more than one year older than the given date. Restore points go first,
		/// then copies, then reports, because the first two deletes find their rows by joining to
		/// the reports. Any failure is logged as a warning and not thrown.
		/// </summary>
		public void DeleteOldDeviceBackupReports(DateTime date)
        {
	        var dt = date.AddYears(-1);
	        try
	        {
		        new SqlCommandBuilder()
			        .AddObject(new {date = dt})
			        .SetTimeout(1000)
			        .GetCommand(@"
DELETE point
from DeviceBackupReportObjectCopyRestorePoint point
join DeviceBackupReportObjectCopy copy ON copy.Id = point.CopyId AND copy.DeviceId = point.DeviceId 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime <@date;

DELETE copy
from DeviceBackupReportObjectCopy copy 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime < @date;

DELETE from DeviceBackupReportObject where CreationTime <@date;
")
			        .ExecuteNonQuery(ConnectionString);
	        }
	        catch (Exception ex)
	        {
		        TaskManager.WriteWarning($"Failed to delete old reports ({dt}): {ex}");
	        }
        }

        /// <summary>
        /// Builds and stores one object's report for the given date while holding the per-device
        /// mutex, so it never overlaps SyncBackups for the same device. All reads and writes share
        /// one transaction.
        /// </summary>
        public void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date,
            int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount)
        {
            Mutex mutex = null;
            try
            {
                mutex = TryOpenMutex(GetDeviceBackupMutexName(deviceId));

                using (var conn = new SqlConnection(ConnectionString))
                {
                    if (conn != null)
                        conn.Open();

                    using (var transaction = conn.BeginTransaction())
                    {
                        // First() throws InvalidOperationException when the object row does not
                        // exist. A NULL archive flag counts as not archived.
                        var statusRow = new SqlCommandBuilder()
                            .AddObject(new {deviceId, objectId})
                            .GetCommand("SELECT TOP 1 IsArchived, LastSeenDate FROM DeviceBackupObject WHERE Id=@objectId AND DeviceId=@deviceId")
                            .FillDataTable(ConnectionString, transaction).Rows.Cast<DataRow>()
                            .Select(o => new
                            {
                                IsArchived = o["IsArchived"] != DBNull.Value && (bool) o["IsArchived"],
                                LastSeenDate = o["LastSeenDate"] == DBNull.Value ? (DateTime?)null : (DateTime)o["LastSeenDate"]
                            }).First();

                        // Archived objects get no report. The early return disposes the
                        // transaction without writing anything.
                        if (statusRow.IsArchived)
                            return;

                        TaskManager.Write($"GenerateDeviceBackupReport - deviceId={deviceId}, objectId={objectId}, date={date}, maxLastSeenDaysCount={maxLastSeenDaysCount}, minCopiesCount={minCopiesCount}, minRestorePointsCount={minRestorePointsCount}");

                        // Collects the object's storages, the restore points alive at the date,
                        // each job's last session, and the previous results of running jobs, and
                        // passes them all to BackupReportObject.
                        var storages = GetBackupStoragesByObjectId(deviceId, objectId, transaction);

                        var restorePoints = GetBackupRestorePointsByObjectId(deviceId, objectId, date, transaction);

                        var sessions = GetBackupLastSessions(deviceId, objectId, date, transaction);

                        var latestRunningJobSessions = GetBackupRunningJobsPreviousSessions(deviceId, objectId, date, transaction);

                        var latestRunningJobRestorePoints = GetBackupRunningJobsPreviousRestorePoints(deviceId, objectId, date, transaction);

                        var result = new BackupReportObject(deviceId, objectId, storages, restorePoints, sessions,
                            latestRunningJobSessions, latestRunningJobRestorePoints);

                        // Uses the device's LastBackupSyncDate, and when that is NULL, the newest
                        // CreationTime among the device's report copies.
                        var lastLocalBackupDate = new SqlCommandBuilder()
                            .AddObject(new {deviceId})
                            .GetCommand(
                                "SELECT ISNULL(LastBackupSyncDate, (SELECT MAX(CreationTime) FROM DeviceBackupReportObjectCopy WHERE DeviceID=@deviceId)) FROM Device with (NOLOCK) WHERE ID=@deviceId")
                            .ExecuteScalar<DateTime?>(ConnectionString, transaction);

                        // Evaluate fills in the result, category and copies from the collected
                        // data and the three policy limits.
                        result.Evaluate(statusRow.LastSeenDate, lastLocalBackupDate, date, minCopiesCount,
                            maxLastSeenDaysCount, minRestorePointsCount);

                        // Skips the new report when the same day already has one with the same
                        // thresholds and a lower Result value. For example, an existing Result 0
                        // blocks a new Result 2, but a new Result 0 always goes in.
                        if (new SqlCommandBuilder()
                            .AddObject(new
                            {
                                date1 = result.CreationTime.Date,
                                date2 = result.CreationTime.Date.AddDays(1),
                                result.ObjectId,
                                result.DeviceId,
                                result.Result,
                                result.MaxLastSeenDaysCount,
                                result.MinValidCopyCount,
                                result.MinRestorePointsCount
                            })
                            .GetCommand(@"SELECT Id 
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
")
                            .Any(transaction))
                        {
                            TaskManager.Write("Report already exists...");
                            return;
                        }

                        // Copies and ResultFlag are left out of the row. SelectScopeIdentity
                        // returns the new report's id, which the copy rows below need.
                        var id = new SqlCommandBuilder()
                            .AddObject(result, nameof(BackupReportObject.Copies),
                                nameof(BackupReportObject.ResultFlag))
                            .GetInsertCommand("DeviceBackupReportObject", new[] {"Id"})
                            .SelectScopeIdentity(SqlDbType.Int)
                            .ExecuteScalar<int>(ConnectionString, transaction);

                        // Each copy is inserted with the new report id, and its restore points are
                        // then inserted under the copy's own new id.
                        foreach (var copy in result.Copies)
                        {
                            var copyId = new SqlCommandBuilder()
                                    .AddObject(copy, nameof(BackupReportObjectCopy.RestorePoints))
                                    .AddObject(new {deviceId, reportObjectId = id})
                                    .GetInsertCommand("DeviceBackupReportObjectCopy", new[] {"Id"})
                                    .SelectScopeIdentity(SqlDbType.Int)
                                    .ExecuteScalar<int>(ConnectionString, transaction);

                            foreach (var restorePoint in copy.RestorePoints)
                            {
                                new SqlCommandBuilder()
                                    .AddObject(new
                                    {
                                        deviceId,
                                        copyId,
                                        restorePoint.Id,
                                        restorePoint.StorageId,
                                        restorePoint.JobId,
                                        restorePoint.ObjectId,
                                        restorePoint.IsCorrupted,
                                        restorePoint.IsConsistent,
                                        restorePoint.State,
                                        restorePoint.Type,
                                        restorePoint.Alg,
                                        restorePoint.CreationTime,
                                        restorePoint.ApproxSize,
                                        restorePoint.IsRecheckCorrupted
                                    })
                                    .GetInsertCommand("DeviceBackupReportObjectCopyRestorePoint")
                                    .ExecuteNonQuery(ConnectionString, transaction);
                            }
                        }

                        // Runs after the insert, so the new report has the highest id for the day
                        // and survives while older ones are removed.
                        DeleteDuplicateBackupReports(deviceId, objectId, date, id, transaction);

                        // A history row is added only when there is none yet, or when the latest
                        // status differs from Optimal for Success and Failed for any other result.
                        var lastHistorySetting = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, transaction);
                        var lastHistoryStatus = result.Result == BackupReportObjectResult.Success
                            ? BackupReportObjectStatusCode.Optimal
                            : BackupReportObjectStatusCode.Failed;
                        if (lastHistorySetting == null || lastHistorySetting.StatusCode != lastHistoryStatus)
                        {
                            SetLastBackupReportObjectHistoryItemByTalleRex(deviceId, objectId,
                                lastHistoryStatus, transaction);
                        }

                        transaction?.Commit();
                    }
                }
            }
            finally
            {
                TryCloseMutex(mutex);
            }
		}

	    /// <summary>
	    /// Appends an automatic history row whose note names the status, for example "Job set to
	    /// Failed by TalleRex".
	    /// </summary>
	    private static void SetLastBackupReportObjectHistoryItemByTalleRex(int deviceId, Guid objectId,
            BackupReportObjectStatusCode status, SqlTransaction transaction)
	    {
	        SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, new BackupReportObjectHistoryItem()
	        {
	            StatusCode = status,
	            Notes = $"Job set to {status} by TalleRex"
	        }, transaction);
	    }

	    private static void DeleteDuplicateBackupReports(int deviceId, Guid objectId, DateTime date, int id, SqlTransaction transaction)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					deviceId,
					objectId,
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
		/// Returns the distinct storages that hold any restore point of the object, only from jobs
		/// that are not deleted. A NULL IsDeleted counts as not deleted.
		/// </summary>
		private BackupStorage[] GetBackupStoragesByObjectId(int deviceId, Guid objectId, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder().AddObject(new { deviceId, objectId }).GetCommand(@"SELECT DISTINCT storage.* 
FROM DeviceBackupStorage storage
JOIN DeviceBackupRestorePoint point ON storage.Id = point.StorageId AND storage.DeviceId = point.DeviceId
JOIN DeviceBackupJob job on job.Id = storage.JobId AND job.DeviceId = storage.DeviceId
WHERE ISNULL(job.IsDeleted,0)=0 AND point.ObjectId = @objectId AND point.DeviceId = @deviceId")
				  .All<BackupStorage>(ConnectionString, trans)
				  .ToArray();
		}

        /// <summary>
        /// Filters on CreatedAt, the server time written by SyncBackupRestorePoints, not on
        /// CreationTime. It keeps points inserted by the date and not deleted by then.
        /// </summary>
        private BackupRestorePoint[] GetBackupRestorePointsByObjectId(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            string sql = @"SELECT * FROM DeviceBackupRestorePoint
WHERE 
    DeviceId=@deviceId
    AND ObjectId=@objectId
    AND(@date IS NULL OR (CreatedAt<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
";
            return new SqlCommandBuilder().AddObject(new { deviceId, objectId, date })
                .GetCommand(sql)
                .All<BackupRestorePoint>(ConnectionString, trans).ToArray();
        }

        /// <summary>
        /// For each non-deleted job whose storages hold a point of the object, returns the session
        /// with the latest CreationTime at or before the date. When two sessions share that time,
        /// both are returned.
        /// </summary>
        public BackupJobSession[] GetBackupLastSessions(int deviceId, Guid objectId, DateTime date,
            SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
				.AddObject(new { deviceId, objectId, date })
                .GetCommand(@"SELECT
	sess.*
FROM DeviceBackupJobSession sess
JOIN
(
SELECT
	MAX(sess.CreationTime) as CreationTime,
	sess.JobId,
	sess.DeviceId
FROM DeviceBackupJobSession sess
JOIN DeviceBackupStorage storage
ON storage.DeviceId = sess.DeviceId AND storage.JobId = sess.JobId
JOIN DeviceBackupRestorePoint point ON storage.Id = point.StorageId AND storage.DeviceId = point.DeviceId
JOIN DeviceBackupJob job on job.Id = storage.JobId AND job.DeviceId = storage.DeviceId
WHERE 
	ISNULL(job.IsDeleted,0)=0 
	AND point.ObjectId = @objectId
	AND point.DeviceId = @deviceId
	AND sess.CreationTime <=@date
GROUP BY
	sess.JobId,
	sess.DeviceId) t
ON 
sess.CreationTime=t.CreationTime 
AND sess.JobId = t.JobId 
AND sess.DeviceId = t.DeviceId
")
                .All<BackupJobSession>(ConnectionString, trans).ToArray();
        }

        public BackupReportNotificationSettings GetNotificationSettings(int userId)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					userId,
					adminId=1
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
		/// Updates the user row chosen by UserId. ResultFlag is stored as its int value.
		/// </summary>
		public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
		{
			new SqlCommandBuilder()
				.AddObject(new
				{
					userId,
					email = settings.Email,
					enabled = settings.Enabled,
					resultFlag = (int)settings.ResultFlag
				})
				.GetUpdateCommand("Users", new[] {"UserId"})
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Picks the strictest policy seen in that day's reports: the smallest MaxLastSeenDaysCount
		/// and the largest minimum counts. With no reports the aggregates give NULLs, and a null
		/// row falls back to a new BackupReportPolicy.
		/// </summary>
		public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
		{
			var sql = @"SELECT 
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
AND (@userId IS NULL OR @userId=u.UserID)";

			return new SqlCommandBuilder()
				.AddObject(new {userId, start = date.Date, end = date.Date.AddDays(1)})
				.GetCommand(sql)
				.First<BackupReportPolicy>(ConnectionString) ?? new BackupReportPolicy();
		}

		/// <summary>
		/// Maps a device Guid to its numeric id with a NOLOCK read, inside trans when one is given.
		/// </summary>
		public int GetDeviceId(Guid deviceGuid, SqlTransaction trans = null)
        {
			return new SqlCommandBuilder()
				.AddObject(new
				{
					guid = deviceGuid
				})
				.GetCommand(@"SELECT Id FROM Device with (NOLOCK) WHERE Guid=@guid")
				.ExecuteScalar<int>(ConnectionString, trans);
        }

		/// <summary>
		/// Throws IndexOutOfRangeException when no device has this Guid. SyncBackups relies on that
		/// to stop before doing any work.
		/// </summary>
		public KeyValuePair<int, string> GetDeviceIdName(Guid deviceGuid, SqlTransaction trans = null)
		{
			return new SqlCommandBuilder()
				.AddObject(new
				{
					guid = deviceGuid
				})
				.GetCommand(@"SELECT ID, Name FROM Device with (NOLOCK) WHERE Guid=@guid")
				.Execute(ConnectionString, trans, cmd =>
				{
					using (var reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							return new KeyValuePair<int, string>((int)reader["ID"], (string)reader["Name"]);
						}
						else
							throw new IndexOutOfRangeException($"Cant find device with guid={deviceGuid}");
					}
				});
		}

        /// <summary>
        /// Returns the distinct (ItemID, OrganizationID) pairs for devices whose item has a row in
        /// ExchangeOrganizations. A null list is turned into an empty one.
        /// </summary>
        public List<DeviceOrganizationInfo> GetDeviceOrganizationInfos()
        {
            var deviceOrgInfos = new SqlCommandBuilder()
                .GetCommand(@"SELECT div.ItemID, eo.OrganizationID FROM Device div with (NOLOCK) inner join ExchangeOrganizations eo on div.ItemID = eo.ItemID GROUP BY div.ItemID, eo.OrganizationID")
                .All<DeviceOrganizationInfo>(ConnectionString);

            if (deviceOrgInfos == null)
                return new List<DeviceOrganizationInfo>();
            else
                return deviceOrgInfos;
        }
        #endregion Device Backup sync
        /// <summary>
        /// Updates only the Name column of the device chosen by ID.
        /// </summary>
        public void UpdateDeviceName(int deviceId, string name)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    ID = deviceId,
                    Name = name
                })
                .GetUpdateCommand("Device", new[] {"ID"})
				.ExecuteNonQuery(ConnectionString);
	    }

        /// <summary>
        /// Updates only the FriendlyName column of the device chosen by ID.
        /// </summary>
        public void UpdateDeviceFriendlyName(int deviceId, string friendlyName)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    ID = deviceId,
                    FriendlyName = friendlyName
                })
                .GetUpdateCommand("Device", new[] { "ID" })
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Reads DeviceType for the device with this numeric id, using a NOLOCK read.
        /// </summary>
        public DeviceType GetDeviceType(int id)
	    {
			return new SqlCommandBuilder().AddObject(new {id}).GetCommand(@"SELECT TOP 1 DeviceType FROM Device with (NOLOCK) WHERE Id=@id").ExecuteScalar<DeviceType>(ConnectionString);
		}

        /// <summary>
        /// Same lookup as the overload above, keyed by the device Guid instead.
        /// </summary>
        public DeviceType GetDeviceType(Guid guid)
        {
			return new SqlCommandBuilder().AddObject(new {guid}).GetCommand(@"SELECT TOP 1 DeviceType FROM Device with (NOLOCK) WHERE Guid=@guid").ExecuteScalar<DeviceType>(ConnectionString);
		}

        /// <summary>
        /// Returns distinct non-null Domain values of folder types 0 and 1 for the item.
        /// </summary>
        public string[] GetDriveMappingProvider(int itemId) => new SqlCommandBuilder().AddObject(new { itemId }).GetCommand(@"SELECT DISTINCT Domain FROM StorageSpaceFolders WHERE ItemId=@itemId AND FolderType in (0,1) AND Domain is not null")
	        .FillDataTable(ConnectionString).Rows.Cast<DataRow>().Select(o => o["Domain"].ToString()).ToArray();

        /// <summary>
        /// Same query as the overload above, but finds the item through the device with this Guid.
        /// </summary>
        public  string[] GetDriveMappingProvider(Guid deviceGuid) => new SqlCommandBuilder().AddObject(new
        {
	        deviceGuid
        }).GetCommand(@"SELECT DISTINCT Domain FROM StorageSpaceFolders JOIN Device ON Device.ItemID=StorageSpaceFolders.ItemID WHERE Device.Guid=@deviceGuid AND FolderType in (0,1) AND Domain is not null")
	        .FillDataTable(ConnectionString).Rows.Cast<DataRow>().Select(o => o["Domain"].ToString()).ToArray();

		#region Windows Agent settings

		/// <summary>
		/// An Id of 0 inserts a new profile and writes the new id back into settings. Otherwise the
		/// profile row is updated. Every known key is then written or removed, so the stored values
		/// end up matching settings.Settings. The whole save is one transaction, and the method
		/// returns the profile id.
		/// </summary>
		public int CreateOrUpdateWinAgentSettings(WinAgentSettings settings)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    var q = new SqlCommandBuilder()
                        .AddObject(new
							{
								Id = settings.Id,
								Name = settings.Name,
								Type = (int)settings.Type,
								ItemId = settings.ItemId,
								ParentId = settings.ParentId
							});

                    if (settings.Id == 0)
                    {
                        settings.Id = q.GetInsertCommand("WinAgentSettings", new[] {"Id"})
									   .SelectScopeIdentity(SqlDbType.Int)
									   .ExecuteScalar<int>(ConnectionString, tran);

	                    // A new profile that has a parent takes over every device that pointed at
	                    // the parent.
	                    if (settings.ParentId.HasValue)
		                    new SqlCommandBuilder()
			                    .AddObject(new {
								    settings.ParentId,
								    settings.Id})
			                    .GetCommand(@"UPDATE Device SET SettingId=@Id WHERE SettingId=@ParentId")
			                    .ExecuteNonQuery(ConnectionString, tran);
					}
					else
                        q.GetUpdateCommand("WinAgentSettings", new[] {"Id"}).ExecuteNonQuery(ConnectionString, tran);

                    // CryptoUtils encrypts the password inside the caller's own settings object.
                    // After the call, that object holds the encrypted text.
                    if (settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
                    {
                        settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = CryptoUtils.Encrypt(settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue);
                    }

                    // Walks every known key name, not only the keys present in settings, so a
                    // missing key deletes its stored value.
                    foreach (var key in WinAgentSettingsKey.Keys)
                    {
                        var keyId = new SqlCommandBuilder()
                            .AddObject(new {key.Name})
                            .GetCommand("SELECT Id FROM WinAgentSettingsKeys WHERE Name =@Name")
                            .ExecuteScalar<int>(ConnectionString, tran);

                        // An id of 0 means the key name is not registered yet, so it is inserted
                        // and its new id is used.
                        if (keyId == 0)
                        {
                            keyId = new SqlCommandBuilder()
                                .AddObject(new {key.Name})
                                .GetInsertCommand("WinAgentSettingsKeys")
								.SelectScopeIdentity(SqlDbType.Int)
								.ExecuteScalar<int>(ConnectionString, tran);
                        }

                        // Values are matched by key name. A value is stored through the encrypting
                        // function, falling back to the plain value when that returns NULL.
                        var value = settings.Settings.FirstOrDefault(o => o.Key == key.Name);
						if (value != null)
                        {
                            new SqlCommandBuilder()
                                .AddObject(new
                                {
                                    SettingId = settings.Id,
                                    KeyId = keyId,
                                    value.Value,
                                    value.AllowUserControl
                                })
                                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
IF  EXISTS(SELECT * FROM WinAgentSettingsValues WHERE SettingId=@SettingId AND KeyId=@KeyId)
BEGIN 
    UPDATE WinAgentSettingsValues SET Value=ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), AllowUserControl=@AllowUserControl WHERE  SettingId=@SettingId AND KeyId=@KeyId
END
ELSE BEGIN
    INSERT INTO WinAgentSettingsValues(SettingId, KeyId, Value, AllowUserControl) VALUES (@SettingId, @KeyId, ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), @AllowUserControl);
END
exec dbo.CloseCYNEDEXKey;

")
                                .ExecuteNonQuery(ConnectionString, tran);
                        }
                        else
                        {
                            // A key that settings does not contain has its stored value removed
                            // for this profile.
                            new SqlCommandBuilder()
                                .AddObject(new {SettingId = settings.Id, KeyId = keyId})
                                .GetCommand(@"DELETE FROM WinAgentSettingsValues WHERE SettingId=@SettingId AND KeyId=@KeyId")
                                .ExecuteNonQuery(ConnectionString, tran);
                        }
                    }

	                // Only a profile without an ItemId triggers ClearChildSettings, which prunes
	                // organization profile values that repeat or go against it.
	                if (!settings.ItemId.HasValue)
		                ClearChildSettings(settings.Id, tran);

					// The commit covers the profile row, device repointing, key registration,
					// values and the child cleanup together.
					tran.Commit();
                    return settings.Id;
                }
            }
        }

        /// <summary>
        /// Loads the profile with this id, or null when none exists.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsById(int id) => GetWinAgentSettings(new {Id = id});
		/// <summary>
		/// Loads the global defaults profile: the Defaults type with a NULL ItemId.
		/// </summary>
		public WinAgentSettings GetWinAgentSettingsDefault() => GetWinAgentSettings(new
			{Type = (int)WinAgentSettingsType.Defaults, ItemId = (int?)null});

		/// <summary>
		/// The properties of where become the equality filter for the select, and null is returned
		/// when no profile matches. Values come back decrypted. Keys missing from KeysDic are
		/// dropped, and the password is decrypted so it matches what was passed to
		/// CreateOrUpdateWinAgentSettings.
		/// </summary>
		private WinAgentSettings GetWinAgentSettings<T>(T where)
        {
            var result = new SqlCommandBuilder()
                .AddObject (where)
                .GetSelectCommand("WinAgentSettings")
                .First<WinAgentSettings>(ConnectionString);

            if (result == null)
                return null;

            var keys = new SqlCommandBuilder()
                .AddObject(new {id = result.Id})
                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT 
        k.Name as [Key],
        ISNULL(dbo.CYNEDEXDecryptBigString(val.Value),val.Value) as Value,
        val.AllowUserControl
    FROM WinAgentSettingsValues val
    JOIN WinAgentSettingsKeys k ON k.Id=val.KeyId
    WHERE
        val.SettingId=@id
exec dbo.CloseCYNEDEXKey;
    ").All<WinAgentSettingsValue>(ConnectionString)
            .Where(o => WinAgentSettingsKey.KeysDic.ContainsKey(o.Key)).ToList();

			result.Settings = keys.ToList();

			if (result.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
            {
                result[WinAgentSettingsKey.ScreenConnectPassword].StringValue = CryptoUtils.Decrypt(result[WinAgentSettingsKey.ScreenConnectPassword].StringValue);
			}

			return result;
        }

        /// <summary>
        /// A null itemId lists only global profiles. Otherwise it lists the item's own profiles
        /// plus global profiles that are not Defaults and that no profile of this item names as its
        /// parent.
        /// </summary>
        public DataTable GetWinAgentSettingsDataSource(int? itemId) => new SqlCommandBuilder()
                .AddObject(new {itemId, defaultType = (int)WinAgentSettingsType.Defaults })
                .GetCommand(@"SELECT * 
FROM WinAgentSettings
WHERE 
(@itemId IS NULL AND ItemId IS NULL)
OR (@itemId IS NOT NULL AND (ItemId=@itemId OR (ItemId IS NULL AND Type <> @defaultType AND Id NOT IN (SELECT DISTINCT ISNULL(ParentId,-1) FROM WinAgentSettings WHERE ItemId=@itemId))))")
                .FillDataTable(ConnectionString);

		/// <summary>
		/// Only profiles of type Others can be deleted; any other type throws "Forbidden". A
		/// profile that is still a parent or is still assigned to a device raises business error
		/// -3702 instead.
		/// </summary>
		public void DeleteWinAgentSettings(int id)
        {		
			if (GetWinAgentSettingsById(id).Type != WinAgentSettingsType.Others)
				throw new Exception("Forbidden");

			using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    if(new SqlCommandBuilder().AddObject(new { ParentId = id })
                        .GetSelectCommand("WinAgentSettings")
                        .Any(ConnectionString, tran)
					    || new SqlCommandBuilder()
                        .AddObject(new { SettingId = id })
                        .GetSelectCommand("Device")
                        .Any(ConnectionString, tran)
                        )
						throw BusinessErrorCodes.Throw(-3702);

					// Values are deleted before the profile row, inside the same transaction.
					new SqlCommandBuilder()
						.AddObject(new { SettingId = id })
						.GetDeleteCommand("WinAgentSettingsValues", new[] {"SettingId"})
						.ExecuteNonQuery(ConnectionString, tran);

					new SqlCommandBuilder()
						.AddObject(new { Id = id })
						.GetDeleteCommand("WinAgentSettings", new[] {"Id"})
						.ExecuteNonQuery(ConnectionString, tran);

                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// A null settingId removes the device's explicit profile.
        /// </summary>
        public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            new SqlCommandBuilder()
                .AddObject(new {Id = deviceId, SettingId = settingId})
				.GetUpdateCommand("Device", new[] {"Id"})
				.ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Profiles are matched by type using the device type's int value. A null itemId selects
        /// the global profile for that type.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsByDeviceType(int? itemId, DeviceType deviceType)
        {
            return GetWinAgentSettings(new
            {
                ItemId = itemId,
                Type = (int)deviceType
            });
        }
        #endregion


        #region BackupRecipient Settings

        /// <summary>
        /// Reads the device's IoT connection string through the stored procedure of that name.
        /// </summary>
        public string GetAzureIotConnectionString(int deviceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { deviceId })
                .GetProcedureCommand("GetAzureIotConnectionString")
                .ExecuteScalar<string>(ConnectionString);
        }

        /// <summary>
        /// Returns every distinct, non-null, decrypted AzureIoTHub value across all profiles.
        /// </summary>
        public string[] GetAzureIotConnectionStrings()
        {
            return new SqlCommandBuilder()
				.AddObject(new { name = WinAgentSettingsKey.AzureIoTHub.Name })
                .GetCommand(@"EXEC dbo.OpenCYNEDEXKey;
SELECT DISTINCT 
ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value)
FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id=v.KeyId
WHERE k.Name=@name AND Value IS NOT NULL
EXEC dbo.CloseCYNEDEXKey;")
                .All<string>(ConnectionString).ToArray();
        }

        #endregion BackupRecipient Settings
        /// <summary>
        /// Returns the PackageID of the service item with this id.
        /// </summary>
        public int GetPackageIdByItemId(int itemId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { itemId })
                .GetCommand(@"SELECT PackageID FROM ServiceItems WHERE ItemID = @itemId")
                .ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Sets the UpdateInProcess flag of the device chosen by Guid. GetNeedInstallUpdatesDevices
        /// skips devices with the flag set.
        /// </summary>
        public void SetUpdateInProcess(Guid guid, bool value)
        {
            new SqlCommandBuilder()
				.AddObject(new
				{
					Guid = guid,
					UpdateInProcess = value
                })
				.GetUpdateCommand("Device", new[] {"Guid"})
				.ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// top goes into the SQL text as an int; null returns every device of the item.
        /// </summary>
        public List<int> GetDevicesByItemId(int itemId, int? top)
        {
            return new SqlCommandBuilder()
                .AddObject(new { itemId })
                .GetCommand($@"
SELECT {(top == null ? "" : $"TOP {top}")} ID
FROM Device 
WHERE ItemId=@itemID
")
                .All<int>(ConnectionString);
        }
        /// <summary>
        /// Returns devices of the item that are not already updating and whose decrypted Info JSON
        /// lists at least one entry in any of the five update lists. top limits the count when set.
        /// </summary>
        public List<int> GetNeedInstallUpdatesDevices(int itemId, int? top)
        {
            return new SqlCommandBuilder()
                .AddObject(new { itemId })
                .GetCommand($@"
SELECT {(top == null ? "" : $"TOP {top}")} ID
FROM (SELECT GUID, ID, ISNULL(dbo.CYNEDEXDecryptBigString(Info), Info) as Info 
FROM Device 
WHERE UpdateInProcess=0 AND ItemId=@itemID) D
WHERE 
	JSON_VALUE(D.Info, '$.SystemInfo.Updates.CriticalUpdates[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.SecurityUpdates[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.ServicePacks[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.UpdateRollups[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.Updates[0].Title')  IS NOT NULL")
                .All<int>(ConnectionString);
        }

        /// <summary>
        /// Deletes values only when the profile belongs to this item, so passing a global profile's
        /// id with an item id removes nothing.
        /// </summary>
        public void ResetWinAgentSettings(int itemId, int settingId)
        {
            new SqlCommandBuilder()
                .AddObject(new {id = settingId, itemId = itemId})
                .GetCommand("DELETE FROM WinAgentSettingsValues WHERE SettingId IN (SELECT Id FROM WinAgentSettings WHERE Id=@id AND ItemId=@itemId)")
                .ExecuteNonQuery(ConnectionString);
		}

		public void ClearChildSettings(int settingId, SqlTransaction trans)
        {
	        new SqlCommandBuilder()
		        .AddObject(new {settingId})
		        .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
DELETE v
from WinAgentSettingsValues v
join WinAgentSettings s on s.Id=v.SettingId 
join WinAgentSettings p ON p.Id=@settingId
where 
	s.ItemId is not null 
	and (s.ParentId IS NOT NULL AND s.ParentId=@settingId OR s.ParentId IS NULL AND p.Type=99)
	and exists(select * from WinAgentSettingsValues where KeyId=v.KeyId  AND (dbo.CYNEDEXDecryptBigString(Value)=dbo.CYNEDEXDecryptBigString(v.Value) OR AllowUserControl IS NOT NULL AND AllowUserControl=0) AND SettingId=@settingId)
exec dbo.CloseCYNEDEXKey;
")
		        .ExecuteNonQuery(ConnectionString, trans);
        }

        /// <summary>
        /// Returns the first non-null decrypted value among global profiles. TOP 1 has no ORDER BY,
        /// so with several values the one returned is not fixed.
        /// </summary>
        public string GetGeoLocationApiKey()
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    key=WinAgentSettingsKey.GeolocationApiKey.Name
                })
                .GetCommand(@"exec dbo.OpenCYNEDEXKey;
    select top 1 dbo.CYNEDEXDecryptBigString(Value) 
    from WinAgentSettingsValues v
    join WinAgentSettingsKeys k ON k.Id=v.KeyId
    join WinAgentSettings s ON v.SettingId = s.Id
    where 
    k.Name=@key
    and dbo.CYNEDEXDecryptBigString(Value)  is not null
    and s.ItemId is null
    exec dbo.CloseCYNEDEXKey;")
                .ExecuteScalar<string>(ConnectionString);
        }

        /// <summary>
        /// Builds an update of the Device table from deviceId and organizationLocationId; the
        /// result of ExecuteScalar is discarded.
        /// </summary>
        public static void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId)
        {
            new SqlCommandBuilder().AddObject(new { deviceId, organizationLocationId })
                .GetUpdateCommand("Device", new[] { "ID" })
                .ExecuteScalar(ConnectionString);
        }

        /// <summary>
        /// Returns non-deleted devices with at least one driver in the decrypted Info JSON whose
        /// IsSigned is the string 'False'. DISTINCT keeps one row per device. SettingName comes
        /// from the device's assigned profile or from the profile for its type and item, and
        /// otherwise from the global profile for its type. A null itemId covers all items.
        /// </summary>
        public List<DeviceInfo> GetUnsignedDriversDevices(int? itemId)
        {
            return new SqlCommandBuilder().AddObject(new { itemId })
                .GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT 
    D.ID,
	[Guid],
	Name,
	FriendlyName,
	D.ItemID,
	UserItemID,
	LastHeartbeat,
	DeviceUser,
	DeviceUserId,
	CurrentUser,
	CurrentUserId,
	U.Username,
	P.PackageID,
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	OrganizationLocationId,
	Info = ISNULL(dbo.NewBigFieldDecrypt(Info), ''''),
	ds.AdSyncEnabled,
	ds.VeeamEnabled,
	ds.VeeamLastConnectResult,
	ds.VeeamLastConnectMessage,
	d.DeviceType,
	d.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
	SI.ItemName as OrganizationName,
	ISNULL(S.SettingName, S1.SettingName) as SettingName
FROM Device D with (NOLOCK)
JOIN (
	select DISTINCT Device.ID
	FROM (SELECT * FROM (SELECT dbo.CYNEDEXDecryptBigString(Info) Info, ID FROM Device with (NOLOCK) WHERE Deleted = 0) D WHERE JSON_QUERY(Info, '$.SystemInfo.Drivers.Drivers') IS NOT NULL) Device
	CROSS APPLY OPENJSON(Info,'$.SystemInfo.Drivers.Drivers')
	WHERE JSON_VALUE(value, '$.IsSigned') = 'False'
) T ON T.ID=D.ID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI with (NOLOCK) on SI.ItemID = D.ItemID
INNER JOIN Packages AS P with (NOLOCK) ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U with (NOLOCK) ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
WHERE @itemId IS NULL OR @itemId IS NOT NULL AND D.ItemId=@itemId
exec dbo.CloseCYNEDEXKey;")
                .All<DeviceInfo>(ConnectionString);
        }

        /// <summary>
        /// Returns the distinct item ids that still have at least one non-deleted device.
        /// </summary>
        public int[] GetDeviceItemIds()
        {
            return new SqlCommandBuilder().GetCommand("SELECT DISTINCT ItemId FROM Device WITH (nolock) WHERE deleted=0")
				.All<int>(ConnectionString).ToArray();
		}

        /// <summary>
        /// Writes only when the status actually changes and the device is not deleted. A row whose
        /// current status is NULL never passes the &lt;&gt; test, so it stays NULL.
        /// </summary>
        public void SetIntuneCompliantStatus(int id, IntuneCompliantStatus status)
        {
            new SqlCommandBuilder().AddObject(new
                {
                    id, status
                }).GetCommand(@"UPDATE Device SET IntuneCompliantStatus=@status WHERE id=@id AND IntuneCompliantStatus<>@status AND deleted=0")
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Same rule as SetIntuneCompliantStatus, applied to every non-deleted device of the item.
        /// </summary>
        public void SetIntuneCompliantStatusByItemId(int itemId, IntuneCompliantStatus status)
        {
            new SqlCommandBuilder().AddObject(new
            {
                itemId,
                status
            }).GetCommand(@"UPDATE Device SET IntuneCompliantStatus=@status WHERE ItemId=@itemId AND IntuneCompliantStatus<>@status AND deleted=0")
            .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Returns whether the select built from accountId against RemoteAdUsers finds any row.
        /// </summary>
        public bool IsRemoteAdUser(int accountId) => new SqlCommandBuilder()
            .AddObject(new { accountId })
            .GetSelectCommand("RemoteAdUsers", "MappedAccountId")
            .Any(ConnectionString);
    }
}
