/*
 * Reads and changes a device's local users and groups as the data provider stores them, and
 * reconciles that store with the lists a Windows agent reports. The read methods check device
 * access, either directly by device id or after loading the record to learn its device, and run
 * inside a named task that turns failures into task errors. The command methods queue a command
 * for the device through AddDeviceCommand and then update or delete the stored record to match.
 * SetLocalUsersInfo syncs users, then groups, then group memberships, matching by SID; the user
 * sync also adds AzureAD placeholder rows with SID "-" and sets an organization account type taken
 * from the item's exchange accounts.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// Provides access to Windows agent service.
/// </summary>
public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>
    /// Access is checked before the lookup, so the name is read only once CheckDeviceAccess
    /// returns.
    /// </summary>
    public string GetUniqueDeviceName(int deviceId)
    {
        _securityContext.CheckDeviceAccess(deviceId);
        return _windowsAgentDataProvider.GetUniqueDeviceName(deviceId);
    }

    #region Device Users

    /// <summary>
    /// The filter, sort and paging arguments go to the data provider unchanged. The access check
    /// runs before the task starts, so a failure there is not passed to WriteError under this task.
    /// </summary>
    public DeviceLocalUsersPaged GetDeviceLocalUsers(int deviceId,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        _securityContext.CheckDeviceAccess(deviceId);

        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_USERS"))
        {
            // This empty value never reaches the caller, because a failed provider call is
            // rethrown by the catch below.
            var localUsers = new DeviceLocalUsersPaged();

            try
            {
                localUsers = _windowsAgentDataProvider.GetDeviceLocalUsers(deviceId,
                    filterColumn, filterValue, sortColumn, startRow, maximumRows);
            }
            catch (Exception ex)
            {
                // The exception returned by WriteError is the one thrown, so callers see whatever
                // the task manager hands back rather than ex itself.
                throw _taskManager.WriteError(ex);
            }

            return localUsers;
        }
    }
    #endregion

    #region Device groups

    /// <summary>
    /// Same flow as GetDeviceLocalUsers, but reads groups through GetDeviceLocalGroupsPaged.
    /// </summary>
    public DeviceLocalGroupsPaged GetDeviceLocalGroups(int deviceId,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        _securityContext.CheckDeviceAccess(deviceId);

        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_GROUPS"))
        {
            var localGroups = new DeviceLocalGroupsPaged();

            try
            {
                localGroups = _windowsAgentDataProvider.GetDeviceLocalGroupsPaged(deviceId,
                    filterColumn, filterValue, sortColumn, startRow, maximumRows);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return localGroups;
        }
    }
    #endregion
    #region Device Local users & local groups

    /// <summary>
    /// The device is unknown until the record is loaded, so access is checked after the read. An
    /// unknown id returns null and makes no access check.
    /// </summary>
    public DeviceLocalUser GetDeviceLocalUser(Guid id)
    {
        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_USER"))
        {
            DeviceLocalUser localUser = null;
            try
            {
                localUser = _windowsAgentDataProvider.GetDeviceLocalUser(id);
                if (localUser != null)
                {
                    _securityContext.CheckDeviceAccess(localUser.DeviceId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return localUser;
        }
    }

    /// <summary>
    /// Same pattern as GetDeviceLocalUser: load by Guid, then check access to the group's device;
    /// an unknown id returns null.
    /// </summary>
    public DeviceLocalGroup GetDeviceLocalGroup(Guid id)
    {
        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_GROUP"))
        {
            DeviceLocalGroup localGroup = null;
            try
            {
                localGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(id);
                if (localGroup != null)
                {
                    _securityContext.CheckDeviceAccess(localGroup.DeviceId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return localGroup;
        }
    }

    /// <summary>
    /// Memberships are looked up by the user's device, SID and name rather than by its Guid. An
    /// unknown user id yields an empty list.
    /// </summary>
    public List<DeviceLocalGroup> GetDeviceLocalGroupsForUser(Guid localUserId)
    {
        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_GROUPS_FOR_USER"))
        {
            var localGroups = new List<DeviceLocalGroup>();
            try
            {
                var localUser = _windowsAgentDataProvider.GetDeviceLocalUser(localUserId);
                if (localUser != null)
                {
                    _securityContext.CheckDeviceAccess(localUser.DeviceId);
                }

                // Groups are fetched only for an existing user whose device access has already
                // been checked above.
                if (localUser != null)
                {
                    localGroups = _windowsAgentDataProvider.GetDeviceLocalGroupsForUser(
                        localUser.DeviceId, localUser.SID, localUser.Name
                    );
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return localGroups;
        }
    }

    /// <summary>
    /// The mirror of GetDeviceLocalGroupsForUser: members are found by the group's device, SID and
    /// name, and an unknown group id yields an empty array.
    /// </summary>
    public DeviceLocalUser[] GetDeviceUsersForLocalGroup(Guid localGroupId)
    {
        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_USERS_FOR_GROUP"))
        {
            DeviceLocalUser[] localUsers = Array.Empty<DeviceLocalUser>();
            try
            {
                var localGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(localGroupId);
                if (localGroup != null)
                {
                    _securityContext.CheckDeviceAccess(localGroup.DeviceId);

                    localUsers = _windowsAgentDataProvider.GetDeviceUsersForLocalGroup(localGroup.DeviceId,
                        localGroup.SID, localGroup.Name);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return localUsers;
        }
    }

    /// <summary>
    /// Access here is checked by item id, not by device, and the item id is passed to the task as
    /// well.
    /// </summary>
    public List<DeviceLocalGroupWithUser> GetDeviceLocalGroupsForUserByItemId(int itemId)
    {
        _securityContext.CheckAccess(itemId);

        using (_taskManager.StartTask("DEVICE", "GET_LOCAL_GROUPS_FOR_USER_BY_ITEM_ID", itemId))
        {
            var groups = new List<DeviceLocalGroupWithUser>();
            try
            {
                groups = _windowsAgentDataProvider.GetDeviceLocalGroupsForUserByItemId(itemId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            return groups;
        }
    }


    /// <summary>
    /// A null report changes nothing. The three syncs run in a fixed order, and a failure in one
    /// stops the later ones. Each sync writes its own error under its own task before rethrowing,
    /// so one failure is written twice: once there and once here.
    /// </summary>
    public void SetLocalUsersInfo(int deviceId, LocalUsersInfo localUsersInfo)
    {
        try
        {
            if (localUsersInfo == null)
            {
                return;
            }

            SyncLocalUsers(deviceId, localUsersInfo.Users);
            SyncLocalGroups(deviceId, localUsersInfo.Groups);
            SyncLocalMemberOfGroups(deviceId, localUsersInfo.MembersOfGroups);
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SET_LOCAL_USERS_AND_GROUPS", deviceId))
            {
                _taskManager.WriteError(ex);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }
    }

    /// <summary>
    /// An unknown id does nothing and raises no error. The command identifies the account by both
    /// name and SID taken from the stored record.
    /// </summary>
    public void DeleteLocalUserCommand(Guid localUserId)
    {
        using (_taskManager.StartTask("DEVICE", "DELETE_LOCAL_USER_COMMAND"))
        {
            try
            {
                var deviceLocalUser = _windowsAgentDataProvider.GetDeviceLocalUser(localUserId);
                if (deviceLocalUser != null)
                {
                    _securityContext.CheckDeviceAccess(deviceLocalUser.DeviceId);

                    var command = new DeleteLocalUserCommand
                    {
                        Name = deviceLocalUser.Name,
                        SID = deviceLocalUser.SID
                    };

                    AddDeviceCommand(deviceLocalUser.DeviceId, command, true);

                    // The stored row is removed as soon as the command is queued, without waiting
                    // for the agent. If a later agent report still lists this SID, SyncLocalUsers
                    // adds the user back as a new row.
                    _windowsAgentDataProvider.DeleteDeviceLocalUser(deviceLocalUser.Id);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Name and SID in the command come from the stored record, not from the input, so only the six
    /// editable fields can change. A null argument fails inside the try and is written and
    /// rethrown.
    /// </summary>
    public void UpdateLocalUserCommand(DeviceLocalUserToUpdate deviceLocalUserToUpdate)
    {
        using (_taskManager.StartTask("DEVICE", "UPDATE_LOCAL_USER_COMMAND"))
        {
            try
            {
                var deviceLocalUser = _windowsAgentDataProvider.GetDeviceLocalUser(deviceLocalUserToUpdate.Id);
                if (deviceLocalUser != null)
                {
                    _securityContext.CheckDeviceAccess(deviceLocalUser.DeviceId);

                    var command = new UpdateLocalUserCommand
                    {
                        Name = deviceLocalUser.Name,
                        SID = deviceLocalUser.SID,
                        FullName = deviceLocalUserToUpdate.FullName,
                        Description = deviceLocalUserToUpdate.Description,
                        PasswordChangeable = deviceLocalUserToUpdate.PasswordChangeable,
                        PasswordExpired = deviceLocalUserToUpdate.PasswordExpired,
                        Disabled = deviceLocalUserToUpdate.Disabled,
                        PasswordExpires = deviceLocalUserToUpdate.PasswordExpires
                    };

                    AddDeviceCommand(deviceLocalUser.DeviceId, command, true);

                    // The same six values sent to the agent are copied onto the stored record, so
                    // the store reflects the change before the agent reports back.
                    deviceLocalUser.FullName = deviceLocalUserToUpdate.FullName;
                    deviceLocalUser.Description = deviceLocalUserToUpdate.Description;
                    deviceLocalUser.PasswordChangeable = deviceLocalUserToUpdate.PasswordChangeable;
                    deviceLocalUser.PasswordExpired = deviceLocalUserToUpdate.PasswordExpired;
                    deviceLocalUser.Disabled = deviceLocalUserToUpdate.Disabled;
                    deviceLocalUser.PasswordExpires = deviceLocalUserToUpdate.PasswordExpires;
                    deviceLocalUser.LastUpdate = DateTime.Now;
                    _windowsAgentDataProvider.UpdateDeviceLocalUser(deviceLocalUser);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// The new password goes only into the queued command; nothing about it is written to the
    /// stored record except the time it was set.
    /// </summary>
    public void ResetPasswordLocalUserCommand(Guid localUserId, string newPassword)
    {
        using (_taskManager.StartTask("DEVICE", "RESET_PASSWORD_LOCAL_USER_COMMAND"))
        {
            try
            {
                var deviceLocalUser = _windowsAgentDataProvider.GetDeviceLocalUser(localUserId);
                if (deviceLocalUser != null)
                {
                    _securityContext.CheckDeviceAccess(deviceLocalUser.DeviceId);

                    var command = new ResetPasswordLocalUserCommand
                    {
                        Name = deviceLocalUser.Name,
                        SID = deviceLocalUser.SID,
                        NewPassword = newPassword
                    };

                    AddDeviceCommand(deviceLocalUser.DeviceId, command, true);

                    // LastPasswordSet is stored in UTC while LastUpdate uses local time, so the
                    // two are not directly comparable.
                    deviceLocalUser.LastPasswordSet = DateTime.UtcNow;
                    deviceLocalUser.LastUpdate = DateTime.Now;
                    _windowsAgentDataProvider.UpdateDeviceLocalUser(deviceLocalUser);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// A null list means nothing was reported and leaves the store untouched. An empty list with
    /// stored users goes on to delete every stored user except the "-" placeholders. If both are
    /// empty, it returns before creating a database context.
    /// </summary>
    private void SyncLocalUsers(int deviceId, LocalUsersInfo_User[] users)
    {
        try
        {
            if (users == null)
            {
                return;
            }

            // This snapshot is taken before the placeholders below are added, so placeholders
            // created in this run are not in it.
            var currentUsers = _windowsAgentDataProvider.GetDeviceLocalUsers(deviceId).Items;
            if ((users.Length == 0) && (currentUsers.Count == 0))
            {
                return;
            }

            // The context is used only for reads (DeviceUsers, Device, ExchangeAccounts); every
            // write goes through the data provider.
            var db = _dbContextFactory.Create();

            // build an online AAD local accounts
            var onlineAzureAdLocalAccounts = db.DeviceUsers
                .Where(x => x.DeviceId == deviceId && x.Name.StartsWith("AzureAD\\"))
                .Select(x => x.Name)
                .Distinct()
                .ToArray();
            foreach (var adLocalAccountName in onlineAzureAdLocalAccounts)
            {
                var localAccountName = adLocalAccountName.Split('\\').Last();
                if (currentUsers.Any(x => x.SID == "-" && x.Name == localAccountName))
                {
                    continue;
                }

                // SID "-" marks a row that did not come from the agent report. Such rows are left
                // out of the SID matching and of the deletion loop below, so this method never
                // removes them.
                var deviceLocalUser = new DeviceLocalUser
                {
                    AccountType = 0,
                    DeviceId = deviceId,
                    LastUpdate = DateTime.Now,
                    Caption = adLocalAccountName,
                    Name = localAccountName,
                    Disabled = false,
                    Domain = "AzureAD",
                    FullName = localAccountName,
                    Lockout = false,
                    PasswordChangeable = false,
                    PasswordExpires = false,
                    PasswordRequired = false,
                    PasswordExpired = false,
                    LocalAccount = false,
                    SID = "-"
                };

                _windowsAgentDataProvider.AddDeviceLocalUser(deviceLocalUser);
            }

            // Placeholders are excluded here, so only agent-reported rows take part in the new,
            // existing and deleted split.
            var currentUsersSidsNotEmpty = currentUsers.Where(x => x.SID != "-").Select(x => x.SID).ToList();

            var newUsers = users.Where(n => !currentUsersSidsNotEmpty.Contains(n.SID)).ToList();
            var existingUsers = users.Where(n => currentUsersSidsNotEmpty.Contains(n.SID)).ToList();
            // The organization accounts are loaded only if at least one reported user can be
            // matched. Otherwise the device is not read, organizationUsers stays empty, and every
            // user gets account type 0. A missing device has the same effect.
            var canMatchOrganizationUser = (newUsers.Concat(existingUsers)).Any(CanMatchOrganizationUser);
            var device = canMatchOrganizationUser ? db.Device.Find(deviceId) : null;
            var organizationUsers = Array.Empty<ExchangeAccountsDecryptedEntity>();
            if (device != null)
            {
                // The query runs inside db.OpenCryptoKey and selects only the principal name and
                // account type of exchange accounts whose ItemID equals the device's ItemID. These
                // are then copied into ExchangeAccountsDecryptedEntity objects for matching.
                organizationUsers = db.OpenCryptoKey(
                    () => db.ExchangeAccounts
                        .Where(x => x.ItemID == device.ItemID)
                        .Select(x => new
                        {
                            x.UserPrincipalName,
                            x.AccountType
                        }
                        )
                        .ToArray()
                    )
                    .Select(
                        x => new ExchangeAccountsDecryptedEntity
                        {
                            UserPrincipalName = x.UserPrincipalName,
                            AccountType = x.AccountType
                        }
                    ).ToArray();
            }

            foreach (var n in newUsers)
            {
                // The constructor copies the reported fields, and the initializer then sets the
                // device, timestamp and organization account type.
                var deviceLocalUser = new DeviceLocalUser(n)
                {
                    DeviceId = deviceId,
                    LastUpdate = DateTime.Now,
                    OrgAccountType = GetLocalUserAccountType(organizationUsers, n)
                };
                _windowsAgentDataProvider.AddDeviceLocalUser(deviceLocalUser);
            }

            foreach (var n in existingUsers)
            {
                // The first stored row with this SID is used. The row is rewritten under the same
                // Id only when Equals reports a difference, so LastUpdate changes only for users
                // whose reported data changed.
                var user = currentUsers.First(x => x.SID == n.SID);
                if (!user.Equals(n))
                {
                    var deviceLocalUser = new DeviceLocalUser(n)
                    {
                        Id = user.Id,
                        DeviceId = deviceId,
                        LastUpdate = DateTime.Now,
                        OrgAccountType = GetLocalUserAccountType(organizationUsers, n)
                    };
                    _windowsAgentDataProvider.UpdateDeviceLocalUser(deviceLocalUser);
                }
            }

            // Stored users whose SID is no longer reported are deleted, placeholders excepted.
            // ToList fixes the set before any deletion runs.
            foreach (var deviceLocalUser in currentUsers.Where(x => x.SID != "-" && !users.Any(n => n.SID == x.SID)).ToList())
            {
                _windowsAgentDataProvider.DeleteDeviceLocalUser(deviceLocalUser.Id);
            }
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SYNC_LOCAL_USERS", deviceId))
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    private int GetLocalUserAccountType(ExchangeAccountsDecryptedEntity[] organizationUsers, LocalUsersInfo_User localUser)
    {
        if (!CanMatchOrganizationUser(localUser))
        {
            return 0;
        }

        return organizationUsers.FirstOrDefault(u => !string.IsNullOrEmpty(u.UserPrincipalName) && u.UserPrincipalName.Equals(localUser.FullName, StringComparison.InvariantCultureIgnoreCase))?.AccountType
               ?? 0;
    }

    /// <summary>
    /// Used both for the one-time lookup decision and for each user, so a user that fails here is
    /// never looked up.
    /// </summary>
    private static bool CanMatchOrganizationUser(LocalUsersInfo_User localUser)
    {
        return localUser.Loaded && !string.IsNullOrEmpty(localUser.FullName);
    }

    /// <summary>
    /// Follows the same null, empty and SID-based split as SyncLocalUsers but adds no placeholders.
    /// Both "-" and "S-1-0-0" are left out of matching and deletion, so a reported group with one
    /// of those SIDs is added as new each time it is reported.
    /// </summary>
    private void SyncLocalGroups(int deviceId, LocalUsersInfo_Group[] groups)
    {
        try
        {
            if (groups == null)
            {
                return;
            }

            // Unlike the user list, the provider returns groups here as an array, not a paged
            // result.
            var currentGroups = _windowsAgentDataProvider.GetDeviceLocalGroups(deviceId);
            if (groups.Length == 0 && currentGroups.Length == 0)
            {
                return;
            }

            // determine new, updated and deleted groups
            var currentGroupsSidsNotEmpty = currentGroups.Where(x => x.SID != "-" && x.SID != "S-1-0-0").Select(x => x.SID).ToList();

            var newGroups = groups.Where(n => !currentGroupsSidsNotEmpty.Contains(n.SID)).ToList();
            var existingGroups = groups.Where(n => currentGroupsSidsNotEmpty.Contains(n.SID)).ToList();

            foreach (var n in newGroups)
            {
                var group = new DeviceLocalGroup(n)
                {
                    DeviceId = deviceId,
                    LastUpdate = DateTime.Now
                };
                _windowsAgentDataProvider.AddDeviceLocalGroup(group);
            }

            foreach (var n in existingGroups)
            {
                // The first stored group with the matching SID is used, and it is rewritten under
                // its own Id only when Equals finds a difference.
                var group = currentGroups.First(x => x.SID == n.SID);
                if (!group.Equals(n))
                {
                    var group2 = new DeviceLocalGroup(n)
                    {
                        Id = group.Id,
                        DeviceId = deviceId,
                        LastUpdate = DateTime.Now
                    };
                    _windowsAgentDataProvider.UpdateDeviceLocalGroup(group2);
                }
            }

            // Stored groups missing from the report are deleted, except those with the two
            // excluded SIDs.
            foreach (var group in currentGroups.Where(x => x.SID != "-" && x.SID != "S-1-0-0" && !groups.Any(n => n.SID == x.SID)).ToList())
            {
                _windowsAgentDataProvider.DeleteDeviceLocalGroup(group.Id);
            }
        }
        catch (Exception ex)
        {
            // The error is written under a sync-specific task and then rethrown to
            // SetLocalUsersInfo, which writes it again under its own task.
            using (_taskManager.StartTask("WINDOWS_AGENT", "SYNC_LOCAL_GROUPS", deviceId))
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }
#endregion Device Local users & local groups
}
