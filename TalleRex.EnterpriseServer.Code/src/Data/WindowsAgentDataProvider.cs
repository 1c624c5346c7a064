/*
 * Reads and updates Windows agent device data by running SQL against ConnectionString through
 * command-building extension helpers; anonymous objects carry the query parameter values. A Guid
 * can match several Device rows, so lookups by Guid take the row with the latest LastHeartbeat.
 * Several queries decrypt or re-encrypt columns inside SQL. Those that open the key wrap the
 * statement between the key open and close procedures in the same batch. The three SQL constants
 * build calendar-style backup report events (Id, Name, Start, End, Result) for a date window,
 * limited to one user when @userId is set.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System.Text.Json;

using TalleRex.EnterpriseServer.Code.Cryptography;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using TalleRex.EnterpriseServer.Base.Users;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Azure.Core;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class WindowsAgentDataProvider : DataProviderBase
    {
        /// <summary>
        /// Injected dependencies, assigned once in the constructor and never reassigned.
        /// </summary>
        readonly IDataProvider _dataProvider;
        readonly IDbContextFactory _dbContextFactory;
        readonly ICryptoController _cryptoController;
        const string GetBackupReportEvents_JobSql = @"
SELECT 
	CAST(d.Id as varchar(36)) + '|' + CAST(s.Id as varchar(36)) as Id,
    CASE WHEN @userId IS NULL THEN (u.Username + ' ' COLLATE  Latin1_General_CI_AS) ELSE '' END + '[' + d.Name + ']: ' + j.Name as Name,
	s.CreationTime as [Start],
	DATEADD(second, 1, s.CreationTime) as [End],
	CASE WHEN corruptedSessions.Id IS NOT NULL THEN 2 ELSE s.Result END as Result
FROM DeviceBackupJobSession s
JOIN DeviceBackupJob j ON j.Id = s.JobId AND j.DeviceId = s.DeviceId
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
        /// For each device, object and day, the inner MAX(Id) keeps only the latest report row.
        /// Objects deleted before the report was created are skipped. Those rows are then counted
        /// per day and Result. For example, three objects on one day with results 0, 0 and 1 give
        /// two all-day events named "2" and "1", with Ids "date|0" and "date|1". EventOrder equals
        /// Result.
        /// </summary>
        const string GetBackupReportEvents_VmSql = @"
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
        /// Category is a bit mask. Joining against the constants 1, 2, 4, 8 and 16 splits each
        /// report row into one row per set bit, so Category 6 counts once under 2 and once under 4.
        /// Result maps category 1 to 0, category 16 to 3 and all others to 2. PolicyValue is the
        /// threshold for categories 2, 4 and 8 and null otherwise. Because it is grouped on, one
        /// day and category yields separate events when thresholds differ.
        /// </summary>
        const string GetBackupReportEvents_CategorySql = @"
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
        /// Configuration goes to DataProviderBase; the other services are only stored.
        /// </summary>
        public WindowsAgentDataProvider(IConfiguration configuration, IDataProvider dataProvider, IDbContextFactory dbContextFactory, ICryptoController cryptoController) : base(configuration)
        {
            _dataProvider = dataProvider;
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
        }

        /// <summary>
        /// The device side matches either by device ID or by ItemId. ISNULL turns a null argument
        /// into -1, so that branch matches only an id of -1. The username matches the exact
        /// UserPrincipalName or any UPN that starts with it followed by '@'. Only rows with a
        /// mapped account count, and TOP 1 without ORDER BY returns any one match.
        /// </summary>
        public int AccountIdByUserPrincipalName(int? deviceId, int? itemId, string username)
        {

            // Every decrypting query is wrapped in OpenCYNEDEXKey and CloseCYNEDEXKey, so the key is
            // open for the decrypt functions. Keep the pair together when editing.
            return new {deviceId, username, itemId}.GetCommand(@"exec dbo.OpenCYNEDEXKey;
SELECT TOP 1 users.MappedAccountId 
FROM RemoteAdUsersDecrypted users
JOIN Device device ON device.ID = users.DeviceId
WHERE 
	(device.ID=ISNULL(@deviceId,-1) OR device.ItemId=ISNULL(@itemId,-1))
	AND (users.UserPrincipalName=@username OR users.UserPrincipalName LIKE (@username + '@%'))
	AND users.MappedAccountId IS NOT NULL
exec dbo.CloseCYNEDEXKey;").ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Returns the Id of the most recently heartbeating Device row with this Guid.
        /// </summary>
        public int GetDeviceId(Guid deviceGuid, SqlTransaction trans = null)
        {
            return new {guid = deviceGuid}.GetCommand("SELECT TOP 1 Id FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC").ExecuteScalar<int>(ConnectionString, trans);
        }

        /// <summary>
        /// Same Guid resolution as GetDeviceId, but it reads the row itself so it can also return
        /// Name.
        /// </summary>
        public KeyValuePair<int, string> GetDeviceIdName(Guid deviceGuid, SqlTransaction trans = null)
        {
            return new {guid = deviceGuid}.GetCommand("SELECT TOP 1 ID, Name FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC").Execute<KeyValuePair<int, string>>(ConnectionString, trans, cmd =>
            {
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    return new KeyValuePair<int, string>((int)reader["ID"], (string)reader["Name"]);
                }
                // No matching Guid raises IndexOutOfRangeException instead of returning a default
                // pair.
                throw new IndexOutOfRangeException("Cant find device with guid=" + deviceGuid);
            });
        }

        public List<DeviceOrganizationInfo> GetDeviceOrganizationInfos()
        {
            var list = new SqlCommandBuilder().GetCommand(@"DECLARE @typeId AS INT
                            SELECT @typeId = ItemTypeID FROM ServiceItemTypes WHERE DisplayName = 'Organization'

                            SELECT  div.ItemID, eo.OrganizationID, S.ItemName AS OrganizationName FROM Device div
                            INNER JOIN ExchangeOrganizations eo on div.ItemID = eo.ItemID
                            INNER JOIN ServiceItems S ON eo.ItemID = S.ItemID
                            WHERE S.ItemTypeID = @typeId
                            GROUP BY div.ItemID, eo.OrganizationID, S.ItemName").All<DeviceOrganizationInfo>(ConnectionString);
            // Callers always get a list, empty when the helper returns null.
            return list ?? new List<DeviceOrganizationInfo>();
        }

        /// <summary>
        /// Writes the single Name column for the Device row with this ID, keyed through
        /// GetUpdateCommand.
        /// </summary>
        public void UpdateDeviceName(int deviceId, string name)
        {
            new {deviceId, name}.GetUpdateCommand("Device", "ID").ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Same keyed update as UpdateDeviceName, for FriendlyName.
        /// </summary>
        public void UpdateDeviceFriendlyName(int deviceId, string friendlyName)
        {
            new {deviceId, friendlyName}.GetUpdateCommand("Device", "ID").ExecuteNonQuery(ConnectionString);
        }


        public DeviceType GetDeviceType(int id)
        {

            return new {id}.GetCommand("SELECT TOP 1 DeviceType FROM Device WHERE Id=@id").ExecuteScalar<DeviceType>(ConnectionString);
        }

        /// <summary>
        /// Guid overload; duplicate Guids resolve to the latest LastHeartbeat.
        /// </summary>
        public DeviceType GetDeviceType(Guid guid)
        {

            return new {guid}.GetCommand("SELECT TOP 1 DeviceType FROM Device WHERE Guid=@guid ORDER BY LastHeartbeat DESC").ExecuteScalar<DeviceType>(ConnectionString);
        }


        /// <summary>
        /// Collects distinct non-null Domain values of storage folders with FolderType 0 or 1 for
        /// the item; no rows gives an empty array.
        /// </summary>
        public string[] GetDriveMappingProvider(int itemId)
        {
            return
                new {itemId}.
                    GetCommand(@"SELECT DISTINCT Domain FROM StorageSpaceFolders WHERE ItemId=@itemId AND FolderType in (0,1) AND Domain is not null").
                    FillDataTable(ConnectionString).Rows.Cast<DataRow>().
                    Select(o => o["Domain"].ToString()).
                    ToArray();
        }

        /// <summary>
        /// Resolves the item from the latest-heartbeat device with this Guid, then collects domains
        /// as in the itemId overload.
        /// </summary>
        public string[] GetDriveMappingProvider(Guid deviceGuid)
        {
            return
                new {deviceGuid}.
                    GetCommand(@"SELECT DISTINCT Domain FROM StorageSpaceFolders JOIN (SELECT TOP 1 ItemID FROM Device WHERE Guid=@deviceGuid ORDER BY LastHeartbeat DESC) D ON D.ItemID=StorageSpaceFolders.ItemID WHERE FolderType in (0,1) AND Domain is not null").
                    FillDataTable(ConnectionString).Rows.Cast<DataRow>().
                    Select(o => o["Domain"].ToString()).
                    ToArray();
        }

        public int GetPackageIdByItemId(int itemId)
        {
            return new {itemId}.GetCommand("SELECT PackageID FROM ServiceItems WHERE ItemID = @itemId").ExecuteScalar<int>(ConnectionString);
        }


        /// <summary>
        /// A positive orgItemId limits the update to the device with this Guid under that item.
        /// Null, zero or negative falls back to an update keyed only on Guid, which covers every
        /// row sharing that Guid.
        /// </summary>
        public void SetUpdateInProcess(Guid guid, bool value, int? orgItemId = null)
        {
            if (orgItemId.HasValue && orgItemId > 0)
            {
                new {guid, UpdateInProcess = value, ItemID = orgItemId.Value}.GetCommand(@"UPDATE Device SET UpdateInProcess=@UpdateInProcess WHERE Guid=@guid AND ItemID=@ItemID").ExecuteNonQuery(ConnectionString);
            }
            else
            {
                new {guid, UpdateInProcess = value}.GetUpdateCommand("Device", "Guid").ExecuteNonQuery(ConnectionString);
            }
        }


        /// <summary>
        /// A null top omits the TOP clause and returns every device ID of the item; top = 5 renders
        /// "SELECT TOP 5 ID". With no ORDER BY, which rows TOP keeps is unspecified.
        /// </summary>
        public List<int> GetDevicesByItemId(int itemId, int? top)
        {
            return new {itemId}.
                GetCommand(@$"
SELECT { (top == null ? "": $"TOP {top}") } ID
FROM Device 
WHERE ItemId=@itemID
").All<int>(ConnectionString);
        }

        /// <summary>
        /// Skips devices already marked UpdateInProcess. Info falls back to the raw column when
        /// decryption yields null, so both encrypted and plain values are read. A device qualifies
        /// when any of the five update lists has a first entry with a Title.
        /// </summary>
        public List<int> GetNeedInstallUpdatesDevices(int itemId, int? top)
        {
            return new {itemId}.
                GetCommand(@$"
SELECT { (top == null ? "" : $"TOP {top}") } ID
FROM (SELECT GUID, ID, ISNULL(dbo.CYNEDEXDecryptBigString(Info), Info) as Info 
FROM DeviceInfoView D 
WHERE UpdateInProcess=0 AND ItemId=@itemID) D
WHERE 
	JSON_VALUE(D.Info, '$.SystemInfo.Updates.CriticalUpdates[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.SecurityUpdates[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.ServicePacks[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.UpdateRollups[0].Title')  IS NOT NULL
	OR JSON_VALUE(D.Info, '$.SystemInfo.Updates.Updates[0].Title')  IS NOT NULL").All<int>(ConnectionString);

        }

        /// <summary>
        /// Reads Info decrypted or raw, sets SystemInfo.ScreenConnectID in the JSON and writes it
        /// back encrypted. Plain Info therefore ends up encrypted after this call.
        /// </summary>
        public void UpdateScreenConnectId(Guid guid, string screenConnectId)
        {
            new { guid, screenConnectId}.GetCommand(@"exec dbo.OpenCYNEDEXKey
UPDATE DeviceInfo
SET Info = dbo.CYNEDEXEncryptBigString(JSON_MODIFY(ISNULL(dbo.CYNEDEXDecryptBigString(Info), Info), '$.SystemInfo.ScreenConnectID', @ScreenConnectID))
WHERE Guid = @Guid
EXEC dbo.CloseCYNEDEXKey;").ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// The subquery ties the setting to the item, so a settingId belonging to another item
        /// deletes nothing.
        /// </summary>
        public void ResetWinAgentSettings(int itemId, int settingId)
        {
            new { id = settingId, itemId }.GetCommand(@"DELETE FROM WinAgentSettingsValues WHERE SettingId IN (SELECT Id FROM WinAgentSettings WHERE Id=@id AND ItemId=@itemId)").ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Runs inside the caller's transaction. It deletes item-level child values for any key the
        /// parent setting also holds, when the decrypted values are equal or the parent locks the
        /// key with AllowUserControl = 0. Children are direct children of settingId or, when that
        /// setting's Type is 99, every item setting without a parent. What survives are child
        /// overrides that differ from an unlocked parent value.
        /// </summary>
        public void ClearChildSettings(int settingId, SqlTransaction trans)
        {

            new {settingId }.GetCommand(@"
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
").ExecuteNonQuery(ConnectionString, trans);

        }

        /// <summary>
        /// Looks only at global settings (ItemId null) for the geolocation key name and ignores
        /// entries whose decrypted value is null; TOP 1 has no ordering.
        /// </summary>
        public string GetGeoLocationApiKey()
        {
            return new { key = WinAgentSettingsKey.GeolocationApiKey.Name }.GetCommand(@"exec dbo.OpenCYNEDEXKey;
    select top 1 dbo.CYNEDEXDecryptBigString(Value) 
    from WinAgentSettingsValues v
    join WinAgentSettingsKeys k ON k.Id=v.KeyId
    join WinAgentSettings s ON v.SettingId = s.Id
    where 
    k.Name=@key
    and dbo.CYNEDEXDecryptBigString(Value)  is not null
    and s.ItemId is null
    exec dbo.CloseCYNEDEXKey;").ExecuteScalar<string>(ConnectionString);
        }

        /// <summary>
        /// Sets the device's OrganizationLocationId through the update command keyed on ID; the
        /// scalar result is discarded.
        /// </summary>
        public void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId)
        {
            new {deviceId, organizationLocationId }.GetUpdateCommand("Device", "ID").ExecuteScalar(ConnectionString);


        }

        /// <summary>
        /// Inner T finds non-deleted devices whose decrypted driver list has an entry with IsSigned
        /// equal to the string 'False', and DISTINCT leaves one ID per device. SettingName prefers
        /// the device's explicit setting, else the item's setting for its DeviceType, else the
        /// global setting for that type. A null itemId returns devices of all items.
        /// </summary>
        public List<DeviceInfo> GetUnsignedDriversDevices(int? itemId)
        {
            return new { itemId }.GetCommand(@"exec dbo.OpenCYNEDEXKey;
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
FROM Device D
JOIN (
	select DISTINCT Device.ID
	FROM (SELECT * FROM (SELECT dbo.CYNEDEXDecryptBigString(Info) Info, ID FROM DeviceInfoView WHERE Deleted = 0) D WHERE JSON_QUERY(Info, '$.SystemInfo.Drivers.Drivers') IS NOT NULL) Device
	CROSS APPLY OPENJSON(Info,'$.SystemInfo.Drivers.Drivers')
	WHERE JSON_VALUE(value, '$.IsSigned') = 'False'
) T ON T.ID=D.ID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
WHERE @itemId IS NULL OR @itemId IS NOT NULL AND D.ItemId=@itemId
exec dbo.CloseCYNEDEXKey;").All<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo>(ConnectionString);


        }

        /// <summary>
        /// Distinct items that have at least one non-deleted device.
        /// </summary>
        public int[] GetDeviceItemIds()
        {
            return new SqlCommandBuilder().GetCommand(
                "SELECT DISTINCT ItemId FROM Device WHERE deleted=0").All<int>(ConnectionString).ToArray();


        }
        /// <summary>
        /// The &lt;&gt; guard leaves rows already at this status untouched, and deleted devices are
        /// never changed.
        /// </summary>
        public void SetIntuneCompliantStatus(int id, IntuneCompliantStatus status)
        {
            new { id, status }.GetCommand("UPDATE Device SET IntuneCompliantStatus=@status WHERE id=@id AND IntuneCompliantStatus<>@status AND deleted=0").ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Same guarded update as SetIntuneCompliantStatus, applied to every non-deleted device of
        /// the item.
        /// </summary>
        public void SetIntuneCompliantStatusByItemId(int itemId, IntuneCompliantStatus status)
        {
            new { itemId, status }.GetCommand("UPDATE Device SET IntuneCompliantStatus=@status WHERE ItemId=@itemId AND IntuneCompliantStatus<>@status AND deleted=0").ExecuteNonQuery(ConnectionString);
        }
        /// <summary>
        /// True when a RemoteAdUsers row is selected by MappedAccountId equal to accountId.
        /// </summary>
        public bool IsRemoteAdUser(int accountId)
        {
            return new { accountId }.GetSelectCommand("RemoteAdUsers", "MappedAccountId").Any(ConnectionString);


        }

        /// <summary>
        /// Calls the qualified stored procedure, passing the exclusion flag, the reason and the
        /// updating account as parameters.
        /// </summary>
        public void UpdateDeviceExclusionReasonData(int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceExclusionReasonData",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@ExcludeFromIntuneCompliance", excludeFromIntuneCompliance),
                new SqlParameter("@ExclusionReason", exclusionReason),
                new SqlParameter("@ExclusionReasonUpdatedBy", exclusionReasonUpdatedBy)
                );

        }
        /// <summary>
        /// Seventy-two hours, that is three days.
        /// </summary>
        const int NotSeenMetricHoursCount = 72;
        const int WinAgentSettingsDefaultShortCacheKey = -1;
    }
}
