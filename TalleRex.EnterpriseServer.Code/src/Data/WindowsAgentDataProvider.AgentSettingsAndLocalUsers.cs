/*
 * Reads and writes Windows agent settings profiles and a device's local user and group inventory
 * in SQL Server, through three data-access styles: SqlCommandBuilder chains, SqlHelper
 * stored-procedure calls, and Entity Framework contexts from _dbContextFactory. Reading a settings
 * profile always re-reads its header row, but reloads its key/value rows only when the row's
 * UpdatedAt is newer than the cached copy in _winAgentSettingsCache. Deleting a profile runs
 * several dependent deletes in one transaction, so either all of them commit or none do. Local
 * users and groups are mostly plain per-call mappings from result rows to DeviceLocalUser and
 * DeviceLocalGroup objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Common;
using System.Collections.Concurrent;
using System.Transactions;
using System.Data.SqlTypes;
using SqlCommandBuilder = TalleRex.EnterpriseServer.Code.Data.SqlCommandBuilder;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Extensions;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class WindowsAgentDataProvider : DataProviderBase
    {
        #region IDataProvider
        /// <summary>
        /// Finds the first WinAgentSettings row whose columns match the properties of where. Its
        /// values come from the cache or from the database, and the result is always a Clone, so a
        /// caller never holds the cached instance itself.
        /// </summary>
        private WinAgentSettings GetWinAgentSettings<T>(Defer<ISystemController> systemController, T where)
        {
            WinAgentSettings winAgentSettings = new SqlCommandBuilder()
                .AddObject(where)
                .GetSelectCommand("WinAgentSettings")
                .First<WinAgentSettings>(ConnectionString);

            // No matching header row means the profile does not exist, and the cache is not
            // consulted at all.
            if (winAgentSettings == null)
            {
                return null;
            }

            WinAgentSettings settings;
            _winAgentSettingsCache.TryGetValue(winAgentSettings.Id, out settings);
            // The header row has already been read, so freshness is decided by UpdatedAt alone.
            // For example, a cached copy stamped 10:00 against a row stamped 10:05 triggers a
            // reload, while equal stamps serve the cached values. A missing cache entry also
            // triggers a load.
            if (settings == null || winAgentSettings.UpdatedAt > settings.UpdatedAt)
            {
                // Values are decrypted in SQL between the key open and close procedures. ISNULL
                // falls back to the stored text when the decrypt function yields NULL, so values
                // that were never encrypted come back unchanged.
                List<WinAgentSettingsValue> list = new SqlCommandBuilder()
                    .AddObject(new { id = winAgentSettings.Id })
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
        ").All<WinAgentSettingsValue>(ConnectionString);

                // Rows whose key name is not in WinAgentSettingsKey.KeysDic are dropped, so keys
                // that exist only in the database never reach callers.
                winAgentSettings.Settings = list.Where(o => WinAgentSettingsKey.KeysDic.ContainsKey(o.Key)).ToList();

                // The ScreenConnect password is encrypted a second time by CryptoUtils, on top of
                // the SQL-level decryption, and needs the system controller to read it. This is
                // the only place the deferred controller's Value is forced.
                if (winAgentSettings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
                {
                    // When TryDecryptStored fails, the key name is recorded in UnreadableKeys so
                    // callers can tell which value could not be read.
                    if (!CryptoUtils.TryDecryptStored(winAgentSettings[WinAgentSettingsKey.ScreenConnectPassword].StringValue, systemController.Value, out string decrypted))
                    {
                        winAgentSettings.UnreadableKeys.Add(WinAgentSettingsKey.ScreenConnectPassword.Name);
                    }

                    // The out value from TryDecryptStored is written back in both the success and
                    // failure cases.
                    winAgentSettings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = decrypted;
                }

                // Both the add and the update paths store a fresh Clone. Later edits to the
                // returned instance therefore do not reach the cache.
                _winAgentSettingsCache.AddOrUpdate(
                    winAgentSettings.Id,
                    id => winAgentSettings.Clone(),
                    (id, old) => winAgentSettings.Clone()
                );

                return winAgentSettings;
            }

            return settings.Clone();
        }

        /// <summary>
        /// Builds the profile list as a DataTable. With a null itemId it lists profiles that have
        /// no ItemId; otherwise it lists only those of that item. Each row gains ParentName. It
        /// also gains IsUsed, which is 1 when any non-deleted device references the profile.
        /// Finally it gains DevicesGroupEnabled, which is 1 when the profile has a non-empty
        /// AzureDevicesGroupId value.
        /// </summary>
        public DataTable GetWinAgentSettingsDataSource(int? itemId)
        {
            // The cross join against the Default-type profile supplies the fallback ParentName. If
            // no Default profile exists the query returns no rows, and if several exist each
            // profile row repeats once per Default row.
            return new SqlCommandBuilder()
                .AddObject(new { itemId, defaultType = (int)WinAgentSettingsType.Default, itemType = (int)WinAgentSettingsType.Item })
                .GetCommand(@"SELECT s.*,
    CASE WHEN @itemId IS NOT NULL
    THEN CASE WHEN s.ItemID IS NULL THEN s.Name ELSE ISNULL(p.Name, def.Name) END
    ELSE NULL END as ParentName,
	CAST(CASE WHEN used.SettingId IS NULL THEN 0 ELSE 1 END as bit) as IsUsed,
	CAST(CASE WHEN grp.Value IS NOT NULL AND grp.Value <> '' THEN 1 ELSE 0 END as bit) as DevicesGroupEnabled
FROM WinAgentSettings s
JOIN (SELECT Name FROM WinAgentSettings WHERE Type = @defaultType) def ON 1=1
LEFT JOIN WinAgentSettings p ON s.ParentId = p.Id
LEFT JOIN (SELECT DISTINCT SettingId FROM Device WHERE SettingId IS NOT NULL AND ISNULL(Deleted, 0)=0) used ON used.SettingId = s.Id
LEFT JOIN (SELECT v.SettingId, v.Value FROM WinAgentSettingsValues v JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId WHERE k.Name = 'AzureDevicesGroupId') grp ON grp.SettingId = s.Id
WHERE
(@itemId IS NULL AND s.ItemId IS NULL)
OR (@itemId IS NOT NULL AND s.ItemId=@itemId)")
                .FillDataTable(ConnectionString);
        }

        /// <summary>
        /// Deletes an Item-type profile together with its values. When the profile has no ItemId,
        /// it also deletes its child profiles and their values. The delete is refused with business
        /// error -3702 while any device still depends on it.
        /// </summary>
        public void DeleteWinAgentSettings(Defer<ISystemController> systemController, int id)
        {
            WinAgentSettings winAgentSettings = GetWinAgentSettingsById(systemController, id);

            // Any type other than Item is rejected before a connection is opened.
            if (winAgentSettings.Type != WinAgentSettingsType.Item)
            {
                throw new Exception("Forbidden");
            }

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                // All statements below share this transaction. If an exception is thrown before
                // Commit, disposing the uncommitted transaction rolls back the earlier UPDATE.
                using (SqlTransaction transaction = conn.BeginTransaction())
                {
                    // Soft-deleted devices are detached first, so that only live devices count in
                    // the dependency checks below.
                    new SqlCommandBuilder()
                        .AddObject(new { id })
                        .GetCommand(@"UPDATE Device SET SettingId = NULL WHERE SettingId=@Id AND Deleted=1")
                        .ExecuteNonQuery(ConnectionString, transaction);

                    // A profile bound to an item is checked only for devices using it directly.
                    if (winAgentSettings.ItemId != null)
                    {
                        bool deviceExist = new SqlCommandBuilder()
                            .AddObject(new { SettingId = id })
                            .GetSelectCommand("Device")
                            .Any(ConnectionString, transaction);

                        if (deviceExist)
                        {
                            throw BusinessErrorCodes.Exception(-3702);
                        }
                    }
                    else
                    {
                        // A profile with no ItemId acts as a parent. Devices using any of its
                        // children also block the delete.
                        bool deviceExist = new SqlCommandBuilder()
                            .AddObject(new { SettingId = id })
                            .GetCommand(@"SELECT * 
FROM Device d
JOIN WinAgentSettings s ON s.Id = d.SettingId
WHERE s.ParentId = @SettingId")
                            .Any(ConnectionString, transaction);

                        if (deviceExist)
                        {
                            throw BusinessErrorCodes.Exception(-3702);
                        }

                        // Child values are deleted before the child profiles, so no value row is
                        // left pointing at a removed profile.
                        new SqlCommandBuilder()
                            .AddObject(new { id })
                            .GetCommand(@"DELETE FROM WinAgentSettingsValues WHERE SettingId IN (SELECT Id FROM WinAgentSettings WHERE ParentId=@Id)")
                            .ExecuteNonQuery(ConnectionString, transaction);

                        new SqlCommandBuilder()
                            .AddObject(new { ParentId = id })
                            .GetDeleteCommand("WinAgentSettings", new[] { "ParentId" })
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }

                    // The profile's own values go before the profile row, in the same order as for
                    // the children.
                    new SqlCommandBuilder()
                        .AddObject(new { SettingId = id })
                        .GetDeleteCommand("WinAgentSettingsValues", new[] { "SettingId" })
                        .ExecuteNonQuery(ConnectionString, transaction);

                    new SqlCommandBuilder()
                        .AddObject(new { id })
                        .GetDeleteCommand("WinAgentSettings", new[] { "Id" })
                        .ExecuteNonQuery(ConnectionString, transaction);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Sets or clears, when settingId is null, the profile a device uses. The update matches
        /// the device by Id.
        /// </summary>
        public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            new SqlCommandBuilder()
                .AddObject(new { id = deviceId, settingId })
                .GetUpdateCommand("Device", new[] { "Id" })
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Uses the shared lookup, with a filter object of itemId and the numeric device type as
        /// the match columns.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsByDeviceType(Defer<ISystemController> systemController, int? itemId, DeviceType deviceType)
        {
            return GetWinAgentSettings(systemController, new { itemId, deviceType = (int)deviceType });
        }

        /// <summary>
        /// Returns the single scalar produced by the stored procedure for this device.
        /// </summary>
        public string GetAzureIotConnectionString(int deviceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { deviceId })
                .GetProcedureCommand("GetAzureIotConnectionString")
                .ExecuteScalar<string>(ConnectionString);

        }

        /// <summary>
        /// Collects every distinct non-null AzureIoTHub value across all profiles, decrypted in SQL
        /// the same way as profile values. Identical strings from several profiles appear once.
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

        /// <summary>
        /// Unpaged form: no filter and no sort, starting at row 0 with int.MaxValue as the page
        /// size, so every user of the device is returned.
        /// </summary>
        public DeviceLocalUsersPaged GetDeviceLocalUsers(int deviceId)
        {
            return GetDeviceLocalUsers(deviceId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue);
        }

        /// <summary>
        /// The filter column, filter value and sort expression pass through DataHelper verification
        /// before reaching the procedure. The procedure returns two result sets: the total count,
        /// then the page of rows.
        /// </summary>
        public DeviceLocalUsersPaged GetDeviceLocalUsers(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            DeviceLocalUsersPaged result = new DeviceLocalUsersPaged();
            DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceLocalUsers",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@FilterColumn", DataHelper.VerifyColumnName(filterColumn)),
                new SqlParameter("@FilterValue", DataHelper.VerifyFilterValue(filterValue)),
                new SqlParameter("@SortColumn", DataHelper.VerifySorting(sortColumn)),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows)
            );

            // The count is read from the first cell of the first table. It reflects the
            // procedure's own total rather than the number of rows in this page.
            result.Count = (int)ds.Tables[0].Rows[0][0];

            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                DeviceLocalUser user = DataHelper.GetInstanceByRow<DeviceLocalUser>(dr, null);
                result.Items.Add(user);
            }

            return result;
        }

        /// <summary>
        /// Maps every row the procedure returns, then keeps only the first. The result is null when
        /// the id matches nothing.
        /// </summary>
        public DeviceLocalUser GetDeviceLocalUser(Guid id)
        {
            List<DeviceLocalUser> users = new List<DeviceLocalUser>();

            DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceLocalUser",
                new SqlParameter("@Id", id)
            );

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                DeviceLocalUser user = DataHelper.GetInstanceByRow<DeviceLocalUser>(dr, null);
                users.Add(user);
            }

            return users.FirstOrDefault();
        }

        /// <summary>
        /// Inserts one user row from every field of localUser except Id. Id is left to the
        /// database, and UpdateDeviceLocalUser uses it as the key.
        /// </summary>
        public void AddDeviceLocalUser(DeviceLocalUser localUser)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDeviceLocalUser",
                new SqlParameter("@DeviceId", localUser.DeviceId),
                new SqlParameter("@Name", localUser.Name),
                new SqlParameter("@AccountType", localUser.AccountType),
                new SqlParameter("@Caption", localUser.Caption),
                new SqlParameter("@Description", localUser.Description),
                new SqlParameter("@Disabled", localUser.Disabled),
                new SqlParameter("@Domain", localUser.Domain),
                new SqlParameter("@FullName", localUser.FullName),
                new SqlParameter("@InstallDate", localUser.InstallDate),
                new SqlParameter("@Lockout", localUser.Lockout),
                new SqlParameter("@PasswordChangeable", localUser.PasswordChangeable),
                new SqlParameter("@PasswordExpires", localUser.PasswordExpires),
                new SqlParameter("@PasswordRequired", localUser.PasswordRequired),
                new SqlParameter("@PasswordExpired", localUser.PasswordExpired),
                new SqlParameter("@LastLogin", localUser.LastLogin),
                new SqlParameter("@LastPasswordSet", localUser.LastPasswordSet),
                new SqlParameter("@SID", localUser.SID),
                new SqlParameter("@Status", localUser.Status),
                new SqlParameter("@LastUpdate", localUser.LastUpdate),
                new SqlParameter("@LocalAccount", localUser.LocalAccount),
                new SqlParameter("@Loaded", localUser.Loaded),
                new SqlParameter("@OrgAccountType", localUser.OrgAccountType)
            );
        }

        /// <summary>
        /// Same field list as the insert, but keyed by Id instead of DeviceId.
        /// </summary>
        public void UpdateDeviceLocalUser(DeviceLocalUser localUser)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLocalUser",
                new SqlParameter("@Id", localUser.Id),
                new SqlParameter("@Name", localUser.Name),
                new SqlParameter("@AccountType", localUser.AccountType),
                new SqlParameter("@Caption", localUser.Caption),
                new SqlParameter("@Description", localUser.Description),
                new SqlParameter("@Disabled", localUser.Disabled),
                new SqlParameter("@Domain", localUser.Domain),
                new SqlParameter("@FullName", localUser.FullName),
                new SqlParameter("@InstallDate", localUser.InstallDate),
                new SqlParameter("@Lockout", localUser.Lockout),
                new SqlParameter("@PasswordChangeable", localUser.PasswordChangeable),
                new SqlParameter("@PasswordExpires", localUser.PasswordExpires),
                new SqlParameter("@PasswordRequired", localUser.PasswordRequired),
                new SqlParameter("@PasswordExpired", localUser.PasswordExpired),
                new SqlParameter("@LastLogin", localUser.LastLogin),
                new SqlParameter("@LastPasswordSet", localUser.LastPasswordSet),
                new SqlParameter("@SID", localUser.SID),
                new SqlParameter("@Status", localUser.Status),
                new SqlParameter("@LastUpdate", localUser.LastUpdate),
                new SqlParameter("@LocalAccount", localUser.LocalAccount),
                new SqlParameter("@Loaded", localUser.Loaded),
                new SqlParameter("@OrgAccountType", localUser.OrgAccountType)
            );
        }

        public void DeleteDeviceLocalUser(Guid id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalUser",
                new SqlParameter("@Id", id)
            );
        }

        /// <summary>
        /// Removes all local users of one device in a single procedure call.
        /// </summary>
        public void DeleteDeviceLocalUsersByDeviceId(int deviceId)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalUsersByDeviceId",
                new SqlParameter("@DeviceId", deviceId)
            );
        }

        /// <summary>
        /// Returns every group of the device, mapped from the entity type by EsMapper.
        /// </summary>
        public DeviceLocalGroup[] GetDeviceLocalGroups(int deviceId)
        {
            using (var db = _dbContextFactory.Create())
            {
                return EsMapper.ToArray<DeviceLocalGroupEntity, DeviceLocalGroup>(
                    db.DeviceLocalGroup.Where(x => x.DeviceId == deviceId),
                    EsMapper.ToDeviceLocalGroup);
            }
        }

        /// <summary>
        /// Count is taken from the filtered query before sorting and paging. It is therefore the
        /// total number of matches, not the size of the page.
        /// </summary>
        public DeviceLocalGroupsPaged GetDeviceLocalGroupsPaged(int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            using (var db = _dbContextFactory.Create())
            {
                var query = db.DeviceLocalGroup
                    .Where(x => x.DeviceId == deviceId)
                    .Filter(filterColumn, filterValue);

                return new DeviceLocalGroupsPaged()
                {
                    Count = query.Count(),
                    Items = query.OrderBy(sortColumn)
                                 .Pager(startRow, maximumRows)
                                 .ProjectToDeviceLocalGroup()
                                 .ToArray()
                };
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when no group has this id, and throws if more than one
        /// does.
        /// </summary>
        public DeviceLocalGroup GetDeviceLocalGroup(Guid id)
        {
            using (var db = _dbContextFactory.Create())
            {
                return db.DeviceLocalGroup
                    .Where(x => x.Id == id)
                    .ProjectToDeviceLocalGroup()
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Matches a user's groups in the stored procedure from both the SID and the name, and
        /// returns one mapped object per row, in the procedure's order.
        /// </summary>
        public List<DeviceLocalGroup> GetDeviceLocalGroupsForUser(int deviceId, string userSID, string userName)
        {
            List<DeviceLocalGroup> groups = new List<DeviceLocalGroup>();

            DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceLocalGroupsForUser",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@UserSID", userSID),
                new SqlParameter("@UserName", userName)
            );

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                DeviceLocalGroup group = DataHelper.GetInstanceByRow<DeviceLocalGroup>(dr, null);
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// A membership row is matched by GroupSID when it has one, and by GroupName only when
        /// GroupSID is null. Because &amp;&amp; binds tighter than ||, the filter reads as (SID set
        /// and equal) or (SID null and name equal). The user entity is loaded through Include
        /// before being projected.
        /// </summary>
        public DeviceLocalUser[] GetDeviceUsersForLocalGroup(int deviceId, string groupSid, string groupName)
        {
            using (var db = _dbContextFactory.Create())
            {
                return db.DeviceLocalUserMemberOf
                    .Include(x => x.DeviceLocalUser)
                    .Where(x => x.DeviceId == deviceId)
                    .Where(x => x.GroupSID != null && x.GroupSID == groupSid || x.GroupSID == null && x.GroupName == groupName)
                    .Select(x => x.DeviceLocalUser)
                    .ProjectToDeviceLocalUser()
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns group and user pairs for all devices of an item, one object per procedure row.
        /// </summary>
        public List<DeviceLocalGroupWithUser> GetDeviceLocalGroupsForUserByItemId(int itemId)
        {
            List<DeviceLocalGroupWithUser> groups = new List<DeviceLocalGroupWithUser>();

            DataSet ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceLocalGroupsForUserByItemId",
                new SqlParameter("@ItemId", itemId)
            );

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                DeviceLocalGroupWithUser group = DataHelper.GetInstanceByRow<DeviceLocalGroupWithUser>(dr, null);
                groups.Add(group);
            }
            return groups;
        }
        #endregion
    }
}
