/*
 * Reads and writes the SQL Server data behind Windows agent devices: device rows and heartbeats,
 * queued device commands, per-device JSON settings, the backup inventory each agent reports, the
 * daily backup compliance reports built from that inventory, and the layered agent settings
 * tables. Most members send one parameterised command, either a stored procedure through SqlHelper
 * or inline SQL through the SqlCommandBuilder helpers, against the shared ConnectionString. Backup
 * data comes in through SyncBackups, which upserts jobs, sessions, storages, objects and restore
 * points in one transaction. It goes out through GenerateDeviceBackupReport, which snapshots that
 * state into report, copy and copy-restore-point rows for the report and calendar queries. Both
 * wait on the same per-device named mutex, SyncBackups only for a non-empty package, and many
 * queries bracket their work with OpenCYNEDEXKey and CloseCYNEDEXKey in the same batch.
 */
namespace TalleRex.EnterpriseServer
{
    using Base.WindowsAgent.Notifications;
    using Microsoft.ApplicationBlocks.Data;
    using TalleRex.Core.Common;
    using TalleRex.Core.Common.Data;
    using TalleRex.Core.Common.Providers.Base.WinAgent;
    using TalleRex.Core.Common.Utils;
    using TalleRex.CoreEnterpriseServer;
    using TalleRex.CoreEnterpriseServer.Base.Storage;
    using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// ConnectionString, ObjectQualifier, VerifyColumnName and VerifyColumnValue come from
    /// DataProviderBase. The class mixes static and instance methods and declares no instance
    /// fields, so an instance is needed only to reach the instance members.
    /// </summary>
    public class WindowsAgentDataProvider : TalleRex.CoreEnterpriseServer.DataProviderBase<WindowsAgentDataProvider>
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
        /// Works like the Vm query but groups by compliance category. Each report's Category is a
        /// bit mask, and joining the constant set 1, 2, 4, 8, 16 with (Category &amp; c) = c splits
        /// it, so Category 6 counts once under 2 and once under 4. PolicyValue carries the limit
        /// belonging to the category: MaxLastSeenDaysCount for 2, MinRestorePointsCount for 4,
        /// MinValidCopyCount for 8, NULL otherwise. It is part of the grouping, so objects held to
        /// different limits on one day give separate events. Result is 0 for category 1, 3 for 16
        /// and 2 for the rest.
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

