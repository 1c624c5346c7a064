/*
 * Stores and reads Windows agent device records. It works on the Device table, on DeviceInfo rows
 * and on per-device users through stored procedures (prefixed with ObjectQualifier), through the
 * fluent SqlCommandBuilder and, for the wide DeviceInfo update, through a hand-built SqlCommand.
 * Heartbeat command flags are a bit set: single bits are added or cleared inside one SQL UPDATE
 * using bitwise operators, while UpdateHeartbeatCommandFlag replaces the whole value. Several
 * methods look devices up by Guid rather than by Id, and more than one Device row can share a
 * Guid. The methods share no state except ConnectionString and ObjectQualifier, so each call
 * stands alone and the calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Data;

public partial class WindowsAgentDataProvider : DataProviderBase
{
    /// <summary>
    /// Builds a display name that is unique among non-deleted devices which share the target's
    /// ItemID and Name. The subquery yields the target's Name unless that Name is a GUID equal to
    /// the device's own Guid column. The outer query then lists every live device with that same
    /// ItemID and Name, ordered by ID.
    /// </summary>
    public string GetUniqueDeviceName(int deviceId)
    {
        var devicesTable = new SqlCommandBuilder()
            .AddObject(new
            {
                deviceId
            })
            .GetCommand(@"select distinct d1.id, d1.name
FROM Device d1
JOIN (SELECT ItemId, Name FROM Device WHERE Id=@deviceId AND (TRY_CONVERT(UNIQUEIDENTIFIER, Name) IS NULL OR TRY_CONVERT(UNIQUEIDENTIFIER, Name) != Guid)) d2 ON d1.ItemID=d2.ItemID AND d1.Name = d2.Name 
WHERE d1.Deleted=0
ORDER BY d1.ID
")
            .FillDataTable(ConnectionString, null);

        // The suffix is the device's position in the ID-ordered list. For example, with three live
        // devices named "PC" with ids 5, 9 and 12, id 5 gets "PC", id 9 gets "PC-1" and id 12 gets
        // "PC-2". Marking id 5 deleted drops it from the list, so id 9 becomes "PC" and id 12
        // becomes "PC-1".
        var index = 0;
        foreach (DataRow row in devicesTable.Rows)
        {
            if ((int)row["Id"] == deviceId)
            {
                return $"{row["name"]}{(index == 0 ? "" : "-" + index)}";
            }
            index++;
        }

        // Reached when the list holds no row for the id. This happens when the device is missing,
        // is marked deleted, or has a Name equal to its own Guid, which leaves the subquery empty.
        throw new Exception($"Can't find device with id {deviceId}");
    }

    /// <summary>
    /// A null geolocation id is sent as DBNull.Value so the procedure receives SQL NULL. A
    /// SqlParameter whose Value is plain null counts as not supplied.
    /// </summary>
    public void UpdateDeviceIpGeolocationDataId(int deviceId, int? ipGeolocationDataId) =>
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceIpGeolocationDataId",
            new SqlParameter("@DeviceId", deviceId),
            new SqlParameter("@IpGeolocationDataId", (object)ipGeolocationDataId ?? DBNull.Value));

    /// <summary>
    /// Overwrites the whole flag value for the device. AddHeartbeatCommandFlag and
    /// RemoveHeartbeatCommandFlagByGuid, by contrast, touch only the bits they are given.
    /// </summary>
    public void UpdateHeartbeatCommandFlag(int deviceId, HeartbeatCommandFlag heartbeatCommandFlag) =>
            new SqlCommandBuilder()
                .AddObject(new
                {
                    deviceId,
                    heartbeatCommandFlag
                })
                .GetUpdateCommand("Device", "id")
                .ExecuteNonQuery(ConnectionString);

    /// <summary>
    /// Sets the given bits with a bitwise OR in the same UPDATE, so bits set by other callers are
    /// kept. For example, a stored 0101 with a flag of 0010 becomes 0111.
    /// </summary>
    public void AddHeartbeatCommandFlag(int deviceId, HeartbeatCommandFlag heartbeatCommandFlag) =>
        new SqlCommandBuilder()
            .AddObject(new
            {
                deviceId,
                heartbeatCommandFlag
            })
            .GetCommand(@"UPDATE Device SET HeartbeatCommandFlag=HeartbeatCommandFlag|@heartbeatCommandFlag WHERE ID=@deviceId")
            .ExecuteNonQuery(ConnectionString);

    /// <summary>
    /// Clears the given bits with AND NOT. For example, a stored 0111 with a flag of 0010 becomes
    /// 0101. The match is by Guid, so every Device row carrying that Guid is changed.
    /// </summary>
    public void RemoveHeartbeatCommandFlagByGuid(Guid deviceGuid, HeartbeatCommandFlag heartbeatCommandFlag) =>
        new SqlCommandBuilder()
            .AddObject(new
            {
                deviceGuid,
                heartbeatCommandFlag
            })
            .GetCommand(@"UPDATE Device SET HeartbeatCommandFlag=HeartbeatCommandFlag&~@heartbeatCommandFlag WHERE Guid=@deviceGuid")
            .ExecuteNonQuery(ConnectionString);

    public HeartbeatCommandFlag GetHeartbeatCommandFlag(int deviceId) =>
        new SqlCommandBuilder()
            .AddObject(new
            {
                deviceId
            })
            .GetCommand(@"SELECT HeartbeatCommandFlag FROM Device WHERE ID=@deviceId")
            .ExecuteScalar<HeartbeatCommandFlag>(ConnectionString);

    /// <summary>
    /// More than one row can carry the same Guid. TOP 1 with ORDER BY LastHeartbeat DESC reads the
    /// flags of the row with the latest heartbeat.
    /// </summary>
    public HeartbeatCommandFlag GetHeartbeatCommandFlagByGuid(Guid guid) =>
        new SqlCommandBuilder()
            .AddObject(new
            {
                guid
            })
            .GetCommand(@"SELECT TOP 1 HeartbeatCommandFlag FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC")
            .ExecuteScalar<HeartbeatCommandFlag>(ConnectionString);

    /// <summary>
    /// Returns the procedure's reader unread. Mapping the columns and closing the reader are left
    /// to the caller.
    /// </summary>
    public IDataReader GetDevice(int id, bool withInfo) =>
        SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevice",
            new SqlParameter("@Id", id),
            new SqlParameter("@WithInfo", withInfo));

    public IDataReader GetDeviceByGuid(Guid guid, bool withInfo) =>
        SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceByGuid",
            new SqlParameter("@DeviceGuid", guid),
            new SqlParameter("@WithInfo", withInfo));

    /// <summary>
    /// The filter column, the filter value and the sort expression each pass through DataHelper
    /// checks before they reach the procedure. The 60 fills the same argument slot that
    /// DeleteDevice fills from GetSqlTimeout.
    /// </summary>
    public IDataReader GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow,
        int maximumRows, bool? deleted, bool withInfo) =>
        SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevicesPaged", 60,
            new SqlParameter("@ItemID", itemId),
            new SqlParameter("@FilterColumn", DataHelper.VerifyColumnName(filterColumn)),
            new SqlParameter("@FilterValue", DataHelper.VerifyFilterValue(filterValue)),
            new SqlParameter("@SortColumn", DataHelper.VerifySorting(sortColumn)),
            new SqlParameter("@StartRow", startRow),
            new SqlParameter("@MaximumRows", maximumRows),
            new SqlParameter("@Deleted", deleted),
            new SqlParameter("@WithInfo", withInfo));

    public IDataReader GetDevicesGridPaged(int userUserId, int itemId, string filterColumns, string filterValue, string sortColumn, int startRow,
        int maximumRows, bool? deleted, bool withInfo, int organizationLocationId, int? settingId) =>
        SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDevicesGridPaged", 60,
            new SqlParameter("@ActorID", userUserId),
            new SqlParameter("@ItemID", itemId),
            new SqlParameter("@FilterColumns", SqlInputGuard.ColumnListOrEmpty(filterColumns, ';')),
            new SqlParameter("@FilterValue", DataHelper.VerifyFilterValue(filterValue)),
            new SqlParameter("@SortColumn", DataHelper.VerifySorting(sortColumn)),
            new SqlParameter("@StartRow", startRow),
            new SqlParameter("@MaximumRows", maximumRows),
            new SqlParameter("@Deleted", deleted),
            new SqlParameter("@WithInfo", withInfo),
            new SqlParameter("@OrganizationLocationId", organizationLocationId),
            new SqlParameter("@SettingId", settingId));

    /// <summary>
    /// Returns the procedure's scalar unboxed to int. A null result or a non-int result makes the
    /// unboxing throw. A null settingId is sent explicitly as DBNull.Value.
    /// </summary>
    public int SetDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int accountId, int itemId, bool firstHeartbeat, int? settingId) =>
        (int)SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDevice",
            new SqlParameter("@UserGuid", userGuid),
            new SqlParameter("@DeviceGuid", deviceGuid),
            new SqlParameter("@DeviceType", (int)deviceType),
            new SqlParameter("@UserName", userName),
            new SqlParameter("@DeviceName", deviceName),
            new SqlParameter("@AccountID", accountId),
            new SqlParameter("@ItemID", itemId),
            new SqlParameter("@FirstHeartbeat", firstHeartbeat),
            new SqlParameter("@SettingId", settingId.HasValue ? (object)settingId.Value : DBNull.Value)
        );

    public void UpdateLastHeartbeat(Guid deviceGuid, int? itemId = null)
    {
        if (itemId.HasValue)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLastHeartbeat",
                new SqlParameter("@DeviceGuid", deviceGuid),
                new SqlParameter("@ItemID", itemId.Value));
            return;
        }

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLastHeartbeat",
            new SqlParameter("@DeviceGuid", deviceGuid));
    }

    /// <summary>
    /// Same split as UpdateLastHeartbeat, but it calls DeviceLightHeartbeat with the device Guid.
    /// </summary>
    public void LightHeartbeat(Guid deviceGuid, int? itemId = null)
    {
        if (itemId.HasValue)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeviceLightHeartbeat",
                new SqlParameter("@DeviceGuid", deviceGuid),
                new SqlParameter("@ItemID", itemId.Value));
            return;
        }

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeviceLightHeartbeat",
            new SqlParameter("@DeviceGuid", deviceGuid));
    }

    public void UserLightHeartbeat(Guid userGuid, int? itemId = null)
    {
        if (itemId.HasValue)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeviceUserLightHeartbeat",
                new SqlParameter("@UserGuid", userGuid),
                new SqlParameter("@ItemID", itemId.Value));
            return;
        }

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeviceUserLightHeartbeat",
            new SqlParameter("@UserGuid", userGuid));
    }

    /// <summary>
    /// A null userGuid is sent as DBNull.Value, so the active user can be set to NULL. The itemId,
    /// by contrast, is either added or omitted.
    /// </summary>
    public void UpdateDeviceActiveUser(Guid deviceGuid, Guid? userGuid, int? itemId = null)
    {
        if (itemId.HasValue)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceActiveUser",
                new SqlParameter("@DeviceGuid", deviceGuid),
                new SqlParameter("@UserGuid", userGuid.HasValue ? (object)userGuid.Value : DBNull.Value),
                new SqlParameter("@ItemID", itemId.Value));
            return;
        }

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceActiveUser",
            new SqlParameter("@DeviceGuid", deviceGuid),
            new SqlParameter("@UserGuid", userGuid.HasValue ? (object)userGuid.Value : DBNull.Value));
    }

    /// <summary>
    /// A hard delete through DeleteDevice. It uses the command timeout from
    /// GetSqlTimeoutFromSystemSettings instead of the helper's default; MarkDeviceAsDeleted only
    /// sets the Deleted flag.
    /// </summary>
    public void DeleteDevice(int id) =>
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDevice", GetSqlTimeoutFromSystemSettings(),
            new SqlParameter("@Id", id));

    private int GetSqlTimeoutFromSystemSettings() => _dataProvider.GetSqlTimeout();

    public void MarkDeviceAsDeleted(int id, bool deleted) =>
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MarkDeviceAsDeleted",
            new SqlParameter("@Id", id),
            new SqlParameter("@Deleted", deleted));

    /// <summary>
    /// Walks devices that are marked deleted, still hold an IoTName and last sent a heartbeat more
    /// than 7 days ago. For example, a heartbeat 10 days old qualifies and one 3 days old does not.
    /// The iteration callback receives the device id and its IoTName.
    /// </summary>
    public void ForeachDeletedDevicesForClearIoT(ITaskManager taskManager, Func<int, string, bool> iteration)
    {
        try
        {
            // The outer try catches a failure of the selection query itself and logs it as a
            // warning instead of throwing.
            foreach (var device in new SqlCommandBuilder()
                         .GetCommand(@"SELECT Id, IoTName FROM Device WHERE Deleted =1 and IoTName is not null and LastHeartbeat < dateadd(day, -7, GETDATE())")
                         .All<DeviceInfo>(ConnectionString, null, null))
            {
                // The per-device try lets one failing device be logged while the loop moves on to
                // the next one.
                try
                {
                    // Looks for another Device row, deleted or not, that holds the same IoTName.
                    // When one exists, the name is only cleared on this row and the callback is
                    // not called.
                    if (new SqlCommandBuilder()
                        .AddObject(new
                        {
                            device.IoTName,
                            device.ID
                        })
                        .GetCommand(@"SELECT Id FROM Device WHERE IoTName=@IoTName AND Id<>@ID")
                        .Any(ConnectionString)
                    )
                    {
                        // Device with this iotName exists. Clear and skip
                        SetDeviceIoTName(device.ID, null);
                    }
                    else if (iteration(device.ID, device.IoTName!))
                    {
                        // The name is cleared only when the callback returns true. When it returns
                        // false, IoTName stays set, so the device qualifies again on a later run.
                        SetDeviceIoTName(device.ID, null);
                    }
                }
                catch (Exception e)
                {
                    // The warning carries the device id and the full exception text.
                    taskManager.WriteWarning($"ForeachDeletedDevicesForClearIoT failed (for deviceId={device.ID}): " + e);
                }
            }
        }
        catch (Exception e)
        {
            taskManager.WriteWarning("ForeachDeletedDevicesForClearIoT failed: " + e);
        }
    }

    public void SetDeviceInfo(int id, string info, DeviceInfoCache deviceInfo, bool updateStringInfo)
    {
        var cmd = new SqlCommand
        {
            CommandText =
            // language=TSQL
            $@"
{(updateStringInfo ? "exec dbo.OpenCYNEDEXKey;" : "")}
UPDATE DeviceInfo SET
    {(updateStringInfo ? "Info = ISNULL(dbo.CYNEDEXEncryptBigString(@info), @info)," : "")}
    AgentVersion = @AgentVersion,
    LowestDiskFreeSpace = @LowestDiskFreeSpace,
    IsFirewallOptimal = @IsFirewallOptimal,
    IsAntivirusOptimal = @IsAntivirusOptimal,
    IsOperationSystemMeetSla = @IsOperationSystemMeetSla,
    CriticalUpdatesEarliestDate = @CriticalUpdatesEarliestDate,
    DateOfLastWindowsUpdate = @DateOfLastWindowsUpdate,
    HasOptionalUpdate = @HasOptionalUpdate,
    HasFailedUpdates = @HasFailedUpdates,
    HasWuHealthError = @HasWuHealthError,
    RebootPending = @RebootPending,
    AzureAdJoined = @AzureAdJoined,
    ExternalIp = @ExternalIp,
    ExternalIpV6 = @ExternalIpV6,
    OsCaption = @OsCaption,
    OsBuildNumber = @OsBuildNumber,
    ScreenConnectId = @ScreenConnectId,
    HardwareUuid=@HardwareUuid,
    SerialNumber=@SerialNumber,
    AzureAdId=@AzureAdId,
    WuPolicyGpoManaged=@WuPolicyGpoManaged,
    ActualCloudUpdateMode=@ActualCloudUpdateMode,
    CloudUpdateTransitionStatus=@CloudUpdateTransitionStatus,
    CloudUpdateTransitionError=@CloudUpdateTransitionError,
    ConnectionType=@ConnectionType
WHERE ID=@Id;
{(updateStringInfo ? "exec dbo.CloseCYNEDEXKey;" : "")}
"
        };

        // @Info is added only when the SQL text refers to it.
        if (updateStringInfo)
        {
            cmd.Parameters.AddWithValue("@Info", info);
        }

        // Null or absent values are sent as DBNull.Value, so the column is set to NULL instead of
        // the parameter being treated as unsupplied.
        cmd.Parameters.AddWithValue("@AgentVersion", deviceInfo.AgentVersion ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@LowestDiskFreeSpace", deviceInfo.LowestDiskFreeSpace.HasValue ? (object)deviceInfo.LowestDiskFreeSpace : DBNull.Value);
        cmd.Parameters.AddWithValue("@IsFirewallOptimal", deviceInfo.IsFirewallOptimal);
        cmd.Parameters.AddWithValue("@IsAntivirusOptimal", deviceInfo.IsAntivirusOptimal);
        cmd.Parameters.AddWithValue("@IsOperationSystemMeetSla", deviceInfo.IsOperationSystemMeetSla);
        cmd.Parameters.AddWithValue("@CriticalUpdatesEarliestDate", deviceInfo.CriticalUpdatesEarliestDate.HasValue ? (object)deviceInfo.CriticalUpdatesEarliestDate : DBNull.Value);
        cmd.Parameters.AddWithValue("@DateOfLastWindowsUpdate", deviceInfo.DateOfLastWindowsUpdate.HasValue ? (object)deviceInfo.DateOfLastWindowsUpdate : DBNull.Value);
        cmd.Parameters.AddWithValue("@HasOptionalUpdate", deviceInfo.HasOptionalUpdate.HasValue ? deviceInfo.HasOptionalUpdate : DBNull.Value);
        cmd.Parameters.AddWithValue("@HasFailedUpdates", deviceInfo.HasFailedUpdates);
        cmd.Parameters.AddWithValue("@HasWuHealthError", deviceInfo.HasWuHealthError);
        cmd.Parameters.AddWithValue("@RebootPending", deviceInfo.RebootPending);
        cmd.Parameters.AddWithValue("@AzureAdJoined", deviceInfo.AzureAdJoined);
        cmd.Parameters.AddWithValue("@ExternalIp", deviceInfo.ExternalIp ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@ExternalIpV6", deviceInfo.ExternalIpV6 ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@OsCaption", deviceInfo.OsCaption ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@OsBuildNumber", deviceInfo.OsBuildNumber ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@ScreenConnectId", deviceInfo.ScreenConnectId ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@HardwareUuid", deviceInfo.HardwareUuid.HasValue ? deviceInfo.HardwareUuid : (object)DBNull.Value);
        // An empty serial number is stored as NULL, the same as a null one.
        cmd.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(deviceInfo.SerialNumber) ? deviceInfo.SerialNumber : (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@AzureAdId", deviceInfo.AzureAdId.HasValue ? deviceInfo.AzureAdId : DBNull.Value);
        cmd.Parameters.AddWithValue("@WuPolicyGpoManaged", deviceInfo.WuPolicyGpoManaged.HasValue ? deviceInfo.WuPolicyGpoManaged : DBNull.Value);
        // Enum values are stored as their int values.
        cmd.Parameters.AddWithValue("@ActualCloudUpdateMode", deviceInfo.ActualCloudUpdateMode.HasValue ? (int)deviceInfo.ActualCloudUpdateMode.Value : DBNull.Value);
        cmd.Parameters.AddWithValue("@CloudUpdateTransitionStatus", deviceInfo.CloudUpdateTransitionStatus.HasValue ? (int)deviceInfo.CloudUpdateTransitionStatus.Value : DBNull.Value);
        // The error text is cut to the parameter's 1000 characters. For example, a 1200-character
        // message keeps its first 1000 characters, and a null message stores NULL.
        cmd.Parameters.Add("@CloudUpdateTransitionError", SqlDbType.NVarChar, 1000).Value = deviceInfo.CloudUpdateTransitionError != null ? (deviceInfo.CloudUpdateTransitionError.Length <= 1000 ? deviceInfo.CloudUpdateTransitionError : deviceInfo.CloudUpdateTransitionError[..1000]) : DBNull.Value;
        // ConnectionType is converted to int and then to byte before it is sent.
        cmd.Parameters.AddWithValue("@ConnectionType", deviceInfo.ConnectionType.HasValue ? (byte)(int)deviceInfo.ConnectionType.Value : DBNull.Value);
        cmd.Parameters.AddWithValue("@id", id);

        // The using declaration disposes the connection even when ExecuteNonQuery throws.
        using var sqlConnection = new SqlConnection(ConnectionString);
        sqlConnection.Open();
        cmd.Connection = sqlConnection;
        cmd.ExecuteNonQuery();
        sqlConnection.Close();
    }

    /// <summary>
    /// Calls GetLocationByIPAddress without ObjectQualifier. A null scalar becomes "0" and yields
    /// 0. A scalar of 17 yields 17. Any value whose text is not an integer yields -1, and that
    /// includes DBNull, whose text is empty.
    /// </summary>
    public int GetLocationByIPAddress(string ipAddress, int orgItemId) =>
        int.TryParse((SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, @"GetLocationByIPAddress",
            new SqlParameter("@IPAddress", ipAddress),
            new SqlParameter("@OrgItemId", orgItemId)))?.ToString() ?? "0", out var orgLocationId) ?
                orgLocationId
        : -1;

    /// <summary>
    /// The reader is turned straight into a list by ObjectUtils. When no itemId is given, 0 is
    /// sent.
    /// </summary>
    public List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId = 0) =>
        ObjectUtils.CreateListFromDataReader<DeviceUserInfo>(
            SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceUsers",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@ItemId", itemId)));

    /// <summary>
    /// ObjectUtils fills a single DeviceUserInfo from the reader, and the result is declared
    /// nullable.
    /// </summary>
    public DeviceUserInfo? GetDeviceUser(Guid guid) =>
        ObjectUtils.FillObjectFromDataReader<DeviceUserInfo>(
            SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceUser",
                new SqlParameter("@Guid", guid)));

    /// <summary>
    /// Stores the antivirus status text for the device identified by its Guid.
    /// </summary>
    public void SetDeviceAntivirusStatus(Guid guid, string status) =>
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceAntivirusStatus",
            new SqlParameter("@Guid", guid),
            new SqlParameter("@AntivirusStatus", status));

    public void SetDeviceApiKey(Guid guid, string apiKey, int? orgItemId = null) =>
        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceApiKey",
            new SqlParameter("@Guid", guid),
            new SqlParameter("@ApiKey", apiKey),
            new SqlParameter("@ItemID", orgItemId ?? (object)DBNull.Value));
}
