/*
 * Keeps the user accounts of a remote Active Directory, as reported by a Windows agent device, in
 * step with organization users in the panel, using stored remote-user rows as the meeting point.
 * An agent report enters through UpdateRemoteAdUsers, which upserts and prunes rows by UPN and
 * then copies attributes of imported, mapped rows into the panel. The opposite direction never
 * writes to AD here; it queues typed device commands that the agent runs later. Import, detach,
 * map and add operations move rows through two states, imported and mapped to a panel account id,
 * and mapping triggers a panel-to-AD sync. The organization's AD sync direction gates both sync
 * paths and the password push, and queuing a SyncAdUserCommand or SyncAdUserPasswordCommand first
 * removes listed commands of the same type for that remote user.
 */
using TalleRex.Core.Common.HostedSolution;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.RemoteAd;
using Newtonsoft.Json;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.WindowsAgent;


namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	/// <summary>
	/// Holds no state beyond its lazily resolved dependencies, so each call reads the device, the
	/// organization settings and the stored rows afresh.
	/// </summary>
	public class RemoteAdController : IRemoteAdController
	{
		#region Constructors

        /// <summary>
        /// Used for CheckAccess calls against the ItemID of a device or account before its data is
        /// read or changed.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        /// <summary>
        /// Supplies device records and the device command queue that carries all work meant for the
        /// remote AD.
        /// </summary>
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        /// <summary>
        /// Reads and writes panel users and organization settings, including the AD sync direction.
        /// </summary>
        private readonly Lazy<IOrganizationController> _organizationController;
        /// <summary>
        /// Opens, writes to and completes task log entries; several private helpers here start
        /// their own nested tasks through it.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;

        /// <summary>
        /// Only stores the Lazy wrappers, so no dependency is created until a method first touches
        /// its Value.
        /// </summary>
        public RemoteAdController(
            Lazy<SecurityContext> securityContext,
            Lazy<IWindowsAgentController> windowsAgentController,
            Lazy<IOrganizationController> organizationController,
            Lazy<ITaskManager> taskManager)
        {
            _securityContext = securityContext;
            _windowsAgentController = windowsAgentController;
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

		#endregion

        #region Get

        /// <summary>
        /// Returns one page of stored remote users for a device, or null when the device is not
        /// found; the access check runs only after the device lookup succeeds. Callers in this
        /// class pass startRow 0 and int.MaxValue rows to fetch every row, and they pass withInfo
        /// true where they go on to read the Info JSON.
        /// </summary>
        public RemoteAdUsersPaged GetRemoteAdUsersPaged(
            int deviceId,
            int? userId,
            bool? isImported,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            bool withInfo)
        {
            var device = _windowsAgentController.Value.GetDevice(deviceId, false);
            if (device == null)
            {
                return null;
            }

			_securityContext.Value.CheckAccess(device.ItemID);

            var result = new RemoteAdUsersPaged();

            using (var reader = RemoteAdDataProvider.GetAdUsersPaged(
                deviceId,
                userId,
                isImported,
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                withInfo))
            {
                // The provider returns two result sets: the first has one row whose column 0 is
                // the total match count, the second holds the page rows. Read must come before the
                // cast and NextResult before the list is built, or the count and the rows are
                // taken from the wrong set.
                reader.Read();
                result.Count = (int)reader[0];
                reader.NextResult();
                // Items is fully built here, before the using block disposes the reader.
                result.Items = ObjectUtils.CreateListFromDataReader<RemoteAdUser>(reader).ToArray();
                return result;
            }
        }

        public RemoteAdUser GetRemoteAdUser(
            int deviceId,
            int userId)
        {
            // Reuses the paged query filtered to one user id, fetching at most one row with Info,
            // and yields null when that user is not stored for the device.
            return GetRemoteAdUsersPaged(deviceId, userId, null, null, null, null, 0, 1, true).Items.FirstOrDefault();
        }

        #endregion

        #region Update

        /// <summary>
        /// Takes an agent's full list of remote users for a device. It upserts each user, deletes
        /// stored users absent from the list, then runs the AD-to-panel sync. The finally block
        /// completes the task on every path, including the early return for a device not marked as
        /// remote AD.
        /// </summary>
        public void UpdateRemoteAdUsers(
            int deviceId,
            List<OrganizationUser> users)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "UPDATE_REMOTE_AD_USERS");
            _taskManager.Value.WriteParameter("deviceId", deviceId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);

                _securityContext.Value.CheckAccess(device.ItemID);

                if (!device.IsRemoteAd)
                {
                    _taskManager.Value.WriteWarning(
                        string.Format("Device (ID:{0}) is not Remote AD Device. UpdateRemoteAdUsers stopped.", deviceId));
                    return;
                }

                _taskManager.Value.Write("Update users");
                foreach (var user in users)
                {
                    _taskManager.Value.Write("Update a user with the UPN: " + user.UserPrincipalName);

                    // The whole reported object is kept as JSON in the row's Info field;
                    // SyncFromRemoteAdToPanel and AddNewRemoteUsers later deserialize it back into
                    // OrganizationUser.
                    var info = JsonConvert.SerializeObject(user);

                    // Falls back to first and last name joined by a space when DisplayName is null
                    // or empty; if both names are missing too, the stored name is a single space.
                    var displayName = string.IsNullOrEmpty(user.DisplayName) ?
                        user.FirstName + " " + user.LastName : user.DisplayName;

                    // UPN is the key for both the upsert and the later deletion match, so users
                    // with a blank UPN are logged and not stored.
                    if (string.IsNullOrWhiteSpace(user.UserPrincipalName))
                    {
                        _taskManager.Value.WriteWarning("User with empty upn: " + displayName);
                        continue;
                    }

                    RemoteAdDataProvider.AddOrUpdateRemoteAdUser(deviceId, 
                        displayName, user.UserPrincipalName, info);
                }

                _taskManager.Value.Write("Delete old users");
                // Runs after the upserts and reads every stored row for the device; a row survives
                // only if some reported user has the same UPN ignoring case. Example: reported
                // Alice@d and bob@d against stored alice@d and carol@d deletes only carol@d. An
                // empty report deletes every stored row.
                var dbUsers = GetRemoteAdUsersPaged(deviceId, null, null, null, null, null, 0, int.MaxValue, false).Items.Where(
                    dbu => users.All(u => !string.Equals(u.UserPrincipalName, dbu.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))).ToArray();
                foreach (var dbUser in dbUsers)
                {
                    _taskManager.Value.Write(string.Format(
                        "Delete a user with the UPN: {0}, Id {1}", dbUser.UserPrincipalName, dbUser.Id));

                    // Imported or mapped rows are still deleted; these warnings only record in the
                    // log that the row had been imported or mapped.
                    if (dbUser.IsImported > 0)
                    {
                        _taskManager.Value.WriteWarning("User was imported.");
                    }
                    if (dbUser.MappedAccountId > 0)
                    {
                        _taskManager.Value.WriteWarning("User was mapped.");
                    }

                    RemoteAdDataProvider.DeleteRemoteAdUser(dbUser.Id);
                }

                // Reached only when no step above threw, since an exception goes to the catch and
                // is rethrown after logging.
                SyncFromRemoteAdToPanel(device);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Синхронизация пользователя из панели в удалённый AD
        /// </summary>
        /// 
        /// <param name="device">Device</param>
        /// <param name="localUser">Local user</param>
        /// <param name="remoteUserDb">Remote user from DB</param>
        /// <param name="remoteUserId">Remote user ID</param>
        private void SyncFromPanelToRemoteAd(DeviceInfo device, OrganizationUser localUser, RemoteAdUser remoteUserDb, int remoteUserId)
        {
            // Проверяем направление синхронизации
            var syncDirection = GetAdSyncDirection(device.ItemID);
            // Only AdAndPanelSync and PanelToAd allow pushing panel data to AD; any other
            // direction logs and returns without queuing anything.
            if (syncDirection != ADSyncDirection.AdAndPanelSync && syncDirection != ADSyncDirection.PanelToAd)
            {
                _taskManager.Value.Write(
                    $"Sync direction is {syncDirection}. SyncFromPanelToRemoteAd isn't needed.");
                return;
            }

            _taskManager.Value.Write("Sync users from Panel to remote AD");

            // Подчищаем старые неисполненные команды
            DeleteNotExecutedSyncCommands<SyncAdUserCommand>(device.ID, remoteUserId);

            // Replaces localUser.Manager with the helper's result for this device; this mutates
            // the caller's object, which is then sent whole as UserData.
            var manager = RemoteAdManagerHelper.GetManagerForRemoteAd(
                device.ID,
                localUser,
                this,
                _taskManager);
            localUser.Manager = manager;

            _taskManager.Value.Write("Add command to Sync Ad User");
            // UserPrincipalName comes from the stored remote row rather than localUser, so the
            // command addresses the existing AD account even when the panel UPN differs.
            var command = new SyncAdUserCommand
            {
                AccountId = localUser.AccountId,
                RemoteAdUserId = remoteUserId,
                UserPrincipalName = remoteUserDb.UserPrincipalName,
                UserData = localUser
            };

            // Queued, not executed here; the agent applies it later, and SyncFromRemoteAdToPanel
            // skips this remote user while such a SyncAdUserCommand stays in the device's command
            // list.
            _windowsAgentController.Value.AddDeviceCommand(device.ID, command, true);
        }

        /// <summary>
        /// Creates the panel user's counterpart in the remote AD by first storing an imported,
        /// mapped row and then queuing a CreateAdUserCommand that carries the password.
        /// </summary>
        public void CreateUserInRemoteAd(
            int itemId, 
            int accountId,
            int deviceId,
            string password)
        {
            try
            {
                var localUser = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);

                var localDomainName = localUser.UserPrincipalName.Contains("@") ?
                    localUser.UserPrincipalName.Split('@').First() :
                    localUser.UserPrincipalName.Split('\\').Last();

                var remoteDomainName = device.DeviceSettings.AdLogin.Contains("@") ?
                    device.DeviceSettings.AdLogin.Split('@').Last() :
                    device.DeviceSettings.AdLogin.Split('\\').First();

                // Changes the UPN on the local object only; that changed object is what is
                // serialized into the row and sent as UserData.
                localUser.UserPrincipalName = $"{localDomainName}@{remoteDomainName}";

                // Добавление пользователя в БД и маппинг
                var remoteUserId = RemoteAdDataProvider.AddOrUpdateRemoteAdUser(deviceId,
                    localUser.DisplayName, localUser.UserPrincipalName, JsonConvert.SerializeObject(localUser));

                // The row is marked imported and mapped before the agent has created the account,
                // so it already appears in imported-and-mapped queries.
                RemoteAdDataProvider.ImportRemoteAdUser(remoteUserId, true);
                RemoteAdDataProvider.MapRemoteAdUser(remoteUserId, accountId);

                // Формирование команды для удалённого AD
                var command = new CreateAdUserCommand
                {
                    AccountId = accountId,
                    RemoteAdUserId = remoteUserId,
                    UserPrincipalName = localUser.UserPrincipalName,
                    UserData = localUser,
                    Password = password
                };

                _taskManager.Value.Write("Sending CreateAdUserCommand command (" + localUser.UserPrincipalName + ");");
                _windowsAgentController.Value.AddDeviceCommand(deviceId, command, true);
            }
            catch (Exception ex)
            {
                // Failures reach the task log only through Write, not WriteError, and the method
                // returns normally, so callers are not told of failure.
                _taskManager.Value.Write($"CreateUserInRemoteAd({accountId}, {deviceId}) failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// Queues a DeleteAdUserCommand for every remote row mapped to the panel account, each on
        /// that row's own device, so a user linked on several devices yields one command per row.
        /// Returns quietly when the account is not a remote AD user; exceptions are logged and
        /// swallowed.
        /// </summary>
        public void DeleteUserFromRemoteAd(int accountId)
        {
            try
            {
                if (!_windowsAgentController.Value.IsRemoteAdUser(accountId))
                {
                    return;
                }

                var remoteUsers = ObjectUtils.CreateListFromDataReader<RemoteAdUser>(
                    RemoteAdDataProvider.GetOrgUserRemoteUsers(accountId));

                foreach (var remoteUser in remoteUsers)
                {
                    // Формирование команды для удалённого AD
                    var command = new DeleteAdUserCommand
                    {
                        AccountId = accountId,
                        RemoteAdUserId = remoteUser.Id,
                        UserPrincipalName = remoteUser.UserPrincipalName,
                    };

                    _windowsAgentController.Value.AddDeviceCommand(remoteUser.DeviceId, command, true);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.Write($"DeleteUserFromRemoteAd({accountId}) failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// Синхронизация пользователей из удалённого AD в панель
        /// </summary>
        /// <param name="device">Device</param>
        private void SyncFromRemoteAdToPanel(DeviceInfo device)
        {
            // Проверяем направление синхронизации
            var syncDirection = GetAdSyncDirection(device.ItemID);
            // Only AdAndPanelSync and AdToPanel allow copying AD data into the panel.
            if (syncDirection != ADSyncDirection.AdAndPanelSync && syncDirection != ADSyncDirection.AdToPanel)
            {
                _taskManager.Value.Write(
                    $"Sync direction is {syncDirection}. SyncFromRemoteAdToPanel isn't needed.");
                return;
            }

            _taskManager.Value.Write("Sync users from remote AD to Panel");

            // Reads imported rows with Info loaded and keeps those mapped to a panel account; this
            // list also serves as the lookup table for managers below.
            var remoteUsers = GetRemoteAdUsersPaged(device.ID, null, true, null, null, null, 0, int.MaxValue, true).Items.Where(u => u.MappedAccountId > 0).ToList();

            foreach (var dbUser in remoteUsers)
            {
                // Each user has its own try, so a failure is logged with WriteError and the loop
                // moves on to the next user.
                try
                {
                    _taskManager.Value.Write("Sync the mapped user with the UPN: " + dbUser.UserPrincipalName);

                    // A listed SyncAdUserCommand for this remote user means panel changes are
                    // still waiting to reach AD; copying the AD values now would overwrite them in
                    // the panel, so the user is skipped for this run.
                    var notExecutedCommandIds = GetNotExecutedSyncCommandIds<SyncAdUserCommand>(device.ID, dbUser.Id);
                    if (notExecutedCommandIds.Any())
                    {
                        _taskManager.Value.Write(
                            "Sync postponed because there are not-executed commands "
                            + string.Join(",", notExecutedCommandIds) + " for the user.");
                        continue;
                    }

                    // Проверяем учётную запись пользователя, к которой слинкована учётка для удалённого AD
                    var orgAccountInfo = _organizationController.Value.GetAccount(device.ItemID, dbUser.MappedAccountId, false);
                    // A mapping to a deleted panel account is removed through UnmapRemoteAdUsers,
                    // which opens its own task, repeats the access and membership checks and
                    // clears queued sync and password commands.
                    if (orgAccountInfo.AccountType == ExchangeAccountType.DeletedUser)
                    {
                        _taskManager.Value.Write(
                            $"Local user (Id: {dbUser.MappedAccountId}) is deleted. Unmapping...");

                        UnmapRemoteAdUsers(device.ID, dbUser.Id);
                        continue;
                    }


                    // Info is the JSON stored by UpdateRemoteAdUsers, so userData holds the
                    // AD-side values while localUser holds the panel's current ones.
                    var userData = (OrganizationUser)JsonConvert.DeserializeObject(dbUser.Info, typeof(OrganizationUser));
                    var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemID, dbUser.MappedAccountId);

                    // Ищем запись менеджера по UPN
                    var managerMappedRemoteUser = remoteUsers.FirstOrDefault(
                        u => u.UserPrincipalName.Equals(userData.Manager?.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase));

                    // managerMappedRemoteUser is the imported, mapped row whose UPN matches the AD
                    // manager's UPN ignoring case, or null when there is no manager or no such
                    // row. When every compared attribute and the manager match, no panel write is
                    // made.
                    if (IsEqualUsersAttributes(localUser, userData, managerMappedRemoteUser))
                    {
                        _taskManager.Value.Write($"Remote user (Id: {dbUser.Id}) equals local user (Id: {dbUser.MappedAccountId}).");
                        continue;
                    }

                    // Resolves the panel account to set as manager; when it returns null, an empty
                    // account name is passed to the settings call.
                    var manager = RemoteAdManagerHelper.GetManagerForPanel(device.ItemID,
                        userData, localUser,managerMappedRemoteUser,
                        _organizationController,
                        _taskManager);

                    _taskManager.Value.Write("Updating user general settings");
                    // AD-sourced fields come from userData; panel-only fields such as alternate
                    // email, locks, security level, VIP, location, two-factor and the other local
                    // flags keep their localUser values. The userData fields passed here are the
                    // same set IsEqualUsersAttributes compares, so a field added to one belongs in
                    // the other.
                    var returnCode = _organizationController.Value.SetUserGeneralSettings(
                        device.ItemID,
                        dbUser.MappedAccountId,
                        userData.DisplayName,
                        localUser.AlternateEmailAddress, //Disallow change password reset email - Alternate Email
                        string.Empty,
                        false,
                        userData.Disabled,
                        localUser.Locked,
                        localUser.ExcludedFromIUReport,
                        userData.FirstName,
                        userData.Initials,
                        userData.LastName,
                        userData.Address,
                        userData.City,
                        userData.State,
                        userData.Zip,
                        userData.Country,
                        userData.JobTitle,
                        userData.Company,
                        userData.Department,
                        userData.Office,
                        manager?.AccountName ?? string.Empty,
                        userData.BusinessPhone,
                        userData.Fax,
                        userData.HomePhone,
                        userData.MobilePhone,
                        userData.Pager,
                        userData.WebPage,
                        userData.Notes,
                        userData.ExternalEmail,
                        localUser.SubscriberNumber, //Subscriber Number
                        localUser.LevelId, //Security Level
                        localUser.IsVIP, //VIP
                        localUser.UserMustChangePassword,
                        userData.PasswordNeverExpires,
                        localUser.OrganizationLocationId,
                        localUser.TwoFactorProvider,
                        localUser.ExcludeFromMailchimpSync,//fromemailforpanelupdate
                        localUser.ScreenConnectAllowed,
                        localUser.DeviceProfileOverride,
                        localUser.AutoRenewPassword, 
                        localUser.SavePasswordToVault,
                        localUser.ExcludeFromUsersWithoutManagerReport);

                    // Negative codes become an exception so the per-user catch logs them as
                    // errors.
                    if (returnCode < 0)
                    {
                        throw new Exception($"SetUserGeneralSettings returned error code: {returnCode}");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
            }
        }
        
        
        /// <summary>
        /// Queues a password change for every remote row mapped to the panel account.
        /// GetOrgUserRemoteUsers performs the access check and throws for an unknown account; with
        /// no rows the method returns before the direction is read, and finally still completes the
        /// task.
        /// </summary>
        public void SyncPasswordFromPanelToRemoteAd(int itemId, int accountId, string newPassword)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "SYNC_PASSWORD_FROM_PANEL");
            _taskManager.Value.WriteParameter("itemId", itemId);
            _taskManager.Value.WriteParameter("accountId", accountId);

            try
            {
                var accounts = GetOrgUserRemoteUsers(itemId, accountId);

                if (!accounts.Any())
                {
                    return;
                }

                // Проверяем направление синхронизации
                var syncDirection = GetAdSyncDirection(itemId);
                // Password pushes follow the same direction rule as attribute pushes: only
                // AdAndPanelSync and PanelToAd.
                if (syncDirection != ADSyncDirection.AdAndPanelSync && syncDirection != ADSyncDirection.PanelToAd)
                {
                    _taskManager.Value.Write(
                        $"Sync direction is {syncDirection}. SyncPasswordFromPanelToRemoteAd isn't needed.");
                    return;
                }

                _taskManager.Value.Write($"Accounts to sync found: {accounts.Count}");
                foreach (var account in accounts)
                {
                    _taskManager.Value.Write(
                        $"Sync password for user {account.UserPrincipalName} (Id: {account.Id}");

                    // Подчищаем старые неисполненные команды
                    DeleteNotExecutedSyncCommands<SyncAdUserPasswordCommand>(account.DeviceId, account.Id);

                    _taskManager.Value.Write("Add command to Sync Ad User Password");
                    // Earlier queued password commands for this row were removed just above, so
                    // only the newest password stays queued. AccountId is the panel account and
                    // RemoteAdUserId is the stored row.
                    var command = new SyncAdUserPasswordCommand
                    {
                        AccountId = accountId,
                        RemoteAdUserId = account.Id,
                        UserPrincipalName = account.UserPrincipalName,
                        NewPassword = newPassword,
                    };

                    _windowsAgentController.Value.AddDeviceCommand(account.DeviceId, command, true);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Сравнение аттрибутов пользователей
        /// </summary>
        /// <param name="adUser"></param>
        /// <param name="remoteAdUser"></param>
        /// <param name="remoteManagerMappedUser"></param>
        /// <returns></returns>
        private bool IsEqualUsersAttributes(
            OrganizationUser adUser,
            OrganizationUser remoteAdUser,
            RemoteAdUser remoteManagerMappedUser)
        {
            // String attributes treat null as empty and compare ordinally and case-sensitively:
            // null against an empty string is equal, Smith against smith is not. The booleans
            // compare directly, and the manager check comes last, so it runs only when every other
            // attribute already matched.
            return (adUser.DisplayName ?? "") == (remoteAdUser.DisplayName ?? "") &&
                adUser.Disabled == remoteAdUser.Disabled &&
                (adUser.FirstName ?? "") == (remoteAdUser.FirstName ?? "") &&
                (adUser.Initials ?? "") == (remoteAdUser.Initials ?? "") &&
                (adUser.LastName ?? "") == (remoteAdUser.LastName ?? "") &&
                (adUser.Country ?? "") == (remoteAdUser.Country ?? "") &&
                (adUser.Zip ?? "") == (remoteAdUser.Zip ?? "") &&
                (adUser.State ?? "") == (remoteAdUser.State ?? "") &&
                (adUser.City ?? "") == (remoteAdUser.City ?? "") &&
                (adUser.Address ?? "") == (remoteAdUser.Address ?? "") &&
                (adUser.JobTitle ?? "") == (remoteAdUser.JobTitle ?? "") &&
                (adUser.Company ?? "") == (remoteAdUser.Company ?? "") &&
                (adUser.Department ?? "") == (remoteAdUser.Department ?? "") &&
                (adUser.Office ?? "") == (remoteAdUser.Office ?? "") &&
                (adUser.BusinessPhone ?? "") == (remoteAdUser.BusinessPhone ?? "") &&
                (adUser.HomePhone ?? "") == (remoteAdUser.HomePhone ?? "") &&
                (adUser.MobilePhone ?? "") == (remoteAdUser.MobilePhone ?? "") &&
                (adUser.Pager ?? "") == (remoteAdUser.Pager ?? "") &&
                (adUser.Fax ?? "") == (remoteAdUser.Fax ?? "") &&
                (adUser.WebPage ?? "") == (remoteAdUser.WebPage ?? "") &&
                (adUser.Notes ?? "") == (remoteAdUser.Notes ?? "") &&
                (adUser.ExternalEmail ?? "") == (remoteAdUser.ExternalEmail ?? "") &&
                adUser.PasswordNeverExpires == remoteAdUser.PasswordNeverExpires &&
                RemoteAdManagerHelper.IsManagersEqual(adUser, remoteAdUser, remoteManagerMappedUser, _taskManager);
        }

        /// <summary>
        /// Reads the direction from the organization general settings; when those settings come
        /// back null, AdAndPanelSync is used, enabling both directions.
        /// </summary>
        private ADSyncDirection GetAdSyncDirection(int itemId)
        {
            var organization = _organizationController.Value.GetOrganizationGeneralSettings(itemId);

            return organization?.AdSyncDirection ?? ADSyncDirection.AdAndPanelSync;
        }

        /// <summary>
        /// Sets the device's remote AD flag after the access check; errors are logged and rethrown,
        /// and the task is completed either way.
        /// </summary>
        public void SetDeviceRemoteAd(int deviceId, bool isEnabled)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "SET_DEVICE_REMOTE_AD");
            _taskManager.Value.WriteParameter("deviceId", deviceId);
            _taskManager.Value.WriteParameter("isEnabled", isEnabled);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);

                _securityContext.Value.CheckAccess(device.ItemID);

                RemoteAdDataProvider.SetDeviceRemoteAd(deviceId, isEnabled);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Marks chosen stored rows as imported. Only rows not yet imported are candidates, so ids
        /// that are unknown, belong to another device or are already imported are dropped apart
        /// from the count warning.
        /// </summary>
        public void ImportRemoteAdUsers(int deviceId, List<int> userIds)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "IMPORT_REMOTE_AD_USERS");
            _taskManager.Value.WriteParameter("deviceId", deviceId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);
                _securityContext.Value.CheckAccess(device.ItemID);

                _taskManager.Value.Write("Import users");
                _taskManager.Value.Write(string.Join(",", userIds.Select(i => i.ToString()).ToArray()));

                // Example: userIds 5, 7, 9 with row 7 already imported gives two rows and the
                // warning 3 != 2; a duplicate id also raises it, because the filter returns each
                // row only once.
                var usersForImport = GetRemoteAdUsersPaged(deviceId, null, false, null, null, null, 0, int.MaxValue, false).Items
                    .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

                if (userIds.Count != usersForImport.Length)
                {
                    _taskManager.Value.WriteWarning(
                        string.Format("userIds.Count({0}) != usersForImport.Length({1})", userIds.Count, usersForImport.Length));
                }

                foreach (var remoteUser in usersForImport)
                {
                    _taskManager.Value.Write(string.Format(
                        "Import a user with the UPN: {0}, Id {1}", remoteUser.UserPrincipalName, remoteUser.Id));

                    RemoteAdDataProvider.ImportRemoteAdUser(remoteUser.Id, true);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Reverses an import: only imported rows are candidates, a mapped one is unmapped first,
        /// then its imported flag is cleared.
        /// </summary>
        public void DetachRemoteAdUsers(int deviceId, List<int> userIds)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "DETACH_REMOTE_AD_USERS");
            _taskManager.Value.WriteParameter("deviceId", deviceId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);
                _securityContext.Value.CheckAccess(device.ItemID);

                _taskManager.Value.Write("Detach users");
                _taskManager.Value.Write(string.Join(",", userIds.Select(i => i.ToString()).ToArray()));

                var usersForDetach = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false).Items
                    .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

                if (userIds.Count != usersForDetach.Length)
                {
                    _taskManager.Value.WriteWarning(
                        string.Format("userIds.Count({0}) != usersForDetach.Length({1})", userIds.Count, usersForDetach.Length));
                }

                foreach (var remoteUser in usersForDetach)
                {
                    _taskManager.Value.Write(string.Format(
                        "Detach a user with the UPN: {0}, Id {1}", remoteUser.UserPrincipalName, remoteUser.Id));

                    if (remoteUser.MappedAccountId > 0)
                    {
                        _taskManager.Value.Write("Unmapping user");
                        // Passing null clears the mapping; the same call with an id sets it.
                        RemoteAdDataProvider.MapRemoteAdUser(remoteUser.Id, null);
                    }

                    RemoteAdDataProvider.ImportRemoteAdUser(remoteUser.Id, false);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Creates panel accounts for chosen imported rows that have no mapping yet and maps them
        /// to the new accounts; rows already mapped are logged and left alone.
        /// </summary>
        public void AddNewRemoteUsers(int deviceId, List<int> userIds, string domainName, int levelId)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "ADD_NEW_REMOTE_USERS");
            _taskManager.Value.WriteParameter("deviceId", deviceId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);
                _securityContext.Value.CheckAccess(device.ItemID);

                _taskManager.Value.Write("Add users");
                _taskManager.Value.Write(string.Join(",", userIds.Select(i => i.ToString()).ToArray()));

                // Info is loaded here because each new account is built from the row's stored
                // JSON.
                var usersForDetach = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, true).Items
                    .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

                if (userIds.Count != usersForDetach.Length)
                {
                    _taskManager.Value.WriteWarning(
                        string.Format("userIds.Count({0}) != usersForDetach.Length({1})", userIds.Count, usersForDetach.Length));
                }

                foreach (var remoteUser in usersForDetach)
                {
                    _taskManager.Value.Write(string.Format(
                        "Add a user with the UPN: {0}, Id {1}", remoteUser.UserPrincipalName, remoteUser.Id));

                    // MappedAccountId 0 means no panel account is linked; elsewhere a value above
                    // 0 is treated as mapped.
                    if (remoteUser.MappedAccountId == 0)
                    {
                        _taskManager.Value.Write("Adding user");

                        var userData = JsonConvert.DeserializeObject<OrganizationUser>(remoteUser.Info);
                        var userName = userData.AccountName; //Maybe will be changed by stored procedure
                        // The same generated password is passed to CreateUser and again to
                        // SetUserGeneralSettings below.
                        var newPassword = PasswordGenerator.GenerateRandomPassword(16, 3);

                        // userName starts as the AD account name and is passed by ref, so
                        // CreateUser can replace it.
                        var newUserId = _organizationController.Value.CreateUser(
                        device.ItemID,
                        userData.DisplayName, //Display name
                        userData.SamAccountName, //User logon name
                        domainName, //Domain name
                        newPassword, //Password
                        userData.SamAccountName, //User logon name
                        true, //Hosted organization 
                        false, //Disable business archiving
                        null,
                        ref userName, // Maybe will be changed by stored procedure
                        false,
                        null,
                        null,
                        default(int?),
                        userData.AlternateEmailAddress,
                        null,
                        true);

                        // A negative id aborts the whole batch through the outer catch, which
                        // rethrows; accounts created earlier in the loop stay created and mapped.
                        if (newUserId < 0)
                        {
                            throw new Exception($"CreateUser returned error code: {newUserId}");
                        }

                        // The mapping is stored before the email and settings steps, so a failure
                        // in those steps still leaves a mapped account.
                        RemoteAdDataProvider.MapRemoteAdUser(remoteUser.Id, newUserId);

                        // The password request goes to the primary address when it is set,
                        // otherwise to the alternate address; with neither, no email is sent.
                        if (!string.IsNullOrEmpty(userData.PrimaryEmailAddress) || !string.IsNullOrEmpty(userData.AlternateEmailAddress))
                        {
                            _organizationController.Value.SendUserPasswordRequestEmail(device.ItemID, newUserId, 
                                "User creation", !string.IsNullOrEmpty(userData.PrimaryEmailAddress) ?  userData.PrimaryEmailAddress : userData.AlternateEmailAddress, true);
                        }

                        // Failure here only becomes a warning, since the account already exists
                        // and is mapped. Unlike the AD-to-panel sync, locks, VIP, location and
                        // two-factor values come from the AD data, and the security level comes
                        // from levelId.
                        try
                        {
                            _organizationController.Value.SetUserGeneralSettings(
                                device.ItemID,
                                newUserId,
                                userData.DisplayName, //Display name
                                userData.AlternateEmailAddress, //Disallow change password reset email - Alternate Email
                                newPassword,
                                false,
                                userData.Disabled,
                                userData.Locked,
                                userData.ExcludedFromIUReport,
                                userData.FirstName,
                                userData.Initials,
                                userData.LastName,
                                userData.Address,
                                userData.City,
                                userData.State,
                                userData.Zip,
                                userData.Country,
                                userData.JobTitle,
                                userData.Company,
                                userData.Department,
                                userData.Office,
                                userData.Manager?.AccountName,
                                userData.BusinessPhone,
                                userData.Fax,
                                userData.HomePhone,
                                userData.MobilePhone,
                                userData.Pager,
                                userData.WebPage,
                                userData.Notes,
                                userData.ExternalEmail,
                                userData.SubscriberNumber, //Subscriber Number
                                levelId, //Security Level
                                userData.IsVIP, //VIP
                                userData.UserMustChangePassword,
                                userData.PasswordNeverExpires,
                                userData.OrganizationLocationId,
                                userData.TwoFactorProvider,
                                false, //fromemailforpanelupdate
                                userData.ScreenConnectAllowed,
                                userData.DeviceProfileOverride,
                                false,
                                false,
                                userData.ExcludeFromUsersWithoutManagerReport);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteWarning("Failed to SetUserGeneralSettings" + ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Links a stored remote row to a panel account and then queues a panel-to-AD sync, so on
        /// mapping the panel values are the ones pushed to AD.
        /// </summary>
        public void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "MAP_REMOTE_AD_USER");
            _taskManager.Value.WriteParameter("deviceId", deviceId);
            _taskManager.Value.WriteParameter("remoteUserId", remoteUserId);
            _taskManager.Value.WriteParameter("localUserId", localUserId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);

                _securityContext.Value.CheckAccess(device.ItemID);

                // Only imported rows of the device count, so a stored row that is not imported
                // fails with the same does-not-belong error.
                var remoteUser = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false).Items
                    .FirstOrDefault(u => u.Id == remoteUserId);

                if (remoteUser == null)
                {
                    throw new Exception($"Remote User {remoteUserId} does not belong to device {deviceId}.");
                }

                // The local user is looked up within the device's organization, and a null result
                // is reported as not belonging to it.
                var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemID, localUserId);
                if (localUser == null)
                {
                    throw new Exception($"Local User {localUserId} does not belong to Org ItemID {device.ItemID}.");
                }

                _taskManager.Value.Write("Map user");
                RemoteAdDataProvider.MapRemoteAdUser(remoteUserId, localUserId);
                // Runs after the mapping is stored; if the direction forbids panel-to-AD sync it
                // only logs.
                SyncFromPanelToRemoteAd(device, localUser, remoteUser, remoteUserId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Removes the link and clears queued sync and password commands for the row, so the agent
        /// does not apply panel data to an account that is no longer mapped.
        /// </summary>
        public void UnmapRemoteAdUsers(int deviceId, int remoteUserId)
        {
            _taskManager.Value.StartTask("REMOTE_AD", "UNMAP_REMOTE_AD_USER");
            _taskManager.Value.WriteParameter("deviceId", deviceId);
            _taskManager.Value.WriteParameter("remoteUserId", remoteUserId);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceId, false);

                _securityContext.Value.CheckAccess(device.ItemID);

                // Same membership check as in MapRemoteAdUsers: the id must be among the device's
                // imported rows.
                if (GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false).Items.All(u => u.Id != remoteUserId))
                {
                    throw new Exception($"Remote User {remoteUserId} does not belong to device {deviceId}.");
                }

                _taskManager.Value.Write("Unmap user");
                RemoteAdDataProvider.MapRemoteAdUser(remoteUserId, null);

                // Подчищаем старые неисполненные команды
                DeleteNotExecutedSyncCommands<SyncAdUserCommand>(deviceId, remoteUserId);

                // Both command types are cleared because either one carries panel data for this
                // remote user.
                DeleteNotExecutedSyncCommands<SyncAdUserPasswordCommand>(deviceId, remoteUserId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally { _taskManager.Value.CompleteTask(); }
        }

        /// <summary>
        /// Opens and completes its own task around the deletions; a failed delete is logged and the
        /// remaining ids are still tried.
        /// </summary>
        private void DeleteNotExecutedSyncCommands<T>(int deviceId, int remoteUserId)
           where T : IAdSyncCommand
        {
            _taskManager.Value.StartTask("REMOTE_AD", "DELETE_NOT_EXECUTED_SYNC_COMMANDS");

            var notExecutedCommandIds = 
                GetNotExecutedSyncCommandIds<T>(deviceId, remoteUserId);

            foreach (var commandId in notExecutedCommandIds)
            {
                try
                {
                    _windowsAgentController.Value.DeleteDeviceCommand(commandId);
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, $"Error deleting command {commandId}");
                }
            }

            _taskManager.Value.CompleteTask();
        }

        /// <summary>
        /// Возвращает ID старых команд синхронизации из панели в AD
        /// </summary>
        /// <typeparam name="T">Тип комманды; Create|Update|SetPassword</typeparam>
        /// <param name="deviceId">Device ID</param>
        /// <param name="remoteUserId">Remote User ID</param>
        /// <returns>Command IDs</returns>
        private List<int> GetNotExecutedSyncCommandIds<T>(
            int deviceId,
            int remoteUserId)
           where T : IAdSyncCommand
        {
            _taskManager.Value.StartTask("REMOTE_AD", "GET_NOT_EXECUTED_SYNC_COMMANDS");

            var result = new List<int>();
            // Matches commands whose CommandType equals typeof(T).ToString(), the
            // namespace-qualified type name, among every command GetDeviceCommandsByDeviceId
            // returns for the device.
            var commands = _windowsAgentController.Value.GetDeviceCommandsByDeviceId(deviceId)
                  .Where(dc => dc.CommandType == typeof(T).ToString());

            foreach (var command in commands)
            {
                try
                {
                    // Each match is deserialized as T to read RemoteAdUserId; content that fails
                    // to parse is logged and skipped rather than counted.
                    var commandData = JsonConvert.DeserializeObject<T>(command.SerializedContent);

                    if (commandData.RemoteAdUserId == remoteUserId)
                    {
                        result.Add(command.ID);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, $"Error checking command {command.ID}");
                }
            }

            _taskManager.Value.CompleteTask();

            return result;
        }

        /// <summary>
        /// Returns the remote rows mapped to a panel account on any device. The account must be
        /// found under itemId, else ArgumentException, and the access check uses the account's own
        /// ItemId.
        /// </summary>
        public List<RemoteAdUser> GetOrgUserRemoteUsers(
            int itemId, 
            int orgUserId)
        {
            var user = _organizationController.Value.GetAccount(itemId, orgUserId, true);

            if (user == null)
            {
                throw new ArgumentException("Incorrect UserId or ItemId");
            }
            _securityContext.Value.CheckAccess(user.ItemId);

            return ObjectUtils.CreateListFromDataReader<RemoteAdUser>(RemoteAdDataProvider.GetOrgUserRemoteUsers(orgUserId));
        }

        /// <summary>
        /// Lists every device of the organization whose AdSyncEnabled column equals 1, asking for
        /// all rows from row 0.
        /// </summary>
        public List<DeviceInfo> GetAdSyncEnabledDevices(
            int itemId)
        {
            return _windowsAgentController.Value.GetDevicesPaged(
                itemId,
                "AdSyncEnabled",
                "1",
                "",
                0,
                int.MaxValue,
                false,
                -1,
                null).Items.ToList();
        }

        #endregion
	}
}