        // Получить данные
        #region DEVICE
        public static IDataReader GetDevice(int id, bool withInfo)
        {
            // The returned reader keeps the connection SqlHelper opened for it until the caller
            // disposes the reader, so callers must dispose it after reading. GetDeviceByGuid and
            // the paged readers below hand back readers in the same way.
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDevice",
                new SqlParameter("@Id", id),
                new SqlParameter("@WithInfo", withInfo));
        }

        public static IDataReader GetDeviceByGuid(Guid guid, bool withInfo)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceByGuid",
                new SqlParameter("@DeviceGuid", guid),
                new SqlParameter("@WithInfo", withInfo));
        }

        public static IDataReader GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool? deleted, bool withInfo)
        {
            // filterColumn and sortColumn pass through VerifyColumnName, and filterValue through
            // VerifyColumnValue, before reaching the procedure; every paged reader in this class
            // repeats these checks. The literal 60 placed before the parameters selects a
            // different SqlHelper overload from the one GetDevice uses.
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDevicesPaged", 60,
                new SqlParameter("@ItemID", itemId),
                new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
                new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
                new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows),
                new SqlParameter("@Deleted", deleted),
                new SqlParameter("@WithInfo", withInfo));
        }

        public static IDataReader GetDevicesGridPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool? deleted, bool withInfo, int organizationLocationId, int? settingId)
        {
            // deleted and settingId are handed over as boxed nullables. In ADO.NET a parameter
            // whose Value is null, rather than DBNull.Value, is not sent at all, so for a null the
            // procedure's own default for that parameter applies. SetDevice and LightHeartbeat
            // convert null to DBNull.Value instead, which sends an explicit SQL NULL.
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDevicesGridPaged", 60,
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

        public static int SetDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName,
            int accountId, int itemId, string info, bool firstHeartbeat, int? settingId)
        {
            // The first column of the procedure's first row is unboxed straight to int. A missing
            // row or a NULL value makes this cast throw instead of yielding 0. deviceType is sent
            // as its integer value.
            return (int)SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "SetDevice",
                new SqlParameter("@UserGuid", userGuid),
                new SqlParameter("@DeviceGuid", deviceGuid),
                new SqlParameter("@DeviceType", (int)deviceType),
                new SqlParameter("@UserName", userName),
                new SqlParameter("@DeviceName", deviceName),
                new SqlParameter("@AccountID", accountId),
                new SqlParameter("@ItemID", itemId),
                new SqlParameter("@Info", info),
                new SqlParameter("@FirstHeartbeat", firstHeartbeat),
                new SqlParameter("@SettingId", settingId.HasValue ? (object)settingId.Value : DBNull.Value));
        }

        public static void UpdateLastHeartbeat(Guid deviceGuid)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "UpdateDeviceLastHeartbeat",
                new SqlParameter("@DeviceGuid", deviceGuid));
        }

        public static void LightHeartbeat(Guid deviceGuid, Guid? userGuid)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeviceLightHeartbeat",
                new SqlParameter("@DeviceGuid", deviceGuid),
                new SqlParameter("@UserGuid", userGuid.HasValue ? (object)userGuid.Value : DBNull.Value));
        }

        public static void DeleteDevice(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeleteDevice",
                new SqlParameter("@Id", id));
        }
        public static void MarkDeviceAsDeleted(int id, bool deleted)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "MarkDeviceAsDeleted",
                new SqlParameter("@Id", id),
                new SqlParameter("@Deleted", deleted));
        }
        public static void ForeachDeletedDevicesForClearIoT(Lazy<ITaskManager> taskManager, Func<int, string, bool> iteration)
        {
            try
            {
                // Candidates are rows flagged Deleted that still carry an IoTName and whose
                // LastHeartbeat is more than seven days before the server's current time. A NULL
                // LastHeartbeat fails the comparison, so such rows are never picked. The NOLOCK
                // hint reads without shared locks and can see uncommitted rows.
                var devices = new SqlCommandBuilder().GetCommand("SELECT Id, IoTName FROM Device WITH (NOLOCK) WHERE Deleted =1 and IoTName is not null and LastHeartbeat < dateadd(day, -7, GETDATE())").All<TalleRex.CoreEnterpriseServer.DeviceInfo>(ConnectionString);

                foreach(var device in devices)
                {
                    try
                    {
                        // Удалять данные из Main, если такое же имя есть в ещё НЕ удалённом устройстве
                        var exists = new SqlCommandBuilder()
                            .AddObject(new { ID = device.ID, IoTName = device.IoTName })
                            .GetCommand("SELECT Id FROM Device WITH (NOLOCK) WHERE IoTName=@IoTName AND Id<>@ID")
                            .Any(ConnectionString);
                        // The name check looks at any other Device row, deleted or not. When one
                        // exists, only this row's IoTName is cleared and the callback is skipped,
                        // so iteration is not asked about a name that another row still holds.
                        if (exists)
                        {
                            SetDeviceIoTName(device.ID, null);
                            continue;
                        }

                        // Для поиска соответствующего устройства нужно обратиться к "Платформе"
                        if (iteration(device.ID, device.IoTName))
                        {
                            // The callback decides whether the name has been dealt with. Returning
                            // false leaves IoTName set, so the same device is offered again on a
                            // later run as long as it still qualifies.
                            SetDeviceIoTName(device.ID, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one device is logged with its id and the loop moves on to
                        // the next device. The outer catch therefore only sees failures of the
                        // initial candidate query.
                        taskManager.Value.WriteWarning($"ForeachDeletedDevicesForClearIoT failed (for deviceId={device.ID}): " + ex);
                    }
                }
            }
            catch (Exception ex)
            {
                taskManager.Value.WriteWarning("ForeachDeletedDevicesForClearIoT failed: " + ex);
            }
        }

        public static void SetDeviceInfo(int id, string info)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "SetDeviceInfo",
                new SqlParameter("@Id", id),
                new SqlParameter("@Info", info));
        }

        public static int GetLocationByIPAddress(string ipAddress)
        {
            // Unlike the other procedure calls in this class, the procedure name here carries no
            // ObjectQualifier prefix.
            object ret = SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, "GetLocationByIPAddress", new SqlParameter("@IPAddress", ipAddress));
            int id = 0;
            // There are three outcomes. A null scalar (no row) leaves id at 0. A value whose text
            // parses as an int returns that int. Anything else returns -1. DBNull falls into the
            // last case because its ToString is the empty string, which does not parse.
            if (ret != null && !int.TryParse(ret.ToString() ?? "0", out id))
                return -1;
            return id;
        }

        public static List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId = 0)
        {
            // When the caller omits itemId it is sent as 0, not as NULL.
            IDataReader reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceUsers",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@ItemId", itemId));
            return ObjectUtils.CreateListFromDataReader<DeviceUserInfo>(reader);
        }

        public static DeviceUserInfo GetDeviceUser(Guid guid)
        {
            return ObjectUtils.FillObjectFromDataReader<DeviceUserInfo>(SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceUser",
                new SqlParameter("@Guid", guid)));
        }

        public static void SetDeviceAntivirusStatus(Guid guid, string status)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "SetDeviceAntivirusStatus",
                new SqlParameter("@Guid", guid),
                new SqlParameter("@AntivirusStatus", status));
        }

        public static void SetDeviceApiKey(Guid guid, string apiKey)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "SetDeviceApiKey",
                new SqlParameter("@Guid", guid),
                new SqlParameter("@ApiKey", apiKey));
        }

        public static string GetDeviceIoTName(Guid deviceGuid)
        {
            // The NOLOCK read can return an IoTName that another transaction has written but not
            // yet committed.
            return new SqlCommandBuilder()
                .AddObject(new { guid = deviceGuid })
                .GetCommand("SELECT IoTName FROM Device with (NOLOCK) WHERE Guid=@guid")
                .ExecuteScalar<string>(ConnectionString);
        }

        public int GetDeviceIdByIoTName(string connectionString, string ioTName)
        {
            var devices = new SqlCommandBuilder().AddObject(new { ioTName = ioTName }).GetCommand("SELECT Id FROM Device with (NOLOCK) WHERE IoTName=@ioTName").All<int>(ConnectionString);
            // The name is looked up across all Device rows. With several matches, the tie is
            // broken by comparing each device's GetAzureIotConnectionString result with
            // connectionString, and 0 is returned when none match. One match returns its id; no
            // match gives 0 through FirstOrDefault. connectionString serves only as this
            // comparison value: the query itself runs on the class's ConnectionString.
            if (devices.Count > 1)
            {
                foreach (var id in devices)
                {
                    if (GetAzureIotConnectionString(id) == connectionString)
                    {
                        return id;
                    }
                }
                return 0;
            }
            return devices.FirstOrDefault();
        }

        public static void SetDeviceIoTName(int id, string iotName)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "SetDeviceIoTName",
                new SqlParameter("@Id", id),
                new SqlParameter("@IoTName", iotName));
        }
        #endregion

        #region DEVICECOMMAND
        public static IDataReader GetDeviceCommandsPaged(int deviceId, int deviceUserId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceCommandsPaged",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@DeviceUserId", deviceUserId),
                new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
                new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
                new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows));
        }

        public static IDataReader GetDeviceCommandsPagedByDeviceId(int deviceId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceCommandsPagedByDeviceId",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
                new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
                new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows));
        }

        public static IDataReader GetDeviceCommandById(int commandId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetDeviceCommandById",
                new SqlParameter("@ID", commandId));
        }

        public static void AddDeviceCommand(int deviceId, int deviceUserId, string commandType, string serializedContent)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "AddDeviceCommand",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@DeviceUserId", deviceUserId),
                new SqlParameter("@CommandType", commandType),
                new SqlParameter("@SerializedContent", serializedContent));
        }

        public static void DeleteDeviceCommand(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeleteDeviceCommand",
                new SqlParameter("@ID", id));
        }
        #endregion

        public int AccountIdByUserPrincipalName(int? deviceId, int? itemId, string username)
        {
            // A null deviceId or itemId becomes -1 through ISNULL, so a missing identifier only
            // matches rows whose id is -1. A user matches when UserPrincipalName equals username
            // or starts with username plus '@', so 'jdoe' matches 'jdoe' and 'jdoe@corp'. '%' or
            // '_' inside username act as LIKE wildcards. Rows without a MappedAccountId are
            // skipped, and TOP 1 without ORDER BY picks any one of several matches.
            return new SqlCommandBuilder()
                .AddObject(new { deviceId = deviceId, username = username, itemId = itemId })
                .GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT TOP 1 users.MappedAccountId 
FROM RemoteAdUsersDecrypted users
JOIN Device device with (NOLOCK) ON device.ID = users.DeviceId
WHERE 
	(device.ID=ISNULL(@deviceId,-1) OR device.ItemId=ISNULL(@itemId,-1))
	AND (users.UserPrincipalName=@username OR users.UserPrincipalName LIKE (@username + '@%'))
	AND users.MappedAccountId IS NOT NULL
exec dbo.CloseCYNEDEXKey;"
                )
                .ExecuteScalar<int>(ConnectionString);
        }


        public static void SetDeviceSettings(int deviceId, DeviceSettings settings)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    // The JSON is written through dbo.CYNEDEXEncryptString and falls back to the
                    // raw JSON when that function returns NULL; the key is opened and closed in
                    // the same batch. The helper receives trans, so the write needs the Commit
                    // below; disposing an uncommitted transaction rolls it back.
                    new SqlCommandBuilder()
                         .AddObject(new { ID = deviceId, Settings = JsonConvert.SerializeObject(settings) })
                         .GetCommand("EXEC OpenCYNEDEXKey;" +
                            "UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE ID=@ID;" +
                            "EXEC CloseCYNEDEXKey;")
                         .ExecuteNonQuery(ConnectionString, trans);
                    trans.Commit();
                }
            }
        }

        public static DeviceSettings GetDeviceSettings(int deviceId, SqlTransaction trans = null)
        {
            var result = new SqlCommandBuilder()
                .AddObject(new { ID = deviceId })
                .GetCommand("EXEC OpenCYNEDEXKey;" +
                    "SELECT ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device with (NOLOCK) WHERE ID=@ID;" +
                    "EXEC CloseCYNEDEXKey;")
                .ExecuteScalar<string>(ConnectionString, trans);

            // A device with no row, or with NULL or empty Settings, gets a new default
            // DeviceSettings rather than null, so callers can read and change fields without a
            // null check. The read uses the same CYNEDEXDecryptString-or-raw fallback that the
            // write uses.
            return !string.IsNullOrEmpty(result)
                ? JsonConvert.DeserializeObject<DeviceSettings>(result)
                : new DeviceSettings();
        }

        public List<DeviceInfo> GetDevicesInfoByAccountId(int accountId)
        {
            // DISTINCT collapses the repeats that appear when one account has several DeviceUsers
            // rows for the same device, and deleted devices are left out. GetDevicesByAccountId
            // below returns the same device set as bare ids.
            return new SqlCommandBuilder()
                .AddObject(new { accountId = accountId })
                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT DISTINCT du.DeviceId, d.Name, d.Guid, d.ID, dbo.CYNEDEXDecryptBigString(d.Info) as Info
FROM DeviceUsers du
JOIN Device d ON d.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId
exec dbo.CloseCYNEDEXKey;")
                .All<DeviceInfo>(ConnectionString);
        }

        public IEnumerable<int> GetDevicesByAccountId(int accountId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { accountId = accountId })
                .GetCommand(@"SELECT DISTINCT du.DeviceId 
FROM DeviceUsers du
JOIN Device d ON d.ID = du.DeviceId
WHERE d.Deleted = 0 AND du.AccountId = @accountId")
                .All<int>(ConnectionString);
        }

        public static void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
        {
            // A cheap read outside any transaction returns early when the result and message
            // already match. The common unchanged case therefore never opens a connection or a
            // transaction.
            var settings = GetDeviceSettingsByGuid(guid);
            if (settings.AdLastLoginResult == result && settings.AdLastLoginMessage == message) return;
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The settings are read again inside the RepeatableRead transaction and
                    // compared again, because another writer may have changed them since the first
                    // read. Returning here disposes the transaction without a commit, so it rolls
                    // back with nothing written.
                    settings = GetDeviceSettingsByGuid(guid, trans);
                    if (settings.AdLastLoginResult == result && settings.AdLastLoginMessage == message) return;

                    // The whole settings document is re-serialized. Every field other than these
                    // two is written back exactly as it was just read.
                    settings.AdLastLoginResult = result;
                    settings.AdLastLoginMessage = message;
                    new SqlCommandBuilder()
                         .AddObject(new { guid = guid, Settings = JsonConvert.SerializeObject(settings) })
                         .GetCommand("EXEC OpenCYNEDEXKey;" +
                            "UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;" +
                            "EXEC CloseCYNEDEXKey;")
                         .ExecuteNonQuery(ConnectionString, trans);
                    trans.Commit();
                }
            }
        }

        public static void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
        {
            // This method follows the same read, re-check under RepeatableRead, and whole-document
            // write as UpdateDeviceSettingsAdLastLoginResult, applied to the
            // VeeamLastConnectResult and VeeamLastConnectMessage pair.
            var settings = GetDeviceSettingsByGuid(guid);
            if (settings.VeeamLastConnectResult == result && settings.VeeamLastConnectMessage == message) return;
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    settings = GetDeviceSettingsByGuid(guid, trans);
                    if (settings.VeeamLastConnectResult == result && settings.VeeamLastConnectMessage == message) return;

                    settings.VeeamLastConnectResult = result;
                    settings.VeeamLastConnectMessage = message;
                    new SqlCommandBuilder()
                         .AddObject(new { guid = guid, Settings = JsonConvert.SerializeObject(settings) })
                         .GetCommand("EXEC OpenCYNEDEXKey;" +
                            "UPDATE Device SET Settings=ISNULL(dbo.CYNEDEXEncryptString(@Settings),@Settings) WHERE Guid=@guid;" +
                            "EXEC CloseCYNEDEXKey;")
                         .ExecuteNonQuery(ConnectionString, trans);
                    trans.Commit();
                }
            }
        }

        public static DeviceSettings GetDeviceSettingsByGuid(Guid guid, SqlTransaction trans = null)
        {
            // This is the guid-keyed twin of GetDeviceSettings, with the same NOLOCK read,
            // decrypt-or-raw fallback and default object for a missing or empty value. Passing
            // trans runs the read inside the caller's transaction, as the two update methods above
            // do.
            var result = new SqlCommandBuilder()
                .AddObject(new { guid = guid })
                .GetCommand("EXEC OpenCYNEDEXKey;" +
                    "SELECT ISNULL(dbo.CYNEDEXDecryptString(Settings),Settings) FROM Device with (NOLOCK) WHERE Guid=@guid;" +
                    "EXEC CloseCYNEDEXKey;")
                .ExecuteScalar<string>(ConnectionString, trans);

            return !string.IsNullOrEmpty(result)
                ? JsonConvert.DeserializeObject<DeviceSettings>(result)
                : new DeviceSettings();
        }

        public void ForceFullBackupSync(int deviceId)
        {
            // Clearing LastBackupSyncDate makes GetBackupTimeMark return NULL for both marks of
            // this device. It also makes GenerateDeviceBackupReport fall back to the newest copy
            // CreationTime as its sync date.
            new SqlCommandBuilder()
                .AddObject(new { id = deviceId, LastBackupSyncDate = (DateTime?)null })
                .GetUpdateCommand("Device", "id")
                .ExecuteNonQuery(ConnectionString);
        }

        public BackupTimeMark GetBackupTimeMark(Guid guid)
        {
            // Both marks are NULL while LastBackupSyncDate is NULL. Otherwise LastSessionTime is
            // the greatest over sessions of the later of EndTime and CreationTime, and
            // LastStorageTime does the same over storage ModificationTime and CreationTime. For
            // example, sessions ending at 10:00 and 11:30 give 11:30. A device with no sessions or
            // no storages gets NULL from the LEFT JOIN.
            return new SqlCommandBuilder()
                .AddObject(new { guid = guid })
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
        /// The mutex is named and therefore shared by all processes on the machine. WaitOne blocks
        /// with no timeout. An abandoned mutex throws AbandonedMutexException, but the thread then
        /// owns it, so the mutex is still returned.
        /// </summary>
        private Mutex TryOpenMutex(string key)
        {
            try
            {
                // The mutex is created with initiallyOwned false, so ownership comes only from the
                // WaitOne call below.
                var mutex = new Mutex(false, key);
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                return mutex;
            }
            catch
            {
                // Any failure other than abandonment, whether in creating the mutex or in waiting
                // on it, returns null. Callers then go on without the lock, and TryCloseMutex
                // accepts the null.
                return null;
            }
        }

        private bool TryCloseMutex(Mutex mutex)
        {
            if (mutex == null) return true;
            try
            {
                try
                {
                    // ReleaseMutex throws when the calling thread does not own the mutex, for
                    // example when it was acquired on another thread. The finally block disposes
                    // the handle in every case, and the outer catch turns the throw into false.
                    mutex.ReleaseMutex();
                    return true;
                }
                finally
                {
                    mutex.Dispose();
                }
            }
            catch
            {
                return false;
            }
        }

        public Guid[] SyncBackups(Lazy<ITaskManager> taskManager, Guid guid, BackupPackage package)
        {
            taskManager.Value.Write($"SyncBackups started for device guid={guid}");
            // GetDeviceIdName throws IndexOutOfRangeException for an unknown guid, so nothing
            // below runs and no mutex is taken.
            var deviceIdAndName = GetDeviceIdName(guid);
            var deviceId = deviceIdAndName.Key;

            taskManager.Value.Write($"DeviceName={deviceIdAndName.Value}, DeviceId={deviceId}");

            // An empty package only writes the sync time and license date, so it skips the device
            // lock. A non-empty package waits, with no timeout, on the DeviceBackup_<id> name for
            // any report generation or other sync of the same device.
            var mutex = package.IsEmpty ? null : TryOpenMutex(GetDeviceBackupMutexName(deviceId));

            taskManager.Value.Write("Mutex is "+ (mutex == null ? "null" : "opened") +"...");

            try
            {
                // This update runs on its own connection, outside the transaction below.
                // LastSyncTime, and LicenseExpirationDate when the package has one, stay written
                // even if the sync that follows fails. LicenseExpirationDate is only included
                // under the HasValue condition.
                new SqlCommandBuilder()
                    .AddObject(new { guid = guid, LastSyncTime = DateTime.Now })
                    .AddObjectIf(new { LicenseExpirationDate = package.LicenseExpirationDate }, package.LicenseExpirationDate.HasValue)
                    .GetUpdateCommand("Device", "Guid")
                    .ExecuteNonQuery(ConnectionString);

                var isDeletedObjects = Enumerable.Empty<Guid>();

                taskManager.Value.Write($"package.IsEmpty={package.IsEmpty}...");

                if (!package.IsEmpty)
                {
                    using (var conn = new SqlConnection(ConnectionString))
                    {
                        conn?.Open();
                        // All table syncs and the deletion pass share this one transaction, so a
                        // failure in any of them rolls back the entire package.
                        using (var trans = conn?.BeginTransaction())
                        {
                            taskManager.Value.Write("SQL transaction started...");        
                            taskManager.Value.Write($"SyncBackupJobs - {package.Jobs?.Length ?? 0}...");
                            // The order matters. Storages are synced before restore points because
                            // a new restore point is only inserted when its storage row exists.
                            // SyncBackupActiveObjects runs after SyncBackupObjects, so an object
                            // listed in Objects but missing from ActiveObjectGuids ends up with
                            // DeletedAt set.
                            SyncBackupJobs(package.Jobs, deviceId, trans);
                            taskManager.Value.Write("SyncBackupJobs - ok...");
                            taskManager.Value.Write($"SyncBackupRunningJobs - {package.RunningJobs?.Length ?? 0}...");
                            SyncBackupRunningJobs(package.RunningJobs, deviceId, trans);
                            taskManager.Value.Write("SyncBackupRunningJobs - ok...");
                            taskManager.Value.Write($"SyncBackupSessions - {package.Sessions?.Length ?? 0}...");
                            SyncBackupSessions(package.Sessions, deviceId, trans);
                            taskManager.Value.Write("SyncBackupSessions - ok...");

                            taskManager.Value.Write($"SyncBackupStorages - {package.Storages?.Length ?? 0}...");
                            SyncBackupStorages(package.Storages, deviceId, trans);
                            taskManager.Value.Write("SyncBackupStorages - ok...");
                            taskManager.Value.Write($"SyncBackupObjects - {package.Objects?.Length ?? 0}...");
                            SyncBackupObjects(package.Objects, deviceId, trans);
                            taskManager.Value.Write("SyncBackupObjects - ok...");
                            taskManager.Value.Write($"SyncBackupRestorePoints - {package.RestorePoints?.Length ?? 0}...");
                            SyncBackupRestorePoints(package.RestorePoints, deviceId, trans);
                            taskManager.Value.Write("SyncBackupRestorePoints - ok...");

                            taskManager.Value.Write($"SyncBackupActiveObjects - {package.ActiveObjectGuids?.Length ?? 0}...");
                            isDeletedObjects = SyncBackupActiveObjects(package.ActiveObjectGuids, deviceId, trans);
                            taskManager.Value.Write("SyncBackupActiveObjects - ok...");

                            trans?.Commit();
                            taskManager.Value.Write("SQL transaction commited...");
                        }
                    }
                }

                // The returned ids are the objects sent, the objects just marked deleted and the
                // objects of the sent restore points, without repeats. When package.Objects is
                // null, the null-conditional operator skips the whole chain and the method returns
                // null, whatever else the package held.
                return package.Objects?.Select(o => o.Id).Union(isDeletedObjects)
                    .Union(package.RestorePoints?.Select(o => o.ObjectId) ?? Enumerable.Empty<Guid>())
                    .Distinct()
                    .ToArray();
            }
            finally
            {
                // The finally block releases the lock on success and on exception alike, and
                // TryCloseMutex also accepts the null mutex of an empty package.
                TryCloseMutex(mutex);
                taskManager.Value.Write("Mutex was closed...");
            }
        }
        private static string GetDeviceBackupMutexName(int deviceId)
        {
            // SyncBackups and GenerateDeviceBackupReport both build the lock name here, so one
            // device id maps to one lock in every process.
            return "DeviceBackup_" + deviceId;
        }

        private void SyncBackupObjects(BackupObject[] objects, int deviceId, SqlTransaction transaction)
        {
            foreach (var o in objects ?? Enumerable.Empty<BackupObject>())
            {
                // This is an upsert keyed on DeviceId and Id. An existing object is revived by
                // clearing DeletedAt and gets LastSeenDate set to now, and a new object is
                // inserted with that LastSeenDate. The date comes from DateTime.Now on this
                // server, while the not-seen checks in the metrics queries compare it with
                // GETDATE() on the database server.
                new SqlCommandBuilder()
                     .AddObject(new { deviceId = deviceId, date = DateTime.Now })
                     .AddObject(o)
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

        private Guid[] SyncBackupActiveObjects(Guid[] activeObjects, int deviceId, SqlTransaction transaction)
        {
            var result = new List<Guid>();
            // Reads the ids of the device's objects not yet marked deleted. The read runs inside
            // the transaction, so objects upserted just before are included.
            foreach (var objectId in new SqlCommandBuilder()
                .AddObject(new { deviceId = deviceId })
                .GetCommand(@"SELECT obj.Id 
    FROM DeviceBackupObject obj
    WHERE 
        obj.DeviceId=@deviceId
        AND obj.DeletedAt IS NULL")
                .Execute(ConnectionString, transaction, cmd =>
                {
                    var list = new List<Guid>();

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add((Guid)reader["Id"]);
                        }
                    }
                    return list.ToArray();
                    }))
            {
                // An object missing from activeObjects gets DeletedAt set to now and is returned;
                // a null activeObjects marks every live object. For example, stored objects A, B,
                // C with active {A, C} mark only B. Contains searches the array linearly, so the
                // cost grows with both list sizes.
                if (activeObjects == null || !activeObjects.Contains(objectId))
                {
                    new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId, date = DateTime.Now, id = objectId })
                    .GetCommand(@"UPDATE [DeviceBackupObject] SET DeletedAt=@date WHERE [DeviceId]=@deviceId AND Id=@id")
                    .ExecuteNonQuery(ConnectionString, transaction);
                    result.Add(objectId);
                }
            }
            return result.ToArray();
        }

        private void SyncBackupRestorePoints(BackupRestorePoint[] restorePoints, int deviceId, SqlTransaction transaction)
        {

            // A single timestamp serves as CreatedAt for each point inserted and as DeletedAt for
            // each point retired in this call.
            var createdAt = DateTime.Now;

            foreach (var p in restorePoints ?? Enumerable.Empty<BackupRestorePoint>())
            {
                // An update revives a known point by clearing DeletedAt and leaves CreatedAt,
                // StorageId and ObjectId as they were. The insert selects from
                // DeviceBackupStorage, so a point whose storage row does not exist for this device
                // inserts nothing and is skipped without error.
                new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId, createdAt = createdAt })
                    .AddObject(p)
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

            // For each job with points in this package, the job's other live points are retired.
            // For example, job J holding p1, p2 and p3, with a package listing p1 and p3, gets
            // DeletedAt set on p2. A job with no points in the package keeps all of its points.
            // The ids are written into the SQL text as a quoted, comma-separated list of Guid
            // strings.
            foreach (var group in (restorePoints ?? Enumerable.Empty<BackupRestorePoint>()).GroupBy(o => o.JobId))
            {
                new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId, jobId = group.Key, deletedAt = createdAt })
                    .GetCommand(@"UPDATE
DeviceBackupRestorePoint
SET DeletedAt=@deletedAt
WHERE [DeviceId]=@DeviceId AND JobId=@jobId AND DeletedAt IS NULL
AND Id NOT IN ('" + string.Join("','", group.Select(o => o.Id.ToString())) + @"')
")
                    .ExecuteNonQuery(ConnectionString, transaction);
            }

        }

        private static void SyncBackupStorages(BackupStorage[] storages, int deviceId, SqlTransaction transaction)
        {
            // This is an upsert keyed on DeviceId and Id; an update overwrites every listed column
            // with the sent values.
            foreach (var p in storages ?? Enumerable.Empty<BackupStorage>())
            {
                new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId })
                    .AddObject(p)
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

        private static void SyncBackupSessions(BackupJobSession[] sessions, int deviceId, SqlTransaction transaction)
        {
            // This is an upsert keyed on DeviceId and Id. An update overwrites JobId, both times,
            // Result, Progress, LogXml and Reason, so a session sent again replaces its earlier
            // values.
            foreach (var p in sessions ?? Enumerable.Empty<BackupJobSession>())
            {
                new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId })
                    .AddObject(p)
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

        private static void SyncBackupRunningJobs(Guid[] runningJobs, int deviceId, SqlTransaction transaction)
        {
            // An empty list is replaced by the empty Guid. Built from no ids, the IN list would be
            // IN (''), and SQL Server cannot convert '' to uniqueidentifier. With the empty Guid,
            // the first update matches no job unless one has that Id, and the second clears
            // IsRunning on all jobs of the device.
            if (runningJobs == null || runningJobs.Length == 0)
            {
                runningJobs = new Guid[] { new Guid() };
            }

            // For example, running ids A and B become 'A','B'. Jobs A and B get IsRunning 1 and
            // every other job of the device gets 0, in one batch.
            var guids = "'" + string.Join("','", runningJobs) + "'";

            new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId })
                    .GetCommand(
                        $@"UPDATE DeviceBackupJob SET IsRunning=1 WHERE DeviceId=@deviceId AND Id IN ({guids});
UPDATE DeviceBackupJob SET IsRunning=0 WHERE DeviceId=@deviceId AND Id NOT IN ({guids});")
                    .ExecuteNonQuery(ConnectionString, transaction);
        }

        private static void SyncBackupJobs(BackupJob[] jobs, int deviceId, SqlTransaction transaction)
        {
            // This is an upsert keyed on DeviceId and Id. An update overwrites every listed
            // column, including IsDeleted, with the sent values.
            foreach (var p in jobs ?? Enumerable.Empty<BackupJob>())
            {
                new SqlCommandBuilder()
                    .AddObject(new { deviceId = deviceId })
                    .AddObject(p)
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

        public List<UserInfo> GetDeviceBackupUsers()
        {
            // Lists each owner once, following Device to ServiceItems to Packages to Users. Only
            // devices with at least one backup job session contribute.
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

        private const int NotSeenMetricHoursCount = 72;

        /// <summary>
        /// NotSeenVmCount comes from a subquery. It counts objects on enabled, non-deleted devices
        /// that are not archived, not deleted, and whose LastSeenDate is more than
        /// NotSeenMetricHoursCount hours old. NotSeenHours echoes that constant so the caller can
        /// label the figure.
        /// </summary>
        public DataTable GetDeviceBackupMetrics(int? userId)
        {
            // Returns one row of counters over non-deleted devices with VeeamEnabled, optionally
            // for one user. A device counts as offline unless IsOnline is 1, and as a connection
            // error only when VeeamLastConnectResult is set and not 1. It counts as a license
            // error when its expiration date is no later than 30 days from now, including dates
            // already past; a NULL date is not counted. ISNULL turns the sums of an empty set into
            // 0.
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
        public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            // None has no detail list, so null is returned before any query runs.
            if (metric == BackupReportMetric.None) return null;
            // The SQL text is put together from fixed fragments chosen by metric; only @userId is
            // a parameter. LocalDiskUsageLow inner-joins DeviceLowVeeamDiskSpace and returns its
            // Reasons, while other metrics return '' as LowSpaceReasons. A metric without a
            // fragment here, such as NotSeenVmError, lists every enabled, non-deleted device.
            var dt = new SqlCommandBuilder()
.AddObject(new { userId })
.GetCommand($@"exec dbo.OpenCYNEDEXKey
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
    {(metric == BackupReportMetric.LocalDiskUsageLow ? "low.Reasons" : "''")} as LowSpaceReasons 
FROM DeviceView dv
JOIN DeviceSettingsView ds ON ds.ID=dv.ID
JOIN ServiceItems items ON items.ItemID = dv.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
JOIN Users u ON u.UserID = p.UserID
{(metric == BackupReportMetric.LocalDiskUsageLow ? "JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = dv.ID" : "")} 
WHERE ds.VeeamEnabled=1
    AND ISNULL(dv.Deleted,0)=0
	AND (@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
    {(metric == BackupReportMetric.CynedexCloudAgentOffline ? "AND dv.IsOnline = 0" : "")} 
	{(metric == BackupReportMetric.DbConnectionErrorCount ? "AND ds.VeeamLastConnectResult = 0" : "")} 
	{(metric == BackupReportMetric.LicenseError ? "AND DATEADD(day, 30, GETDATE())>=dv.VeeamLicenseExpirationDate" : "")} 
exec dbo.CloseCYNEDEXKey"
                    .Trim())
                    .FillDataTable(ConnectionString);

            // The column is added for every metric so the result always has the same shape. It is
            // only filled for DbConnectionErrorCount, from each row's Settings JSON; for other
            // metrics it stays DBNull.
            dt.Columns.Add("VeeamLastConnectMessage");

            if (metric == BackupReportMetric.DbConnectionErrorCount)
            {
                foreach (DataRow row in dt.Rows)
                {
                    row["VeeamLastConnectMessage"] = JsonConvert.DeserializeObject<DeviceSettings>(row["Settings"].ToString()).VeeamLastConnectMessage;
                }
            }

            return dt;
        }

        public DateTime? GetLatestDeviceBackupReportDate()
        {
            // MAX over an empty table yields one NULL row, so the result is null until the first
            // report exists.
            return new SqlCommandBuilder()
                    .GetCommand(@"SELECT MAX(CreationTime) FROM DeviceBackupReportObject")
                    .ExecuteScalar<DateTime?>(ConnectionString);
        }

        public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
        {
            // For the calendar day of date, picks per device and object the report with the
            // highest Id, skipping objects deleted before that report. It then joins the owner,
            // the device, the object, the latest history entry before the day's end, and the
            // smallest ValidRestorePointsCount among copies whose Result is not 2 (0 when none).
            // @category matches when all its bits are set in Category, so 4 matches 4, 6 and 12.
            // CynedexCloudAgentOffline reads DeviceView to reach IsOnline.
            var sql = $@"
exec dbo.OpenCYNEDEXKey;
SELECT 
	u.Username as UserName,
	obj.Id,
	obj.DeviceId as DeviceId,
	d.Name as DeviceName,
	d.Guid as DeviceGuid,
	d.LastHeartbeat,
	ISNULL(dbo.CYNEDEXDecryptBigString(d.Info), d.Info) as DeviceInfo,
	{(metric == BackupReportMetric.DbConnectionErrorCount ? "ds.Settings," : "")}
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
JOIN {(metric == BackupReportMetric.CynedexCloudAgentOffline ? "DeviceView" : "Device")} d ON t.DeviceId = d.ID
{(metric == BackupReportMetric.DbConnectionErrorCount ? "JOIN DeviceSettingsView ds ON ds.ID =d.ID" : "")} 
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
{(metric == BackupReportMetric.LocalDiskUsageLow ? "JOIN DeviceLowVeeamDiskSpace low ON low.DeviceId = d.ID" : "")} 
WHERE 
	(@userId IS NULL OR @userId IS NOT NULL AND p.UserID=@userId)
	AND (@result IS NULL OR  @result IS NOT NULL AND obj.Result =@result)
	AND (@category IS NULL OR  @category IS NOT NULL AND (obj.Category&@category = @category))
    {(metric == BackupReportMetric.CynedexCloudAgentOffline ? "AND d.IsOnline = 0" : "")} 
	{(metric == BackupReportMetric.DbConnectionErrorCount ? "AND ds.VeeamLastConnectResult = 0" : "")} 
	{(metric == BackupReportMetric.LicenseError ? "AND DATEADD(day, 30, GETDATE())>=d.VeeamLicenseExpirationDate" : "")} 
	{(metric == BackupReportMetric.NotSeenVmError ? $"AND DATEADD(hour, {NotSeenMetricHoursCount}, obj.LastSeenDate) < GETDATE()" : "")} 
ORDER BY u.Username, d.Name, o.ObjectName;
exec dbo.CloseCYNEDEXKey;";

            // date is cut to midnight, so the half-open window [date, date + 1 day) covers exactly
            // that day. PrepareObjectDataTable then adds the display columns.
            var dt = PrepareObjectDataTable(new SqlCommandBuilder()
                        .AddObject(new { userId, date = date.Date, result, category })
                        .GetCommand(sql)
                        .FillDataTable(ConnectionString));

            // ConnectError is only added for this metric, taken from the VeeamLastConnectMessage
            // in each row's Settings JSON; Settings is only selected in this case.
            if (metric == BackupReportMetric.DbConnectionErrorCount)
            {
                dt.Columns.Add("ConnectError");

                foreach (DataRow row in dt.Rows)
                {
                    row["ConnectError"] = JsonConvert.DeserializeObject<DeviceSettings>(row["Settings"].ToString()).VeeamLastConnectMessage;
                }
            }

            return dt;
        }

        public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
        {
            // Uses the same per-day selection as GetBackupReportObjectsByDate but with no lower
            // bound: every day up to and including date gives the object's last report of that
            // day, newest first. Every row is matched to the latest history entry before the end
            // of date, not before its own day, so all rows carry the same ReasonCode, Notes and
            // StatusCode.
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

            // date is cut to midnight, so the report of the given day itself is included.
            return PrepareObjectDataTable(new SqlCommandBuilder()
                        .AddObject(new { deviceId, objectId, date = date.Date})
                        .GetCommand(sql)
                        .FillDataTable(ConnectionString));
        }
        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            // Returns raw history entries for the object up to the end of date, newest first. If
            // the table has no Result column, PrepareObjectDataTable only adds StatusStr and
            // ReasonStr.
            var sql = @"SELECT 
    * FROM DeviceBackupObjectHistory 
WHERE
    CreationTime < DATEADD(dd, 1, @date)
    AND DeviceId=@deviceId
    AND ObjectId =@objectId
ORDER BY CreationTime DESC";

            return PrepareObjectDataTable(new SqlCommandBuilder()
                        .AddObject(new { deviceId, objectId, date = date.Date})
                        .GetCommand(sql)
                        .FillDataTable(ConnectionString));
        }

        public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            // Returns the restore-point snapshot that GenerateDeviceBackupReport stored for one
            // report copy, newest first.
            return new SqlCommandBuilder()
                        .AddObject(new { deviceId, copyId})
                        .GetCommand($@"SELECT reportPoint.*
    FROM DeviceBackupReportObjectCopyRestorePoint reportPoint 
WHERE reportPoint.CopyId = @copyId AND reportPoint.DeviceId=@deviceId
ORDER BY reportPoint.CreationTime DESC")
                        .All<BackupRestorePoint>(ConnectionString).ToArray();
        }

        public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date, SqlTransaction trans)
        {
            // The object row is the left side, so a known object yields a row with its policy
            // limits even when it has no history; the history columns are then NULL. The entry
            // used is the one with the highest Id created before the day after date, or over all
            // time when date is NULL.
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
                .AddObject(new { deviceId, objectId, date = date.HasValue ? (DateTime?)date.Value.Date : null })
                .GetCommand(sql)
                .First<BackupReportObjectHistoryItem>(ConnectionString, trans);
        }

        public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            // Blank or whitespace-only notes are stored as null. They then compare equal to an
            // entry without notes and do not by themselves cause a new history entry.
            if (string.IsNullOrEmpty(item.Notes?.Trim()))
            {
                item.Notes = null;
            }

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The object's IsArchived flag and policy limits are updated first, inside the
                    // RepeatableRead transaction, keyed on DeviceId and Id.
                    new SqlCommandBuilder()
                         .AddObject(new { deviceId = deviceId, objectId = objectId, item.IsArchived, item.MaxLastSeenDaysCount, item.MinCopiesCount, item.MinRestorePointsCount})
                         .GetUpdateCommand("DeviceBackupObject", nameof(BackupObject.DeviceId), nameof(BackupObject.Id))
                         .ExecuteNonQuery(ConnectionString, trans);


                    var lastItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, trans);
                    // The item is compared with the latest history entry, read on the same
                    // transaction. A new entry is only added when notes, reason, status or the
                    // archive flag changed, so saving unchanged values adds nothing. A change to
                    // policy limits alone updates the object but adds no entry.
                    if (lastItem?.Notes != item.Notes
                        || lastItem?.ReasonCode != item.ReasonCode
                        || lastItem?.StatusCode != item.StatusCode
                        || lastItem.IsArchived != item.IsArchived)
                    {
                        SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, item, trans);
                    }

                    trans.Commit();
                }
            }
        }

        private static void SetLastBackupReportObjectHistoryItemInternal(int deviceId, Guid objectId, BackupReportObjectHistoryItem item, SqlTransaction transaction)
        {
            // The history row takes the item's fields except the three policy limits, which live
            // on DeviceBackupObject. It adds the device id, the object id and the current local
            // time as creationTime.
            new SqlCommandBuilder()
                                          .AddObject(item, new string[] { nameof(BackupReportObjectHistoryItem.MaxLastSeenDaysCount), nameof(BackupReportObjectHistoryItem.MinCopiesCount), nameof(BackupReportObjectHistoryItem.MinRestorePointsCount) })
                                          .AddObject(new { deviceId, objectId, creationTime = DateTime.Now })
                                          .GetInsertCommand("DeviceBackupObjectHistory")
                                          .ExecuteNonQuery(ConnectionString, transaction);
        }

        private static DataTable PrepareObjectDataTable(DataTable dt)
        {
            // Report tables carry a Result column and get the full set of display columns. A table
            // without one only gets StatusStr and ReasonStr.
            var isBackupCalc = !dt.Columns.Contains("Result");
            // Display strings looked up by code. Category formats take {0} MaxLastSeenDaysCount,
            // {1} MinRestorePointsCount, {2} MinValidCopyCount and {3} RestorePointsCount. A
            // StatusCode, ReasonCode, Result or category bit with no entry here makes the lookup
            // throw KeyNotFoundException.
            var dic = new Dictionary<string, string>
            {
                {"BackupReport.CategoryNameFormat.1", "Compliant"},
                {"BackupReport.CategoryNameFormat.2","Not complaint \"Not Seen in {0} Days\"" },
                {"BackupReport.CategoryNameFormat.4","Not compliant \"Min Restore Points Less than {1}\" - {3}" },
                {"BackupReport.CategoryNameFormat.8","Not complaint \"Min Copy Count Less than {2}\"" },
                {"BackupReport.CategoryNameFormat.16","Not seen" },
                {"BackupReport.Result.0", "Success"},
                {"BackupReport.Result.1", "Warning"},
                {"BackupReport.Result.2", "Error"},
                {"BackupReport.Result.3", "Not Seen"},
                {"BackupReport.Status.0", "Optimal"},
                {"BackupReport.Status.1", "Failed"},
                {"BackupReport.Reason.1", "Reason 1"},
                {"BackupReport.Reason.2", "Reason 2"},
                {"BackupReport.PolicyValueFormat","{0} of {1}" },
                {"BackupReport.NotSeen","Not seen" },
                {"BackupReport.LastSeenDaysFormat","{0} / {1}" },
                {"BackupReport.Today","Today" },
                {"BackupReport.Yesterday","Yesterday" },
                {"BackupReport.DaysAgo","{0:n0} days ago" },
            };
            
            if (!isBackupCalc)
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
                // DBNull codes give an empty string. Otherwise the code's text completes the key,
                // so StatusCode 1 reads 'Failed' and ReasonCode 2 reads 'Reason 2'.
                row["StatusStr"] = row["StatusCode"] == DBNull.Value ? "" : dic["BackupReport.Status." + row["StatusCode"]?.ToString() ];
                row["ReasonStr"] = row["ReasonCode"]  == DBNull.Value ? "" : dic["BackupReport.Reason." + row["ReasonCode"]?.ToString()];

                if (!isBackupCalc)
                {
                    // ResultReason joins, with commas, the text of every nonzero
                    // BackupReportObjectCategory value whose bits are all set in Category. For
                    // example, if the enum defines 2 and 4, Category 6 with MaxLastSeenDaysCount
                    // 7, MinRestorePointsCount 3 and RestorePointsCount 1 gives the format for 2
                    // filled with 7, then the format for 4 filled with 3 and 1. Category is
                    // unboxed straight to int.
                    row["ResultReason"] = string.Join(", ", 
                        ((BackupReportObjectCategory[])Enum.GetValues(typeof(BackupReportObjectCategory)))
                        .Where(o => (int)o != 0)
                        .Where(o => ((int)o & (int)row["Category"]) == (int)o)
                        .Select(o=> string.Format(dic["BackupReport.CategoryNameFormat." + (int)o], row["MaxLastSeenDaysCount"], row["MinRestorePointsCount"], row["MinValidCopyCount"], row["RestorePointsCount"])));

                    row["ResultStr"] = dic["BackupReport.Result." + row["Result"]?.ToString()];
                    // Reads as successes against the required count; for example,
                    // SuccessCopiesCount 1 with MinValidCopyCount 2 gives '1 of 2'.
                    row["SuccessCopiesCountStr"] = string.Format(dic["BackupReport.PolicyValueFormat"], row["SuccessCopiesCount"], row["MinValidCopyCount"]);
                    // Counts whole days between the report's CreationTime and LastBackupDate,
                    // rounded by Math.Round, which sends halves to the even neighbour: 1.55 gives
                    // 2, 0.5 gives 0 and 2.5 gives 2. The value 0 shows 'Today', 1 shows
                    // 'Yesterday', and others show 'n days ago', each followed by ' / ' and
                    // MaxLastSeenDaysCount. For example, 2 with a limit of 7 reads '2 days ago /
                    // 7'. A NULL LastBackupDate shows 'Not seen'.
                    int? diff = row["LastBackupDate"] != DBNull.Value ? (int?)Math.Round((((DateTime)row["CreationTime"]) - ((DateTime)row["LastBackupDate"])).TotalDays, 0): null;
                    row["NumberOfDaysSinceLastSeen"] = diff != null ? string.Format(dic["BackupReport.LastSeenDaysFormat"],
                        diff == 0 ? dic["BackupReport.Today"] : (diff == 1 ? dic["BackupReport.Yesterday"] : string.Format(dic["BackupReport.DaysAgo"], diff.Value)),
                        row["MaxLastSeenDaysCount"] 
                        ) : dic["BackupReport.NotSeen"];
                }
            }

            return dt;
        }

        public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
        {
            // objectId here is the integer Id of a DeviceBackupReportObject row, not an object
            // Guid. The inner job join drops copies whose job row is gone, and JobIsRunning reads
            // false when IsRunning is NULL. The session join is a left join, so a copy without a
            // matching session keeps its row with a NULL reason.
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
                        .AddObject(new { deviceId, objectId, result })
                        .GetCommand(sql)
                        .FillDataTable(ConnectionString);
        }

        public DataTable GetBackupReportUsersByDate(DateTime date)
        {
            // Unlike the other by-date queries, date is used as given rather than cut to midnight,
            // so a time part moves the start of the 24-hour window.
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

        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
        {
            // Category and Vm each select their own query; any other view type, including an
            // unrecognised value, uses the Job query. All three take @userId (NULL for all users),
            // @start and @end.
            var sql = viewType == BackupReportViewType.Category ? GetBackupReportEvents_CategorySql : viewType == BackupReportViewType.Vm ? GetBackupReportEvents_VmSql: GetBackupReportEvents_JobSql;
            return new SqlCommandBuilder()
                .AddObject(new { userId, start, end })
                .GetCommand(sql)
                .All<BackupReportEvent>(ConnectionString).ToArray();
        }

        public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
        {
            return new SqlCommandBuilder()
                        .AddObject(new { deviceId, id })
                        .GetSelectCommand("DeviceBackupJobSession")
                        .First<BackupJobSession>(ConnectionString);
        }

        public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
        {
            // Among storages of the session's job created between the session's CreationTime and
            // EndTime inclusive, picks the newest by CreationTime and then by ModificationTime. A
            // session with a NULL EndTime matches no storage. The Job events query uses the same
            // time-window rule to tie sessions to storages.
            return new SqlCommandBuilder()
                    .AddObject(new { deviceId, sessionId})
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

        public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
        {
            // date is a non-nullable DateTime, so the @date IS NULL branch never applies here. The
            // result is the storage's points created at or before date and not yet deleted at that
            // time.
            var points= new SqlCommandBuilder()
                .AddObject(new { deviceId, storageId, date})
                .GetCommand(@"SELECT * FROM DeviceBackupRestorePoint
WHERE
    DeviceId=@deviceId
    AND StorageId=@storageId
    AND(@date IS NULL OR (CreationTime<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
")
                .All<BackupRestorePointWithObject>(ConnectionString).ToArray();

            // Each point's object is loaded by its own query, which costs one round trip per
            // point.
            foreach (var p in points)
            {
                p.Object = new SqlCommandBuilder()
                     .AddObject(new { deviceId = deviceId, id = p.ObjectId })
                     .GetSelectCommand("DeviceBackupObject")
                     .First<BackupObject>(ConnectionString);
            }

            return points;
        }

        public BackupJob GetBackupJob(int deviceId, Guid id, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                    .AddObject(new { deviceId, id})
                    .GetSelectCommand("DeviceBackupJob")
                    .First<BackupJob>(ConnectionString, trans);
        }

        public KeyValuePair<int, Guid>[] GetDeviceBackupActiveObjects(int? deviceId = null, DateTime? date = null, SqlTransaction trans = null)
        {
            // A missing date defaults to this server's local time. @date is therefore always set,
            // and the GETDATE fallback in the SQL is not reached from here.
            if (date == null)
            {
                date = DateTime.Now;
            }

            // Returns device and object id pairs for objects on devices with VeeamEnabled,
            // optionally for one device, that are not deleted or were deleted after date.
            return new SqlCommandBuilder()
                .AddObject(new { deviceId, date })
                .GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT obj.* 
FROM DeviceBackupObject obj
JOIN DeviceSettingsView d ON obj.DeviceId=d.Id
WHERE 
    (@deviceId IS NULL OR @deviceId IS NOT NULL AND @deviceId=obj.DeviceId) 
    AND (obj.DeletedAt IS NULL OR obj.DeletedAt IS NOT NULL AND @date IS NOT NULL AND obj.DeletedAt>ISNULL(@date, GETDATE()))
    AND d.VeeamEnabled=1;
exec dbo.CloseCYNEDEXKey;")
                .Execute(ConnectionString, trans,
                cmd =>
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
            // The owner is reached through the device's ServiceItems and Packages rows; an unknown
            // device gives whatever ExecuteScalar<int> returns for no row.
            return new SqlCommandBuilder()
                .AddObject(new { deviceId })
                .GetCommand(@"SELECT
p.UserID
FROM Device d with (NOLOCK)
JOIN ServiceItems items ON items.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = items.PackageID
WHERE d.ID=@deviceId")
                        .ExecuteScalar<int>(ConnectionString);
        }

        private Dictionary<Guid, Guid?> GetBackupRunningJobsPreviousSessions(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            // Looks at each job that is running now and that appeared as a copy in an earlier
            // report for this object, meaning a report CreationTime before date. It takes that
            // job's newest copy by Id and maps the job to the copy's LastSessionId, or to null
            // when none was stored. IsRunning is read as it is now, not as it was at date.
            return new SqlCommandBuilder()
                    .AddObject(new { deviceId, objectId, date })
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
                    .Execute(ConnectionString, trans,
                        cmd =>
                        {
                            var dict = new Dictionary<Guid, Guid?>();

                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    dict.Add((Guid)reader["JobId"], reader["LastSessionId"] != DBNull.Value ? (Guid?)((Guid)reader["LastSessionId"]) : null);
                                }
                            }

                            return dict;
                        });
        }

        private BackupRestorePoint[] GetBackupRunningJobsPreviousRestorePoints(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            // Makes the same choice of each running job's newest earlier copy and returns that
            // copy's stored restore-point snapshot. RestorePointId is aliased to Id so the rows
            // map onto BackupRestorePoint.
            return new SqlCommandBuilder()
                   .AddObject(new { deviceId = deviceId, objectId = objectId, date = date })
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

        public void GenerateDeviceBackupReport(Lazy<ITaskManager> taskManager, int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount)
        {
            // Waits on the per-device lock so that a SyncBackups of the same device cannot change
            // the inventory while it is read and snapshotted.
            var mutex = TryOpenMutex(GetDeviceBackupMutexName(deviceId));
            try
            {
                // Report rows for this object made more than one year before date are purged
                // before the new report is built.
                var deleteDate = date.AddYears(-1);

                try
                {
                    // Child rows go first, restore points, then copies, then report objects, so no
                    // copy or point is left pointing at a removed report. The purge runs on its
                    // own connection, outside the transaction below.
                    new SqlCommandBuilder()
                        .AddObject(new { deviceId = deviceId, objectId = objectId, date = deleteDate}).SetTimeout(1000)
                        .GetCommand(@"
DELETE point
from DeviceBackupReportObjectCopyRestorePoint point
join DeviceBackupReportObjectCopy copy ON copy.Id = point.CopyId AND copy.DeviceId = point.DeviceId 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime <@date AND obj.ObjectId=@objectId AND obj.DeviceId=@deviceId

DELETE copy
from DeviceBackupReportObjectCopy copy 
join DeviceBackupReportObject obj ON obj.Id=copy.ReportObjectId AND obj.DeviceId=copy.DeviceId 
where obj.CreationTime < @date AND obj.ObjectId=@objectId AND obj.DeviceId=@deviceId;

DELETE from DeviceBackupReportObject where CreationTime <@date AND ObjectId=@objectId AND DeviceId=@deviceId;
")
                        .ExecuteNonQuery(ConnectionString);
                }
                catch(Exception ex)
                {
                    // A failed purge is only logged, and report generation still goes ahead.
                    taskManager.Value.WriteWarning($"Failed to delete old reports ({deviceId}, {objectId}, {deleteDate}): {ex}");
                }

                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Open();
                    using (var transaction = conn.BeginTransaction())
                    {
                        // LINQ First throws InvalidOperationException when the object row does not
                        // exist, which aborts the whole call.
                        var obj = new SqlCommandBuilder()
                            .AddObject(new { deviceId, objectId })
                            .GetCommand("SELECT TOP 1 IsArchived, LastSeenDate FROM DeviceBackupObject WHERE Id=@objectId AND DeviceId=@deviceId")
                            .FillDataTable(ConnectionString, transaction)
                            .Rows.Cast<DataRow>()
                            .Select(o => new
                            {
                                IsArchived = o["IsArchived"] != DBNull.Value && (bool)o["IsArchived"],
                                LastSeenDate = o["LastSeenDate"] != DBNull.Value ? (DateTime?)o["LastSeenDate"] : null
                            })
                            .First();

                        // Archived objects get no report. Returning disposes the transaction
                        // uncommitted; only the purge above has already taken effect.
                        if(obj.IsArchived)
                            return;

                        // All inputs are read on the transaction: the object's storages, its
                        // restore points as of date, the latest session per job up to date, and,
                        // for jobs running now, the session and restore points recorded in their
                        // previous report copies.
                        var storages = GetBackupStoragesByObjectId(deviceId, objectId, transaction);

                        var restorePoints = GetBackupRestorePointsByObjectId(deviceId, objectId, date, transaction);

                        var sessions = GetBackupLastSessions(deviceId, objectId, date, transaction);

                        var runningJobSessions = GetBackupRunningJobsPreviousSessions(deviceId, objectId, date, transaction);

                        var runningJobRestorePoints = GetBackupRunningJobsPreviousRestorePoints(deviceId, objectId, date, transaction);

                        var report = new BackupReportObject(deviceId, objectId, storages, restorePoints, sessions, runningJobSessions, runningJobRestorePoints);

                        // The device's LastBackupSyncDate is used as the sync date for Evaluate;
                        // when it is NULL, the newest report copy CreationTime of the device is
                        // used instead.
                        var backupSyncDate = new SqlCommandBuilder()
                                .AddObject(new { deviceId = deviceId })
                                .GetCommand(@"SELECT ISNULL(LastBackupSyncDate, (SELECT MAX(CreationTime) FROM DeviceBackupReportObjectCopy WHERE DeviceID=@deviceId)) FROM Device with (NOLOCK) WHERE ID=@deviceId")
                                .ExecuteScalar<DateTime?>(ConnectionString, transaction);

                        report.Evaluate(obj.LastSeenDate, backupSyncDate, date, minCopiesCount, maxLastSeenDaysCount, minRestorePointsCount);

                        // If a report already exists for the same day, object and policy limits
                        // with a lower Result than the new one, this run stops without writing a
                        // report. Taking the labels PrepareObjectDataTable uses (0 Success up to 3
                        // Not Seen), an earlier Success blocks a later Error. An earlier Error
                        // lets a later Success in, and DeleteDuplicateBackupReports then removes
                        // the older rows.
                        if (new SqlCommandBuilder()
                                .AddObject(new
                                {
                                    ObjectId = report.ObjectId,
                                    DeviceId = report.DeviceId,
                                    date1 = report.CreationTime.Date,
                                    date2 = report.CreationTime.Date.AddDays(1),
                                    Result = report.Result,
                                    report.MaxLastSeenDaysCount,
                                    report.MinValidCopyCount,
                                    report.MinRestorePointsCount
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
                            taskManager.Value.Write("Report already exists...");
                            return;
                        }

                        // The report row is inserted without its Copies and ResultFlag members,
                        // and its new identity becomes the ReportObjectId of each copy. Each
                        // copy's identity in turn keys its restore-point rows.
                        var id = new SqlCommandBuilder()
                                .AddObject(report, nameof(BackupReportObject.Copies), nameof(BackupReportObject.ResultFlag))
                                .GetInsertCommand("DeviceBackupReportObject", nameof(BackupReportObject.Id))
                                .SelectScopeIdentity(SqlDbType.Int)
                                .ExecuteScalar<int>(ConnectionString, transaction);

                        foreach (var copy in report.Copies)
                        {
                            var copyId =
                                new SqlCommandBuilder()
                                    .AddObject(copy, nameof(BackupReportObjectCopy.RestorePoints))
                                    .AddObject(new { DeviceId = deviceId, ReportObjectId = id })
                                    .GetInsertCommand("DeviceBackupReportObjectCopy", nameof(BackupReportObjectCopy.Id))
                                    .SelectScopeIdentity(SqlDbType.Int)
                                    .ExecuteScalar<int>(ConnectionString, transaction);

                            foreach (var point in copy.RestorePoints)
                            {
                                new SqlCommandBuilder()
                                    .AddObject(new
                                    {
                                        deviceId,
                                        copyId,
                                        id = point.Id,
                                        point.StorageId,
                                        point.JobId,
                                        point.ObjectId,
                                        point.IsCorrupted,
                                        point.IsConsistent,
                                        point.State,
                                        point.Type,
                                        point.Alg,
                                        point.CreationTime,
                                        point.ApproxSize,
                                        point.IsRecheckCorrupted,
                                    })
                                    .GetInsertCommand("DeviceBackupReportObjectCopyRestorePoint")
                                    .ExecuteNonQuery(ConnectionString, transaction);
                            }
                        }

                        // Earlier reports of the same object and day, those with a smaller Id, are
                        // removed together with their copies and points, leaving this report as
                        // the day's only one.
                        DeleteDuplicateBackupReports(deviceId, objectId, date, id, transaction);

                        var lastItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, null, transaction);
                        // Only Success maps to Optimal; every other result is Failed. A history
                        // entry is only written when that status differs from the latest one, so a
                        // run of daily failures adds one entry, not one per day.
                        var status = report.Result == BackupReportObjectResult.Success ? BackupReportObjectStatusCode.Optimal : BackupReportObjectStatusCode.Failed;
                        if (lastItem?.StatusCode != status)
                        {
                            SetLastBackupReportObjectHistoryItemByTalleRex(deviceId, objectId, status, transaction);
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

        private static void SetLastBackupReportObjectHistoryItemByTalleRex(int deviceId, Guid objectId, BackupReportObjectStatusCode status, SqlTransaction transaction)
        {
            // Writes a history entry with the given status and a fixed note naming the tool; the
            // reason code and the archive flag are not set.
            SetLastBackupReportObjectHistoryItemInternal(deviceId, objectId, 
                new BackupReportObjectHistoryItem { StatusCode = status, Notes = $@"Job set to {status} by TalleRex"},
                transaction);
        }

        private static void DeleteDuplicateBackupReports(int deviceId, Guid objectId, DateTime date, int id, SqlTransaction transaction)
        {
            // The same-day match compares calendar dates on both sides. The three deletes handle
            // child tables first, each limited to reports of this device and object whose Id is
            // below the one just inserted.
            new SqlCommandBuilder()
                .AddObject(new { deviceId, objectId, id, date = date.Date })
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

        private BackupStorage[] GetBackupStoragesByObjectId(int deviceId, Guid objectId, SqlTransaction trans = null)
        {
            // Returns storages of jobs not marked deleted that hold at least one restore point of
            // the object. DISTINCT removes the repeats caused by several such points in one
            // storage. Deleted restore points are not filtered out here.
            return new SqlCommandBuilder()
                .AddObject(new { deviceId, objectId })
                .GetCommand(@"SELECT DISTINCT storage.* 
FROM DeviceBackupStorage storage
JOIN DeviceBackupRestorePoint point ON storage.Id = point.StorageId AND storage.DeviceId = point.DeviceId
JOIN DeviceBackupJob job on job.Id = storage.JobId AND job.DeviceId = storage.DeviceId
WHERE ISNULL(job.IsDeleted,0)=0 AND point.ObjectId = @objectId AND point.DeviceId = @deviceId")
                .All<BackupStorage>(ConnectionString, trans).ToArray();
        }

        private BackupRestorePoint[] GetBackupRestorePointsByObjectId(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            // Filters on CreatedAt, the time a sync first stored the point, rather than on the
            // point's own CreationTime, which GetBackupRestorePoints uses. date is non-nullable,
            // so the NULL branch never applies.
            return new SqlCommandBuilder()
                .AddObject(new {deviceId, objectId, date})
                .GetCommand(@"SELECT * FROM DeviceBackupRestorePoint
WHERE 
    DeviceId=@deviceId
    AND ObjectId=@objectId
    AND(@date IS NULL OR (CreatedAt<=@date AND (DeletedAt IS NULL OR DeletedAt>@date)))
")
                .All<BackupRestorePoint>(ConnectionString, trans).ToArray();
        }

        public BackupJobSession[] GetBackupLastSessions(int deviceId, Guid objectId, DateTime date, SqlTransaction trans = null)
        {
            // For each non-deleted job with a storage holding a restore point of the object, finds
            // the latest session CreationTime at or before date and returns that session. Two
            // sessions of one job with the same CreationTime both come back.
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
            // The report e-mail falls back to the user's own Email. When no flag is set, Enabled
            // falls back to 1 for the user whose id equals adminId (1) and to 0 for every other
            // user.
            return new SqlCommandBuilder()
                .AddObject(new {userId, adminId = 1})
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

        public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            // ResultFlag is written as its integer value, in the same update that sets Email and
            // Enabled on the user's row.
            new SqlCommandBuilder()
                        .AddObject(new
                        {
                            userId = userId,
                            settings.Email,
                            settings.Enabled,
                            ResultFlag = (int)settings.ResultFlag
                        })
                        .GetUpdateCommand("Users", nameof(TalleRex.CoreEnterpriseServer.UserInfo.UserId))
                        .ExecuteNonQuery(ConnectionString);
        }

        public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
        {
            // Combines the day's reports into the strictest policy: the smallest
            // MaxLastSeenDaysCount and the largest MinRestorePointsCount and MinValidCopyCount. An
            // aggregate without GROUP BY still returns one row when there are no reports, with
            // NULL in each column.
            return new SqlCommandBuilder()
                    .AddObject(new { userId, start = date.Date, end = date.Date.AddDays(1) })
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

        public int GetDeviceId(Guid deviceGuid, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { guid = deviceGuid })
                .GetCommand("SELECT Id FROM Device with (NOLOCK) WHERE Guid=@guid")
                .ExecuteScalar<int>(ConnectionString, trans);
        }

        public KeyValuePair<int, string> GetDeviceIdName(Guid deviceGuid, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { guid = deviceGuid })
                .GetCommand("SELECT ID, Name FROM Device with (NOLOCK) WHERE Guid=@guid")
                .Execute(ConnectionString, trans, cmd =>
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new KeyValuePair<int, string>((int)reader["ID"], (string)reader["Name"]);
                        }

                        // An unknown guid throws instead of returning a default pair, so
                        // SyncBackups stops here for a device it cannot find.
                        throw new IndexOutOfRangeException("Cant find device with guid=" + deviceGuid);
                    }
                });
        }

        public List<DeviceOrganizationInfo> GetDeviceOrganizationInfos()
        {
            // The grouping gives one row per item and organization pair, however many devices an
            // item has.
            var organizationInfos = new SqlCommandBuilder().GetCommand("SELECT div.ItemID, eo.OrganizationID FROM Device div with (NOLOCK) inner join ExchangeOrganizations eo on div.ItemID = eo.ItemID GROUP BY div.ItemID, eo.OrganizationID")
                .All<DeviceOrganizationInfo>(ConnectionString);
            return organizationInfos ?? new List<DeviceOrganizationInfo>();
        }

        public void UpdateDeviceName(int deviceId, string name)
        {
            new SqlCommandBuilder()
                        .AddObject(new
                        {
                            deviceId = deviceId,
                            name = name
                        })
                        .GetUpdateCommand("Device", nameof(TalleRex.CoreEnterpriseServer.DeviceView.ID))
                        .ExecuteNonQuery(ConnectionString);
        }

        public void UpdateDeviceFriendlyName(int deviceId, string friendlyName)
        {
            new SqlCommandBuilder()
                        .AddObject(new
                        {
                            deviceId = deviceId,
                            friendlyName = friendlyName
                        })
                        .GetUpdateCommand("Device", nameof(TalleRex.CoreEnterpriseServer.DeviceView.ID))
                        .ExecuteNonQuery(ConnectionString);
        }

        public DeviceType GetDeviceType(int id)
        {
            return new SqlCommandBuilder()
                     .AddObject(new
                     {
                         id = id
                     })
                    .GetCommand("SELECT TOP 1 DeviceType FROM Device with (NOLOCK) WHERE Id=@id")
                    .ExecuteScalar<DeviceType>(ConnectionString);
        }

        public DeviceType GetDeviceType(Guid guid)
        {
            return new SqlCommandBuilder()
                     .AddObject(new
                     {
                         guid = guid
                     })
                    .GetCommand("SELECT TOP 1 DeviceType FROM Device with (NOLOCK) WHERE Guid=@guid")
                    .ExecuteScalar<DeviceType>(ConnectionString);
        }

        public string[] GetDriveMappingProvider(int itemId)
        {
            // Returns the distinct, non-null Domain values of the item's storage folders with
            // FolderType 0 or 1. The Guid overload below reaches the same folders through the
            // device's ItemID.
            return new SqlCommandBuilder()
                  .AddObject(new
                  {
                      itemId = itemId
                  })
                  .GetCommand("SELECT DISTINCT Domain FROM StorageSpaceFolders WHERE ItemId=@itemId AND FolderType in (0,1) AND Domain is not null")
                  .FillDataTable(ConnectionString)
                  .Rows.Cast<DataRow>()
                  .Select(o => o["Domain"].ToString())
                  .ToArray();
        }

        public string[] GetDriveMappingProvider(Guid deviceGuid)
        {
            return new SqlCommandBuilder()
                  .AddObject(new
                  {
                      deviceGuid = deviceGuid
                  })
                  .GetCommand("SELECT DISTINCT Domain FROM StorageSpaceFolders JOIN Device ON Device.ItemID=StorageSpaceFolders.ItemID WHERE Device.Guid=@deviceGuid AND FolderType in (0,1) AND Domain is not null")
                  .FillDataTable(ConnectionString)
                  .Rows.Cast<DataRow>()
                  .Select(o => o["Domain"].ToString())
                  .ToArray();
        }

        public int CreateOrUpdateWinAgentSettings(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController, WinAgentSettings settings)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    // One builder holds the columns shared by the insert branch and the update
                    // branch.
                    var cmd = new SqlCommandBuilder()
                    .AddObject(new { settings.Id, settings.Name, Type = (int)settings.Type, settings.ItemId, settings.ParentId});

                if (settings.Id == 0)
                {

                    // A new row (Id 0) has its identity written into settings.Id before commit.
                    // The caller's object therefore carries that id even if a later step fails and
                    // the transaction rolls back.
                    settings.Id = cmd.GetInsertCommand("WinAgentSettings", "Id").SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(ConnectionString, trans);

                    // Devices that pointed at the parent settings row are moved to the new row,
                    // within the same transaction.
                    if (settings.ParentId != null)
                    {
                        new SqlCommandBuilder()
                           .AddObject(new { settings.ParentId, settings.Id })
                           .GetCommand("UPDATE Device SET SettingId=@Id WHERE SettingId=@ParentId")
                            .ExecuteNonQuery(ConnectionString, trans);
                    }
                }
                else
                {
                    cmd.GetUpdateCommand("WinAgentSettings", "Id")
                        .ExecuteNonQuery(ConnectionString, trans);
                }

                // The password value is passed through CryptoUtils.Encrypt in place on the
                // caller's settings object, so after the call that object holds the transformed
                // text rather than what was passed in.
                if (settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
                {
                    settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = CryptoUtils.Encrypt(settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue, systemController);
                }

                foreach (var key in WinAgentSettingsKey.Keys)
                {
                    var keyId = new SqlCommandBuilder()
                        .AddObject(new { key.Name })
                        .GetCommand("SELECT Id FROM WinAgentSettingsKeys WHERE Name =@Name")
                        .ExecuteScalar<int>(ConnectionString, trans);

                    // Each known key is looked up by name and created when missing; a result of 0
                    // is taken to mean the key has no row yet.
                    if (keyId == 0)
                    {
                        keyId = new SqlCommandBuilder()
                        .AddObject(new { key.Name })
                        .GetInsertCommand("WinAgentSettingsKeys")
                        .SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(ConnectionString, trans);
                    }

                    // A key present in settings.Settings is upserted, stored through
                    // dbo.CYNEDEXEncryptBigString with a raw fallback. A known key absent from the
                    // list has its stored value deleted, so the list passed in replaces the whole
                    // set. Entries whose key is not in WinAgentSettingsKey.Keys are not written.
                    var val = settings.Settings.FirstOrDefault(o => o.Key == key.Name);

                    if (val != null)
                    {
                        new SqlCommandBuilder()
                            .AddObject(new { settingId = settings.Id, keyId = keyId, val.Value, val.AllowUserControl})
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
                             .ExecuteNonQuery(ConnectionString, trans);
                    }
                    else
                    {
                        new SqlCommandBuilder()
                              .AddObject(new
                              {
                                  SettingId = settings.Id
                                  ,
                                  KeyId = keyId
                              })
                              .GetCommand("DELETE FROM WinAgentSettingsValues WHERE SettingId=@SettingId AND KeyId=@KeyId")
                              .ExecuteNonQuery(ConnectionString, trans);
                    }
                }

                    // For a global settings row, one with no ItemId, ClearChildSettings then
                    // removes item-level values that repeat it or that it locks, inside the same
                    // transaction.
                    if (settings.ItemId == null)
                        ClearChildSettings(settings.Id, trans);

                    trans.Commit();

                    return settings.Id;
                }
            }
        }

        public WinAgentSettings GetWinAgentSettingsById(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController, int id)
        {
            return GetWinAgentSettings(systemController, new { id = id });
        }

        public WinAgentSettings GetWinAgentSettingsDefault(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController)
        {
            return GetWinAgentSettings(systemController, new { type = (int)WinAgentSettingsType.AppSettings, itemId = (int?)null });
        }

        private WinAgentSettings GetWinAgentSettings<T>(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController, T where)
        {
            var settings = new SqlCommandBuilder()
               .AddObject(where)
               .GetSelectCommand("WinAgentSettings")
               .First<WinAgentSettings>(ConnectionString);

            // No settings row matching the where values gives null, before any values are read.
            if (settings == null)
            {
                return null;
            }

            var settingValues = new SqlCommandBuilder()
                .AddObject(new { id = settings.Id })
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
    ")
                .All<WinAgentSettingsValue>(ConnectionString);

            // Stored values whose key is not in WinAgentSettingsKey.KeysDic are dropped, so keys
            // no longer known never reach callers.
            settings.Settings = settingValues.Where(o => WinAgentSettingsKey.KeysDic.ContainsKey(o.Key)).ToList();

            // Applies CryptoUtils.Decrypt, the counterpart of the Encrypt call made when saving.
            if (settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
            {
                settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = CryptoUtils.Decrypt(settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue, systemController);
            }

            return settings;
        }

        public DataTable GetWinAgentSettingsDataSource(int? itemId)
        {
            // With no itemId, only global rows (ItemId NULL) are returned. With an itemId, the
            // result is the item's own rows plus global rows that are not of the AppSettings type
            // and that no row of the item uses as ParentId. ISNULL(ParentId,-1) keeps NULL out of
            // the NOT IN list, since one NULL there would make NOT IN unknown for every row and
            // return none.
            return new SqlCommandBuilder()
                .AddObject(new { itemId, defaultType = (int)WinAgentSettingsType.AppSettings })
                .GetCommand(@"SELECT * 
FROM WinAgentSettings
WHERE 
(@itemId IS NULL AND ItemId IS NULL)
OR (@itemId IS NOT NULL AND (ItemId=@itemId OR (ItemId IS NULL AND Type <> @defaultType AND Id NOT IN (SELECT DISTINCT ISNULL(ParentId,-1) FROM WinAgentSettings WHERE ItemId=@itemId))))")
                .FillDataTable(ConnectionString);
        }

        public void DeleteWinAgentSettings(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController, int id)
        {
            // Only GroupSettings rows may be deleted, and other types throw 'Forbidden'. An id
            // with no row fails on the null result before anything is deleted.
            if (GetWinAgentSettingsById(systemController, id).Type != WinAgentSettingsType.GroupSettings) throw new Exception("Forbidden");

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    // Settings still used as a parent or assigned to a device raise the
                    // SETTINGS_HAS_ITEM business error, and the transaction is left uncommitted.
                    if (new SqlCommandBuilder()
                            .AddObject(new { ParentId = id })
                            .GetSelectCommand("WinAgentSettings")
                            .Any(ConnectionString, trans) 
                        || new SqlCommandBuilder()
                            .AddObject(new { SettingId = id })
                            .GetSelectCommand("Device")
                            .Any(ConnectionString, trans)
                            )
                    {
                        // SETTINGS_HAS_ITEM = -3702;
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.SETTINGS_HAS_ITEM);
                    }


                    // Values are removed before the settings row they belong to.
                    new SqlCommandBuilder()
                        .AddObject(new { SettingId = id })
                        .GetDeleteCommand("WinAgentSettingsValues", "SettingId")
                        .ExecuteNonQuery(ConnectionString, trans);


                    new SqlCommandBuilder()
                        .AddObject(new { id = id })
                        .GetDeleteCommand("WinAgentSettings", "Id")
                        .ExecuteNonQuery(ConnectionString, trans);

                    trans.Commit();
                }
            }
        }

        public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            new SqlCommandBuilder()
                        .AddObject(new { ID = deviceId, SettingId = settingId})
                        .GetUpdateCommand("Device", "Id")
                        .ExecuteNonQuery(ConnectionString);
        }

        public WinAgentSettings GetWinAgentSettingsByDeviceType(Lazy<TalleRex.CoreEnterpriseServer.ISystemController> systemController, int? itemId, DeviceType deviceType)
        {
            // The device type's integer value is matched against the settings Type column together
            // with itemId.
            return GetWinAgentSettings(systemController, new { itemId = itemId, type = (int)deviceType });
        }

        public string GetAzureIotConnectionString(int deviceId)
        {
            return new SqlCommandBuilder()
                 .AddObject(new { deviceId = deviceId })
                 .GetProcedureCommand("GetAzureIotConnectionString")
                 .ExecuteScalar<string>(ConnectionString);
        }

        public string[] GetAzureIotConnectionStrings()
        {
            // Returns the distinct, non-null values stored under the AzureIoTHub key across all
            // settings rows, read through dbo.CYNEDEXDecryptBigString with a raw fallback.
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

        public int GetPackageIdByItemId(int itemId)
        {
            return new SqlCommandBuilder()
                  .AddObject(new { itemId = itemId })
                  .GetCommand("SELECT PackageID FROM ServiceItems WHERE ItemID = @itemId")
                  .ExecuteScalar<int>(ConnectionString);
        }

        public void SetUpdateInProcess(Guid guid, bool value)
        {
            // A device with UpdateInProcess set is left out of GetNeedInstallUpdatesDevices, which
            // only picks rows where the flag is 0.
            new SqlCommandBuilder()
                        .AddObject(new { guid = guid, UpdateInProcess = value})
                        .GetUpdateCommand("Device", "Guid")
                        .ExecuteNonQuery(ConnectionString);
        }

        public List<int> GetDevicesByItemId(int itemId, int? top)
        {
            // top, when given, is written into the SQL as TOP n, and an int formats as plain
            // digits. Without ORDER BY, which devices fill the TOP is not defined.
            return new SqlCommandBuilder()
                .AddObject(new {itemId = itemId})
                .GetCommand($@"
SELECT {(top == null ? "" : string.Format("TOP {0}", top))} ID
FROM Device 
WHERE ItemId=@itemID
")
                .All<int>(ConnectionString);
        }

        public List<int> GetNeedInstallUpdatesDevices(int itemId, int? top)
        {
            // A device qualifies when its Info JSON has a Title on the first entry of any of the
            // five update lists under SystemInfo.Updates. Info first goes through
            // CYNEDEXDecryptBigString with a raw fallback.
            return new SqlCommandBuilder()
                .AddObject(new { itemId = itemId })
                .GetCommand($@"
SELECT {(top == null ? "" : string.Format("TOP {0}", top))} ID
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

        public void ResetWinAgentSettings(int itemId, int settingId)
        {
            // The subquery ties the delete to a settings row of this item. A settingId belonging
            // to another item, or to a global row, deletes nothing, and the settings row itself
            // always stays.
            new SqlCommandBuilder()
                .AddObject(new { id = settingId, itemId})
                .GetCommand("DELETE FROM WinAgentSettingsValues WHERE SettingId IN (SELECT Id FROM WinAgentSettings WHERE Id=@id AND ItemId=@itemId)")
                .ExecuteNonQuery(ConnectionString);
        }

        public void ClearChildSettings(int settingId, SqlTransaction trans)
        {
            // Deletes values of item-level settings, those with ItemId set, that inherit from
            // settingId: children whose ParentId equals it or, when settingId has Type 99, item
            // rows with no parent. A child value is removed when the parent holds the same key
            // with an equal decrypted value, or with AllowUserControl 0. Children keep only values
            // that differ and that the parent lets them override.
            new SqlCommandBuilder()
             .AddObject(new { settingId = settingId })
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

        public string GetGeoLocationApiKey()
        {
            // Returns the first non-null value under the geolocation key among global settings
            // rows (ItemId NULL); TOP 1 without ORDER BY takes any one if several exist.
            return new SqlCommandBuilder()
                .AddObject(new { key = WinAgentSettingsKey.GeolocationApiKey.Name })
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

        public static void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId)
        {
            new SqlCommandBuilder()
                        .AddObject(new
                        {
                            deviceId = deviceId,
                            organizationLocationId = organizationLocationId
                        })
                        .GetUpdateCommand("Device", nameof(DeviceView.ID))
                        .ExecuteScalar(ConnectionString);
        }

        public List<DeviceInfo> GetUnsignedDriversDevices(int? itemId)
        {
            // Finds non-deleted devices whose Info JSON has a SystemInfo.Drivers.Drivers entry
            // with IsSigned equal to the text 'False'. DISTINCT keeps a device with several
            // unsigned drivers to one row. SettingName comes from the device's explicit settings
            // row, or from the item's row for its device type, and otherwise from the global row
            // for that type.
            return new SqlCommandBuilder()
                    .AddObject(new { itemId = itemId })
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

        public int[] GetDeviceItemIds()
        {
            return new SqlCommandBuilder()
                .GetCommand("SELECT DISTINCT ItemId FROM Device WITH (nolock) WHERE deleted=0")
                .All<int>(ConnectionString)
                .ToArray();
        }

        public void SetIntuneCompliantStatus(int id, IntuneCompliantStatus status)
        {
            // The IntuneCompliantStatus<>@status test skips rows that already hold the status, and
            // also rows where it is NULL, because a comparison with NULL is not true. Deleted
            // devices are not changed.
            new SqlCommandBuilder()
                .AddObject(new { id, status })
                .GetCommand("UPDATE Device SET IntuneCompliantStatus=@status WHERE id=@id AND IntuneCompliantStatus<>@status AND deleted=0")
                .ExecuteNonQuery(ConnectionString);

        }

        public void SetIntuneCompliantStatusByItemId(int itemId, IntuneCompliantStatus status)
        {
            // Applies the same conditional update to all non-deleted devices of the item in one
            // statement.
            new SqlCommandBuilder()
                .AddObject(new { itemId = itemId, status })
                .GetCommand("UPDATE Device SET IntuneCompliantStatus=@status WHERE ItemId=@itemId AND IntuneCompliantStatus<>@status AND deleted=0")
                .ExecuteNonQuery(ConnectionString);
        }

        public bool IsRemoteAdUser(int accountId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { accountId = accountId })
                .GetSelectCommand("RemoteAdUsers", "MappedAccountId")
                .Any(ConnectionString);
        }
    }
}
