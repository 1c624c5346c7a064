/*
 * Stores Windows agent device data: local groups and user-to-group memberships through stored
 * procedures whose names are prefixed with ObjectQualifier, device registration and cleanup
 * through inline SQL built with SqlCommandBuilder, and membership add/remove through a context
 * from _dbContextFactory. Every SQL path uses the shared ConnectionString. Devices registered by
 * CreateDeviceForApiKey are named after their own Guid, and ClearIncompleteRegistrationDevices
 * relies on that naming to find stale registrations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public partial class WindowsAgentDataProvider : DataProviderBase
	{
		/// <summary>
		/// Each entry pairs a settings object with the time it stops being valid, keyed by an int
		/// id.
		/// </summary>
		private static readonly ConcurrentDictionary<int, (Base.WindowsAgent.WinAgentSettings Settings, DateTime Expiry)> _winAgentSettingsShortCache = new ConcurrentDictionary<int, (Base.WindowsAgent.WinAgentSettings Settings, DateTime Expiry)>();
		private static readonly TimeSpan WinAgentSettingsShortCacheTtl = TimeSpan.FromSeconds(30);
		private static ConcurrentDictionary<int, Base.WindowsAgent.WinAgentSettings> _winAgentSettingsCache = new ConcurrentDictionary<int, Base.WindowsAgent.WinAgentSettings>();

		#region Local Groups

				public void AddDeviceLocalGroup(Base.WindowsAgent.DeviceLocalGroup localGroup)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDeviceLocalGroup",
						new SqlParameter("@DeviceId", localGroup.DeviceId),
						new SqlParameter("@Name", localGroup.Name),
						new SqlParameter("@Caption", localGroup.Caption),
						new SqlParameter("@Description", localGroup.Description),
						new SqlParameter("@Domain", localGroup.Domain),
						new SqlParameter("@InstallDate", localGroup.InstallDate),
						new SqlParameter("@SID", localGroup.SID),
						new SqlParameter("@Status", localGroup.Status),
						new SqlParameter("@LastUpdate", localGroup.LastUpdate));



		}
		public void UpdateDeviceLocalGroup(Base.WindowsAgent.DeviceLocalGroup localGroup)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLocalGroup",
						new SqlParameter("@Id", localGroup.Id),
						new SqlParameter("@DeviceId", localGroup.DeviceId),
						new SqlParameter("@Name", localGroup.Name),
						new SqlParameter("@Caption", localGroup.Caption),
						new SqlParameter("@Description", localGroup.Description),
						new SqlParameter("@Domain", localGroup.Domain),
						new SqlParameter("@InstallDate", localGroup.InstallDate),
						new SqlParameter("@SID", localGroup.SID),
						new SqlParameter("@Status", localGroup.Status),
						new SqlParameter("@LastUpdate", localGroup.LastUpdate));



		}

		public void DeleteDeviceLocalGroup(Guid id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalGroup",
						new SqlParameter("@Id", id));
		}

		public void DeleteDeviceLocalGroupsByDeviceId(int deviceId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalGroupsByDeviceId",
						new SqlParameter("@DeviceId", deviceId));
		}

		/// <summary>
		/// Each row becomes an object through GetInstanceByRow, which fills properties whose names
		/// match result columns, turns DBNull into null and converts int columns into enum
		/// properties. An empty result set gives an empty list.
		/// </summary>
		public List<Base.WindowsAgent.DeviceLocalUserMemberOf> GetDeviceLocalUserMemberOf(int deviceId)
		{
			var lst = new List<Base.WindowsAgent.DeviceLocalUserMemberOf>();
			var ds = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDeviceLocalUserMemberOf",
						new SqlParameter("@DeviceId", deviceId));

			foreach (DataRow row in ds.Tables[0].Rows)
			{
				lst.Add(DataHelper.GetInstanceByRow<Base.WindowsAgent.DeviceLocalUserMemberOf>(row));
			}

			return lst;
		}

		#endregion
		#region User Member Of

				public void AddDeviceLocalUserMemberOf(Base.WindowsAgent.DeviceLocalUserMemberOf memberOf)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDeviceLocalUserMemberOf",
						new SqlParameter("@DeviceId", memberOf.DeviceId),
						new SqlParameter("@UserSID", memberOf.UserSID),
						new SqlParameter("@UserName", memberOf.UserName),
						new SqlParameter("@GroupSID", memberOf.GroupSID),
						new SqlParameter("@GroupName", memberOf.GroupName),
						new SqlParameter("@LastUpdate", memberOf.LastUpdate));
		}

		public void UpdateDeviceLocalUserMemberOf(Base.WindowsAgent.DeviceLocalUserMemberOf memberOf)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDeviceLocalUserMemberOf",
						new SqlParameter("@Id", memberOf.Id),
						new SqlParameter("@DeviceId", memberOf.DeviceId),
						new SqlParameter("@UserSID", memberOf.UserSID),
						new SqlParameter("@UserName", memberOf.UserName),
						new SqlParameter("@GroupSID", memberOf.GroupSID),
						new SqlParameter("@GroupName", memberOf.GroupName),
						new SqlParameter("@LastUpdate", memberOf.LastUpdate));
		}

		public void DeleteDeviceLocalUserMemberOf(Guid id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalUserMemberOf",
						new SqlParameter("@Id", id));
		}

		public void DeleteDeviceLocalUserMemberOfByDeviceId(int deviceId)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteDeviceLocalUserMemberOfByDeviceId",
						new SqlParameter("@DeviceId", deviceId));
		}
		#endregion

		/// <summary>
		/// Runs two separate commands and returns the device's Id. The settings step must come
		/// first: its IF NOT EXISTS checks for any non-deleted device of the org, so after the
		/// device insert it would no longer copy anything.
		/// </summary>
		public int CreateDeviceForApiKey(Guid guid, int orgItemId)
		{
			// The default agent settings are cloned from the global rows of
			// WinAgentSettings (ItemId IS NULL AND Type <> 99).
			new SqlCommandBuilder()
			.AddObject(new { ItemId = orgItemId })
			.GetCommand(@"IF NOT EXISTS (SELECT Id FROM Device WHERE ItemId = @ItemId AND Deleted=0)
BEGIN
   INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
   SELECT  parents.Name, @ItemId, parents.Id, parents.Type
   FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
   LEFT JOIN WinAgentSettings settings  ON settings.ItemId = @ItemId AND settings.ParentId = parents.Id
   WHERE settings.Id IS NULL
END")
			.ExecuteNonQuery(ConnectionString);

			// Upserts by Guid and ItemId: a known device is undeleted, gets a fresh heartbeat and
			// has Name reset to the Guid text; otherwise a row is inserted and SCOPE_IDENTITY
			// supplies its Id. Keeping Name equal to the Guid marks the device as not yet fully
			// registered for ClearIncompleteRegistrationDevices.
			return new SqlCommandBuilder()
				.AddObject(new { Guid = guid, LastHeartbeat = DateTime.Now, ItemId = orgItemId, Name = guid.ToString() })
				.GetCommand(@"
DECLARE @DeviceId INT

SELECT @DeviceId = Id FROM Device WHERE [Guid] = @Guid AND ItemId = @ItemId
IF @DeviceId IS NOT NULL
BEGIN
    UPDATE Device SET Deleted = 0, LastHeartbeat = @LastHeartbeat, Name = @Name WHERE Id = @DeviceId
END
ELSE
BEGIN
    INSERT INTO Device ([Guid], LastHeartbeat, ItemId, Name) VALUES (@Guid, @LastHeartbeat, @ItemId, @Name)
    SET @DeviceId = SCOPE_IDENTITY()
END

SELECT @DeviceId")
				.ExecuteScalar<int>(ConnectionString);
		}

		/// <summary>
		/// Matches duplicates on DeviceId, GroupSID and UserSID and throws
		/// ERROR_USER_IN_GROUP_ALREADY_EXISTS instead of inserting.
		/// </summary>
		public void AddUserToLocalGroup(DeviceLocalUserMemberOfEntity entity)
		{
			using (var context = _dbContextFactory.Create())
			{
				// Check for existing entity to prevent unique key constraint violation
				var existingMemberOf = context.DeviceLocalUserMemberOf
					.Any(x => x.DeviceId == entity.DeviceId && 
							 x.GroupSID == entity.GroupSID && 
							 x.UserSID == entity.UserSID);

				if (existingMemberOf)
				{
					throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_USER_IN_GROUP_ALREADY_EXISTS);
				}

				context.DeviceLocalUserMemberOf.Add(entity);
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Matches the row through the group's and user's Id navigation properties rather than
		/// SIDs. No match is a no-op, while SingleOrDefault throws if more than one row matches.
		/// </summary>
		public void DeleteUserFromGroup(int deviceId, Guid groupId, Guid userId)
		{
			using (var context = _dbContextFactory.Create())
			{
				var entity = context.DeviceLocalUserMemberOf
					.SingleOrDefault(x => x.DeviceId == deviceId && x.DeviceLocalGroup.Id == groupId && x.DeviceLocalUser.Id == userId);

				if (entity != null)
				{
					context.DeviceLocalUserMemberOf.Remove(entity);
					context.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Selects devices whose Name still casts to their own Guid and whose last heartbeat is
		/// over seven days before the server's GETDATE. TRY_CAST yields NULL for any other name, so
		/// renamed devices never match. For example, a device named with its Guid and silent for
		/// ten days is removed, but one silent for three days is kept. Child rows in DeviceInfo,
		/// DeviceUsers and ApplicationsDevices are deleted before the Device rows.
		/// </summary>
		public void ClearIncompleteRegistrationDevices()
		{
			new SqlCommandBuilder().GetCommand(
@"
DECLARE @t TABLE(Id int, Guid uniqueidentifier);
INSERT INTO @t (Id,Guid) select Device.ID, Device.Guid from Device where Guid=TRY_CAST(Name as uniqueidentifier) AND LastHeartbeat < DATEADD(day, -7, GETDATE());
DELETE FROM DeviceInfo WHERE Id IN (SELECT Id from @t);
DELETE FROM DeviceUsers WHERE DeviceId IN (SELECT Id from @t);
-- ApplicationsDevices FK (FK_ApplicationsDevices_Device) has no ON DELETE CASCADE,
-- so its child rows must be removed before the parent Device row, otherwise the
-- DELETE FROM Device fails with a REFERENCE constraint violation.
DELETE FROM ApplicationsDevices WHERE DeviceId IN (SELECT Id from @t);
DELETE FROM Device WHERE Id IN (SELECT Id from @t);")
			.ExecuteNonQuery(ConnectionString);
		}
	}
}
