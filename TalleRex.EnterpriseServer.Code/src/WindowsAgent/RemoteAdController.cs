/*
 * Keeps a server-side list of users that a Windows agent device reports from a remote Active
 * Directory, and links those users to panel accounts. Operators can import, detach, map and unmap
 * them, and the class queues create, delete, attribute-sync and password-sync commands for the
 * device to carry out. Most write operations open a task on _taskManager, check access to the
 * device's organization, act through RemoteAdDataProvider, and log then rethrow any failure. The
 * organization's AD sync direction decides which way attributes flow. Panel data goes out as
 * SyncAdUserCommand, and agent updates come back through SetUserGeneralSettings.
 * GetRemoteAdUsersPaged is the shared read path, and most other methods filter its result in
 * memory.
 */
using System.Data;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public class RemoteAdController : IRemoteAdController
{
    /// <summary>
    /// Controllers wrapped in Defer are reached through .Value only where they are used, not in the
    /// constructor.
    /// </summary>
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly SecurityContext _securityContext;
    private readonly ITaskManager _taskManager;
    private readonly IDbContextFactory _dbContextFactory;
    /// <summary>
    /// Owns the stored remote AD user rows: upsert, delete, import flag, mapping to a panel
    /// account, and the paged query.
    /// </summary>
    private readonly RemoteAdDataProvider _remoteAdDataProvider;
    private readonly Defer<IWindowsAgentController> _windowsAgentController;

    public RemoteAdController(SecurityContext securityContext,
        Defer<IWindowsAgentController> windowsAgentController, Defer<IOrganizationController> organizationController,
        ITaskManager taskManager, IDbContextFactory dbContextFactory, RemoteAdDataProvider remoteAdDataProvider)
    {
        _securityContext = securityContext;
        _windowsAgentController = windowsAgentController;
        _organizationController = organizationController;
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _remoteAdDataProvider = remoteAdDataProvider;
    }

    /// <summary>
    /// Returns one page of a device's stored remote AD users plus the total count, after checking
    /// that the caller may access the device's organization. A null userId or isImported means no
    /// filter on that column. withInfo is passed straight to the data provider. Returns null when
    /// the device is not found.
    /// </summary>
    public RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, int? userId, bool? isImported, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
    {
        var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

        if (device == null) return null;

        _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

        RemoteAdUsersPaged result = new();
        using (var reader =
               _remoteAdDataProvider.GetAdUsersPaged(deviceId, userId, isImported, filterColumn, filterValue,
                   sortColumn, startRow, maximumRows, withInfo))
        {
            // The provider's reader holds two result sets, read in this order: the first holds a
            // single row with the total count in column 0, and the second holds the user rows for
            // the requested page.
            reader.Read();
            result.Count = (int)reader[0];
            // Moves to the row set before the list is built. Without this step, the count row
            // would be mapped as a RemoteAdUser.
            reader.NextResult();
            result.Items = ObjectUtils.CreateListFromDataReader<RemoteAdUser>(reader).ToArray();
            return result;
        }
    }

    /// <summary>
    /// Uses the paged query as a single-row lookup: userId filters to one user, and maximumRows 1
    /// with withInfo true returns it with its info. Returns null when no row matches.
    /// </summary>
    public RemoteAdUser GetRemoteAdUser(int deviceId, int userId)
    {
        return GetRemoteAdUsersPaged(deviceId, userId, null, null, null, null, 0, 1, true).Items
            .FirstOrDefault();
    }

    /// <summary>
    /// Replaces the stored user list of a remote AD device with the list the agent reported. Each
    /// reported user is upserted, stored users that are no longer reported are deleted, and mapped
    /// users are then pushed into the panel when the sync direction allows. Stops with only a
    /// warning when the device is not flagged as Remote AD.
    /// </summary>
    public void UpdateRemoteAdUsers(int deviceId, List<OrganizationUser> users)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "UPDATE_REMOTE_AD_USERS");
        _taskManager.WriteParameter("deviceId", deviceId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // IsRemoteAd is compared with true, so both null and false stop the update before any
            // rows are touched.
            if (device.IsRemoteAd != true)
            {
                _taskManager.WriteWarning(
                    $"Device (ID:{deviceId}) is not Remote AD Device. UpdateRemoteAdUsers stopped.");
                return;
            }

            _taskManager.Write("Update users");

            foreach (var user in users)
            {
                _taskManager.Write("Update a user with the UPN: " + user.UserPrincipalName);

                // The whole reported object is stored as JSON in the info column.
                // ImportRemoteAdUsers, AddNewRemoteUsers and SyncFromRemoteAdToPanel later
                // deserialize it back into an OrganizationUser.
                var info = JsonConvert.SerializeObject(user);

                // Falls back to first and last name joined by a space. For example, FirstName
                // "Ann" and LastName "Lee" with no DisplayName give "Ann Lee".
                var displayName = string.IsNullOrEmpty(user.DisplayName)
                    ? user.FirstName + " " + user.LastName
                    : user.DisplayName;

                // The UPN is the key used to match users, so a user without one is skipped rather
                // than stored.
                if (string.IsNullOrWhiteSpace(user.UserPrincipalName))
                {
                    _taskManager.WriteWarning("User with empty upn: " + displayName);
                    continue;
                }

                _remoteAdDataProvider.AddOrUpdateRemoteAdUser(deviceId, displayName, user.UserPrincipalName, info);
            }

            _taskManager.Write("Delete old users");

            // Deletes every stored user whose UPN matches no reported user, compared
            // case-insensitively. For example, reported A and B against stored A, B and C deletes
            // only C. ToArray fixes the list before any delete runs.
            foreach (var dbUser in GetRemoteAdUsersPaged(deviceId, null, null, null, null, null, 0,
                         int.MaxValue, false).Items.Where(dbu =>
                         users.All(u =>
                             !string.Equals(u.UserPrincipalName, dbu.UserPrincipalName,
                                 StringComparison.InvariantCultureIgnoreCase)))
                         .ToArray())
            {
                _taskManager.Write(
                    $"Delete a user with the UPN: {dbUser.UserPrincipalName}, Id {dbUser.Id}");

                // Imported or mapped users are still deleted; the warnings only record that the
                // deleted row had been linked.
                if (dbUser.IsImported > 0)
                    _taskManager.WriteWarning("User was imported.");
                if (dbUser.MappedAccountId > 0)
                    _taskManager.WriteWarning("User was mapped.");

                _remoteAdDataProvider.DeleteRemoteAdUser(dbUser.Id);
            }

            // Runs only after the stored rows reflect the new report, so the remote-to-panel sync
            // reads the current data.
            SyncFromRemoteAdToPanel(device);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Creates a panel account's counterpart in remote AD. The UPN is rebuilt from the account's
    /// login and the device's domain suffix, the user is stored as imported and mapped to the
    /// account, and a CreateAdUserCommand carrying the password is queued for the device. Failures
    /// are only written to the task log, so callers never see an exception from this method.
    /// </summary>
    public void CreateUserInRemoteAd(int itemId, int accountId, int deviceId, string password)
    {
        try
        {
            var user = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
            var deviceSettings = _windowsAgentController.Value.GetDeviceSettings(deviceId);

            // Takes the login from either UPN form: "CORP\jsmith" has no '@' and gives the part
            // after the last backslash, "jsmith". A name with '@' gives the part before the first
            // '@'.
            var login = !user.UserPrincipalName.Contains("@")
                ? user.UserPrincipalName.Split('\\').Last()
                : user.UserPrincipalName.Split('@').First();

            // The suffix is AdDomainSuffixForNewUsers when it is set. Otherwise it is taken from
            // the device's AdLogin: the part after '@', or the part before the backslash. For
            // example, AdLogin "CORP\admin" with login "jsmith" gives "jsmith@CORP".
            var newFullUpn = login + "@" +
                             (!string.IsNullOrEmpty(deviceSettings.AdDomainSuffixForNewUsers)
                                 ? deviceSettings.AdDomainSuffixForNewUsers
                                 : deviceSettings.AdLogin.Contains("@")
                                     ? deviceSettings.AdLogin.Split('@').Last()
                                     : deviceSettings.AdLogin.Split('\\').First());

            // The rewritten UPN is set before serializing, so the stored info, the stored row and
            // the command all carry the new UPN rather than the panel one.
            user.UserPrincipalName = newFullUpn;
            var info = JsonConvert.SerializeObject(user);
            var remoteUserId =
                _remoteAdDataProvider.AddOrUpdateRemoteAdUser(deviceId, user.DisplayName,
                    user.UserPrincipalName, info);
            // Marks the new row as imported and mapped right away. The user is therefore linked to
            // the panel account before the agent has confirmed the creation.
            _remoteAdDataProvider.ImportRemoteAdUser(remoteUserId);
            _remoteAdDataProvider.MapRemoteAdUser(remoteUserId, accountId);

            var command = new CreateAdUserCommand
            {
                AccountId = accountId,
                RemoteAdUserId = remoteUserId,
                UserPrincipalName = user.UserPrincipalName,
                UserData = MapOrgToAdSyncUser(user),
                Password = password
            };

            _taskManager.Write("Sending CreateAdUserCommand command (" + user.UserPrincipalName + ");");
            _windowsAgentController.Value.AddDeviceCommand(deviceId, command, true);
        }
        catch (Exception ex)
        {
            _taskManager.Write($"CreateUserInRemoteAd({accountId}, {deviceId}) failed: " + ex);
        }
    }

    /// <summary>
    /// Queues a DeleteAdUserCommand for every remote AD user mapped to the account, each on the
    /// device that user belongs to. Returns early when the account is not a Remote AD user.
    /// </summary>
    public void DeleteUserFromRemoteAd(int accountId)
    {
        try
        {
            if (!_windowsAgentController.Value.IsRemoteAdUser(accountId))
            {
                return;
            }

            var users = ObjectUtils.CreateListFromDataReader<RemoteAdUser>(
                _remoteAdDataProvider.GetOrgUserRemoteUsers(accountId));

            foreach (var user in users)
            {
                // Checked before each command, so a cancelled task stops between devices instead
                // of queuing the rest.
                _taskManager.InterruptionPoint();
                var command = new DeleteAdUserCommand
                {
                    AccountId = accountId,
                    RemoteAdUserId = user.Id,
                    UserPrincipalName = user.UserPrincipalName,
                    UserData = null
                };
                _windowsAgentController.Value.AddDeviceCommand(user.DeviceId, command, true);
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.Write($"DeleteUserFromRemoteAd({accountId}) failed: " + ex);
        }
    }

    /// <summary>
    /// Queues the new panel password for every remote AD user mapped to the account. Returns
    /// without a command when no user is mapped or when the sync direction does not send panel data
    /// out.
    /// </summary>
    public void SyncPasswordFromPanelToRemoteAd(int itemId, int accountId, string newPassword)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "SYNC_PASSWORD_FROM_PANEL");
        _taskManager.WriteParameter("itemId", itemId);
        _taskManager.WriteParameter("accountId", accountId);

        try
        {
            // GetOrgUserRemoteUsers also checks access to the account's organization and throws
            // ArgumentException when the account does not exist.
            var accountsToSync = GetOrgUserRemoteUsers(itemId, accountId);
            if (!accountsToSync.Any()) return;

            var syncDirection = GetAdSyncDirection(itemId);
            // Only PanelIsMaster and Bidirectional let panel data go to remote AD; any other
            // direction ends the task here.
            if (syncDirection is not ADSyncDirection.PanelIsMaster and not ADSyncDirection.Bidirectional)
            {
                _taskManager.Write(
                    $"Sync direction is {syncDirection}. SyncPasswordFromPanelToRemoteAd isn't needed.");
                return;
            }

            _taskManager.Write($"Accounts to sync found: {accountsToSync.Count}");

            foreach (var mra in accountsToSync)
            {
                _taskManager.Write(
                    $"Sync password for user {mra.UserPrincipalName} (Id: {mra.Id}");
                _taskManager.Write("Add command to Sync Ad User Password");

                var command = new SyncAdUserPasswordCommand
                {
                    AccountId = accountId,
                    RemoteAdUserId = mra.Id,
                    UserPrincipalName = mra.UserPrincipalName,
                    NewPassword = newPassword
                };
                _windowsAgentController.Value.AddDeviceCommand(mra.DeviceId, command, true);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Sets or clears the device's Remote AD flag after checking organization access.
    /// UpdateRemoteAdUsers later reads this flag and does nothing for devices without it.
    /// </summary>
    public void SetDeviceRemoteAd(int deviceId, bool isEnabled)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "SET_DEVICE_REMOTE_AD");
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("isEnabled", isEnabled);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            _remoteAdDataProvider.SetDeviceRemoteAd(deviceId, isEnabled);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Marks the selected stored users of a device as imported. Users that are already imported are
    /// not considered, because the query filters on isImported false. With autoMapping, each
    /// imported user is also linked to the first live panel account in the device's organization
    /// that matches by email or login.
    /// </summary>
    public void ImportRemoteAdUsers(int deviceId, List<int> userIds, bool autoMapping)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "IMPORT_REMOTE_AD_USERS");
        _taskManager.WriteParameter("deviceId", deviceId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            _taskManager.Write("Import users");
            _taskManager.Write(string.Join(",", userIds.Select(i => i.ToString())));

            // IDs that do not belong to this device, or that are already imported, drop out here.
            // The count check below only warns about them and does not stop the import.
            var usersForImport = GetRemoteAdUsersPaged(deviceId, null, false, null, null, null, 0,
                    int.MaxValue, autoMapping).Items
                .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

            if (userIds.Count != usersForImport.Length)
            {
                _taskManager.WriteWarning($"userIds.Count({userIds.Count}) != usersForImport.Length({usersForImport.Length})");
            }

            var entity = _dbContextFactory.Create();
            foreach (var user in usersForImport)
            {
                _taskManager.Write($"Import a user with the UPN: {user.UserPrincipalName}, Id {user.Id}");

                _remoteAdDataProvider.ImportRemoteAdUser(user.Id);

                if (autoMapping)
                {
                    // Reduces the UPN to a bare login. For example, "jsmith@x" and "CORP\jsmith"
                    // both give "jsmith"; a value with neither separator is kept as it is.
                    var upn = user.UserPrincipalName.Contains("@")
                        ? user.UserPrincipalName.Split('@')[0]
                        : user.UserPrincipalName.Contains("\\")
                            ? user.UserPrincipalName.Split('\\')[1]
                            : user.UserPrincipalName;

                    _taskManager.Write($"AutoMapping started for {upn}");

                    // Reads the email from the stored info. A missing info value gives null, which
                    // disables the email match below.
                    var orgUser = string.IsNullOrEmpty(user.Info)
                        ? null
                        : (OrganizationUser)JsonConvert.DeserializeObject(user.Info, typeof(OrganizationUser));

                    var email = orgUser?.PrimaryEmailAddress ?? orgUser?.AlternateEmailAddress;

                    // A panel account matches when it is in the device's organization and is not a
                    // deleted user, and either its primary email equals the remote email or its
                    // UPN is the bare login, starts with "login@", or ends with "\login".
                    var query = entity.ExchangeAccountsDecrypted.Where(x =>
                            x.ItemID == device.ItemId && x.AccountType != (int)ExchangeAccountType.DeletedUser &&
                            ((email != null && email != "" && x.PrimaryEmailAddress == email) || x.UserPrincipalName == upn ||
                             x.UserPrincipalName.StartsWith(upn + "@") || x.UserPrincipalName.EndsWith("\\" + upn)))
                        .Select(x => x.AccountID);

                    // The query is deferred, so it is first executed by FirstOrDefault inside
                    // OpenCryptoKey. FirstOrDefault yields 0 when no account matches, and 0 skips
                    // the mapping below.
                    var accountId = entity.OpenCryptoKey(() => query.FirstOrDefault());

                    _taskManager.Write($"AutoMapping accountId: {accountId}");

                    if (accountId > 0)
                    {
                        _remoteAdDataProvider.MapRemoteAdUser(user.Id, accountId);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Reverses an import for the selected users. Only users that are currently imported on the
    /// device are considered. Each one is unmapped if it is linked and then has its imported flag
    /// cleared.
    /// </summary>
    public void DetachRemoteAdUsers(int deviceId, List<int> userIds)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "DETACH_REMOTE_AD_USERS");
        _taskManager.WriteParameter("deviceId", deviceId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            _taskManager.Write("Detach users");
            _taskManager.Write(string.Join(",", userIds.Select(i => i.ToString())));

            var usersForDetach = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0,
                    int.MaxValue, false).Items
                .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

            if (userIds.Count != usersForDetach.Length)
            {
                _taskManager.WriteWarning($"userIds.Count({userIds.Count}) != usersForDetach.Length({usersForDetach.Length})");
            }

            foreach (var user in usersForDetach)
            {
                _taskManager.Write($"Detach a user with the UPN: {user.UserPrincipalName}, Id {user.Id}");

                if (user.MappedAccountId > 0)
                {
                    _taskManager.Write("Unmapping user");
                    // Unmapping comes before the flag is cleared, so a detached user never stays
                    // linked to a panel account.
                    _remoteAdDataProvider.MapRemoteAdUser(user.Id, null);
                }

                _remoteAdDataProvider.ImportRemoteAdUser(user.Id, isImported: false);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Creates a new panel account for each selected imported user that is not yet mapped, and maps
    /// the user to it. domainName and levelId are applied to each new account. Users that are
    /// already mapped are skipped without a message.
    /// </summary>
    public void AddNewRemoteUsers(int deviceId, List<int> userIds, string domainName, int levelId)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "ADD_NEW_REMOTE_USERS");
        _taskManager.WriteParameter("deviceId", deviceId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            _taskManager.Write("Add users");
            _taskManager.Write(string.Join(",", userIds.Select(i => i.ToString())));

            var usersForDetach = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0,
                    int.MaxValue, true).Items
                .Where(u => userIds.Any(ui => ui == u.Id)).ToArray();

            if (userIds.Count != usersForDetach.Length)
            {
                _taskManager.WriteWarning($"userIds.Count({userIds.Count}) != usersForDetach.Length({usersForDetach.Length})");
            }

            foreach (var user in usersForDetach)
            {
                _taskManager.Write($"Add a user with the UPN: {user.UserPrincipalName}, Id {user.Id}");

                if (user.MappedAccountId == 0)
                {
                    _taskManager.Write("Adding user");
                    // Builds the account from the stored info JSON, which the withInfo true query
                    // above returned. The generated password follows the organization's password
                    // settings.
                    var orgUser =  JsonConvert.DeserializeObject<OrganizationUser>(user.Info);
                    var accountName = orgUser.AccountName;
                    var password = PasswordGenerator.GenerateRandomPassword(_organizationController.Value.GetOrganizationPasswordSettings(device.ItemId));

                    var createUserResult = _organizationController.Value.CreateUser(device.ItemId, orgUser.DisplayName,
                        orgUser.SamAccountName, domainName, password, orgUser.SamAccountName, true, false, null, ref accountName, false, null, null, orgUser.AlternateEmailAddress);
                    // A negative result from CreateUser is an error code, and a non-negative
                    // result is the new account ID. Throwing here ends the loop, so users before
                    // this one stay created and mapped, and later users are not processed.
                    if (createUserResult < 0)
                    {
                        throw new Exception($"CreateUser returned error code: {createUserResult}");
                    }
                    // Mapping happens right after creation, before the email and settings steps,
                    // so a failure in those steps still leaves the account linked.
                    _remoteAdDataProvider.MapRemoteAdUser(user.Id, createUserResult);

                    // The password request goes to the primary email when one is set, and to the
                    // alternate email otherwise. It is skipped when neither is set.
                    if (!string.IsNullOrEmpty(orgUser.PrimaryEmailAddress) ||
                        !string.IsNullOrEmpty(orgUser.AlternateEmailAddress))
                    {
                        _organizationController.Value.SendUserPasswordRequestEmail(device.ItemId, createUserResult,
                            "User creation",
                            !string.IsNullOrEmpty(orgUser.PrimaryEmailAddress)
                                ? orgUser.PrimaryEmailAddress
                                : orgUser.AlternateEmailAddress);
                    }

                    // Copies the remaining AD attributes and the level onto the new account. A
                    // failure here is only a warning, and the account stays created and mapped.
                    try
                    {
                        _organizationController.Value.SetUserGeneralSettings(
                            /* ItemId       */ device.ItemId,
                            /* AccountId    */ createUserResult,
                            /* DisplayName  */ orgUser.DisplayName,
                            /* AddEmail     */ orgUser.AlternateEmailAddress,
                            /* Password     */ password,
                            /* SendReset    */ false,
                            /* Disabled     */ orgUser.Disabled,
                            /* Locked       */ orgUser.Locked,
                            /* ExcFromIU    */ orgUser.ExcludedFromIUReport,
                            /* FirstName    */ orgUser.FirstName,
                            /* Initials     */ orgUser.Initials,
                            /* LastName     */ orgUser.LastName,
                            /* Address      */ orgUser.Address,
                            /* City         */ orgUser.City,
                            /* State        */ orgUser.State,
                            /* Zip          */ orgUser.Zip,
                            /* Country      */ orgUser.Country,
                            /* JobTitle     */ orgUser.JobTitle,
                            /* Company      */ orgUser.Company,
                            /* Department   */ orgUser.Department,
                            /* Office       */ orgUser.Office,
                            /* ManagerName  */ orgUser.Manager?.AccountName,
                            /* Phone        */ orgUser.BusinessPhone, 
                            /* Fax          */ orgUser.Fax, 
                            /* HPhone       */ orgUser.HomePhone, 
                            /* MPhone       */ orgUser.MobilePhone, 
                            /* Ext1         */ orgUser.Extension1, 
                            /* DPhone       */ orgUser.DirectPhone, 
                            /* Ext2         */ orgUser.Extension2, 
                            /* Pager        */ orgUser.Pager, 
                            /* Web          */ orgUser.WebPage, 
                            /* Notes        */ orgUser.Notes, 
                            /* EmailExt     */ orgUser.ExternalEmail, 
                            /* Subscriber   */ orgUser.SubscriberNumber,
                            /* LevelId      */ levelId, 
                            /* IsVIP        */ orgUser.IsVIP,
                            /* MustChange   */ orgUser.UserMustChangePassword, 
                            /* PwdNeverExp  */ orgUser.PasswordNeverExpires, 
                            /* OrgLocId     */ orgUser.OrganizationLocationId, 
                            /* 2FA          */ orgUser.TwoFactorProvider, 
                            /* NoMailchimp  */ false, 
                            /* DevOverride  */ orgUser.DeviceProfileOverride, 
                            /* NoReset      */ false, 
                            /* NoSavePwd    */ false, 
                            /* ExclFromUsersWithoutManagerReport */ orgUser.ExcludeFromUsersWithoutManagerReport, 
                            /* ExclFromMFACompliance */ orgUser.ExcludeFromMFACompliance, 
                            /* ExclReasonMFACompliance */ orgUser.ExclusionReasonMFACompliance, 
                            /* ExclReasonUpdatedBy */ orgUser.ExclusionReasonMFAComplianceUpdatedBy, 
                            /* ExclFromMFAEnf */ orgUser.ExcludeFromMFAEnforcement, 
                            /* ExclFromBLA */ orgUser.ExcludeFromBlockLegacyAuthentication, 
                            /* IgnoreOverCond */ orgUser.IgnoreOversizedMailboxCondition
                        );
                    }
                    catch (Exception setEx)
                    {
                        _taskManager.WriteWarning("Failed to SetUserGeneralSettings" + setEx);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }


    /// <summary>
    /// Links one imported remote user of the device to a panel account in the device's
    /// organization, then pushes that account's panel data to remote AD when the sync direction
    /// allows.
    /// </summary>
    public void MapRemoteAdUsers(int deviceId, int remoteUserId, int localUserId)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "MAP_REMOTE_AD_USER");
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("remoteUserId", remoteUserId);
        _taskManager.WriteParameter("localUserId", localUserId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // The remote user must be imported on this device. An ID from another device, or one
            // that is not imported, gives null and an exception.
            var remoteUserDB = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false)
                .Items.FirstOrDefault(u => u.Id == remoteUserId);

            if (remoteUserDB == null)
                throw new Exception($"Remote User {remoteUserId} does not belong to device {deviceId}.");

            var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemId, localUserId);

            if (localUser == null)
                throw new Exception($"Local User {localUserId} does not belong to Org ItemID {device.ItemId}.");

            _taskManager.Write("Map user");
            // The mapping is stored before the sync command is queued. If queuing fails, the
            // mapping remains and the task records the error.
            _remoteAdDataProvider.MapRemoteAdUser(remoteUserId, localUserId);

            SyncFromPanelToRemoteAd(device, localUser, remoteUserDB, remoteUserId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Returns the panel account's editable AD fields, or null when the account is not in the
    /// device's organization. The panel Country value is placed in CountryCode.
    /// </summary>
    public RemoteAdUserEditModel GetRemoteAdUserEditModel(int deviceId, int accountId)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", nameof(GetRemoteAdUserEditModel));
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("accountId", accountId);

        var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

        _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

        var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemId, accountId);

        return (localUser == null ? null :  new RemoteAdUserEditModel
        {
            AccountId = localUser.AccountId,
            DisplayName = localUser.DisplayName,
            FirstName = localUser.FirstName,
            Initials = localUser.Initials,
            LastName = localUser.LastName,
            Department = localUser.Department,
            JobTitle = localUser.JobTitle,
            Office = localUser.Office,
            BusinessPhone  = localUser.BusinessPhone,
            Fax  = localUser.Fax,
            Address = localUser.Address,
            City = localUser.City,
            State = localUser.State,
            Zip = localUser.Zip,
            CountryCode = localUser.Country
        });
    }

    /// <summary>
    /// Applies edited fields to the panel account that is mapped on this device, and sends the
    /// result to remote AD. The edit is accepted only when an imported remote user of the device is
    /// mapped to user.AccountId.
    /// </summary>
    public void UpdateRemoteAdUser(int deviceId, RemoteAdUserEditModel user )
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", nameof(UpdateRemoteAdUser));
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("accountId", user.AccountId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            var remoteUserDB = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false)
                .Items.FirstOrDefault(u => u.MappedAccountId == user.AccountId);

            if (remoteUserDB == null)
                throw new Exception($"Remote User  MappedAccountId = {user.AccountId} does not belong to device {deviceId}.");

            var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemId, remoteUserDB.MappedAccountId);

            if (localUser == null)
                throw new Exception($"Local User {remoteUserDB.MappedAccountId} does not belong to Org ItemID {device.ItemId}.");

            // The edited values are set only on this in-memory localUser, which is then passed to
            // SyncFromPanelToRemoteAd. Nothing in this method writes them to the panel account.
            localUser.DisplayName = user.DisplayName;
            localUser.FirstName = user.FirstName;
            localUser.Initials = user.Initials;
            localUser.LastName = user.LastName;
            localUser.Department = user.Department;
            localUser.JobTitle = user.JobTitle;
            localUser.Office = user.Office;
            localUser.BusinessPhone = user.BusinessPhone;
            localUser.Fax = user.Fax;
            localUser.Address = user.Address;
            localUser.City = user.City;
            localUser.State = user.State;
            localUser.Zip = user.Zip;
            localUser.Country = user.CountryCode;

            SyncFromPanelToRemoteAd(device, localUser, remoteUserDB, remoteUserDB.Id);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }
    /// <summary>
    /// Sets the disabled state of a mapped account's remote AD user by sending the panel account
    /// with the changed flag through the sync command.
    /// </summary>
    public void DisableRemoteAdUser(int deviceId, int localUserId, bool disabled)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "DISABLE_REMOTE_AD_USER");
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("localUserId", localUserId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            var remoteUserDB = GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false)
                .Items.FirstOrDefault(u => u.MappedAccountId == localUserId);

            if (remoteUserDB == null)
                throw new Exception($"User {localUserId} not mapped.");

            var localUser = _organizationController.Value.GetUserGeneralSettings(device.ItemId, localUserId);

            if (localUser == null)
                throw new Exception($"Local User {localUserId} does not belong to Org ItemID {device.ItemId}.");

            localUser.Disabled = disabled;
            
            SyncFromPanelToRemoteAd(device, localUser, remoteUserDB, remoteUserDB.Id);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
    }

    /// <summary>
    /// Removes the panel-account link from one imported remote user of the device and leaves its
    /// imported flag as it is. Also called from SyncFromRemoteAdToPanel when the linked panel
    /// account has been deleted, which runs a nested task and repeats the access check.
    /// </summary>
    public void UnmapRemoteAdUsers(int deviceId, int remoteUserId)
    {
        using var scope = _taskManager.StartTask("REMOTE_AD", "UNMAP_REMOTE_AD_USER");
        _taskManager.WriteParameter("deviceId", deviceId);
        _taskManager.WriteParameter("remoteUserId", remoteUserId);

        try
        {
            var device = _windowsAgentController.Value.GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            if (GetRemoteAdUsersPaged(deviceId, null, true, null, null, null, 0, int.MaxValue, false)
                .Items.All(u => u.Id != remoteUserId))
                throw new Exception($"Remote User {remoteUserId} does not belong to device {deviceId}.");

            _taskManager.Write("Unmap user");
            _remoteAdDataProvider.MapRemoteAdUser(remoteUserId, null);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Returns all stored remote AD users mapped to a panel account, across all devices. Throws
    /// ArgumentException when the account is not found, and checks access against the account's own
    /// organization.
    /// </summary>
    public List<RemoteAdUser> GetOrgUserRemoteUsers(int itemId, int orgUserId)
    {
        var user = _organizationController.Value.GetAccount(itemId, orgUserId);
        if (user == null) throw new ArgumentException("Incorrect UserId or ItemId");
        _securityContext.CheckAccess(user.ItemId);

        return
            ObjectUtils.CreateListFromDataReader<RemoteAdUser>(
                _remoteAdDataProvider.GetOrgUserRemoteUsers(orgUserId));
    }

    /// <summary>
    /// Lists the organization's devices whose AdSyncEnabled column equals "1". The query asks for
    /// every row, from 0 to int.MaxValue.
    /// </summary>
    public List<DeviceInfo> GetAdSyncEnabledDevices(int itemId)
    {
        return _windowsAgentController.Value.GetDevicesPaged(itemId, "AdSyncEnabled", "1", "", 0, int.MaxValue,
            false).Items.ToList();
    }

    /// <summary>
    /// Queues a SyncAdUserCommand that carries the panel account's current attributes to the
    /// device. Does nothing when the direction is neither PanelIsMaster nor Bidirectional. The UPN
    /// in the command comes from the stored remote row, not from the panel account.
    /// </summary>
    private void SyncFromPanelToRemoteAd(DeviceInfoLite device, OrganizationUser localUser, RemoteAdUser remoteUserDb,
        int remoteUserId)
    {
        var syncDirection = GetAdSyncDirection(device.ItemId);
        if (syncDirection is not ADSyncDirection.PanelIsMaster and not ADSyncDirection.Bidirectional)
        {
            _taskManager.Write($"Sync direction is {syncDirection}. SyncFromPanelToRemoteAd isn't needed.");
            return;
        }

        _taskManager.Write("Sync users from Panel to remote AD");

        // The helper resolves the manager in terms of the remote AD users. The manager is set on
        // localUser before mapping, so MapOrgToAdSyncUser includes it in UserData.
        var localManager = RemoteAdManagerHelper.GetManagerForRemoteAd(device.Id, localUser, this, _taskManager);

        localUser.Manager = localManager;

        _taskManager.Write("Add command to Sync Ad User");
        var command = new SyncAdUserCommand
        {
            AccountId = localUser.AccountId,
            RemoteAdUserId = remoteUserId,
            UserPrincipalName = remoteUserDb.UserPrincipalName,
            UserData = MapOrgToAdSyncUser(localUser)
        };
        _windowsAgentController.Value.AddDeviceCommand(device.Id, command, true);
    }

    /// <summary>
    /// Copies the AD-relevant fields of a panel user into the shape sent to the agent. Fields that
    /// are not listed, such as the phone extensions, direct phone and panel-only flags, are left
    /// out.
    /// </summary>
    public static AdSyncUser MapOrgToAdSyncUser(OrganizationUser user)
    {
        var rez = new AdSyncUser()
        {
            FirstName = user.FirstName,
            LastName = user.LastName,
            DisplayName = user.DisplayName,
            Initials = user.Initials,
            JobTitle = user.JobTitle,
            Company = user.Company,
            Department = user.Department,
            Office = user.Office,
            BusinessPhone = user.BusinessPhone,
            Fax = user.Fax,
            HomePhone = user.HomePhone,
            MobilePhone = user.MobilePhone,
            Pager = user.Pager,
            WebPage = user.WebPage,
            Address = user.Address,
            City = user.City,
            State = user.State,
            Zip = user.Zip,
            Country = user.Country,
            Notes = user.Notes,
            ExternalEmail = user.ExternalEmail,
            Disabled = user.Disabled,
            Manager = user.Manager == null ? null : MapOrgToAdSyncUser(user.Manager),
            SamAccountName = user.SamAccountName,
            DistinguishedName = user.DistinguishedName,
            Locked = user.Locked,
            UserPrincipalName = user.UserPrincipalName,
            UserMustChangePassword = user.UserMustChangePassword,
            PasswordNeverExpires = user.PasswordNeverExpires,
            AccountName = user.AccountName
        };

        return rez;
    }

    /// <summary>
    /// Pushes the stored remote AD data of every imported, mapped user of the device into the
    /// linked panel accounts. Does nothing when the direction is neither RemoteADIsMaster nor
    /// Bidirectional. Each user runs in its own try block, so one failure is logged and the loop
    /// goes on with the next user.
    /// </summary>
    private void SyncFromRemoteAdToPanel(DeviceInfoLite device)
    {
        var syncDirection = GetAdSyncDirection(device.ItemId);
        if (syncDirection is not ADSyncDirection.RemoteADIsMaster and not ADSyncDirection.Bidirectional)
        {
            _taskManager.Write($"Sync direction is {syncDirection}. SyncFromRemoteAdToPanel isn't needed.");
            return;
        }

        _taskManager.Write("Sync users from remote AD to Panel");

        // withInfo true is needed because each user's info JSON is deserialized below. Rows with
        // MappedAccountId 0 are not linked and are skipped.
        var remoteUsers = GetRemoteAdUsersPaged(device.Id, null, true, null, null, null, 0, int.MaxValue, true).Items
            .Where(u => u.MappedAccountId > 0).ToList();

        foreach (var mappedRemoteUser in remoteUsers)
        {
            try
            {
                _taskManager.Write("Sync the mapped user with the UPN: " + mappedRemoteUser.UserPrincipalName);

                var mappingResult =
                    _organizationController.Value.GetAccount(device.ItemId, mappedRemoteUser.MappedAccountId);

                // A linked account that has since been deleted is unmapped instead of updated, so
                // later syncs skip it.
                if (mappingResult.AccountType == ExchangeAccountType.DeletedUser)
                {
                    _taskManager.Write(
                        $"Local user (Id: {mappedRemoteUser.MappedAccountId}) is deleted. Unmapping...");
                    UnmapRemoteAdUsers(device.Id, mappedRemoteUser.Id);
                    continue;
                }

                var userData = (OrganizationUser)JsonConvert.DeserializeObject(mappedRemoteUser.Info,
                    typeof(OrganizationUser));
                var orgUser = _organizationController.Value.GetUserGeneralSettings(device.ItemId,
                    mappedRemoteUser.MappedAccountId);

                var remoteManagerUpn = userData.Manager?.UserPrincipalName;
                // Looks for the remote manager among this device's mapped users by UPN,
                // case-insensitively. When the remote user has no manager, remoteManagerUpn is
                // null, Equals returns false for every user, and the result is null.
                var existingRemoteManagerMappedUser = remoteUsers.FirstOrDefault(u =>
                    u.UserPrincipalName.Equals(remoteManagerUpn, StringComparison.InvariantCultureIgnoreCase));

                // Skips the write when nothing tracked differs, so an unchanged user is not
                // updated on every report.
                if (IsEqualUsersAttributes(orgUser, userData, existingRemoteManagerMappedUser))
                {
                    _taskManager.Write(
                        $"Remote user (Id: {mappedRemoteUser.Id}) equals local user (Id: {mappedRemoteUser.MappedAccountId}).");
                    continue;
                }

                var remoteManager =
                    RemoteAdManagerHelper.GetManagerForPanel(device.ItemId, userData, orgUser, existingRemoteManagerMappedUser, _organizationController, _taskManager);

                _taskManager.Write("Updating user general settings");
                // Attributes kept in AD (names, address, company, phones, notes, external email,
                // disabled, password-never-expires) come from the remote data. Panel-only settings
                // come from the current account. The empty password leaves the password unchanged
                // only if SetUserGeneralSettings treats it so; that behavior lies outside this
                // class.
                var newStatus = _organizationController.Value.SetUserGeneralSettings(
                    /* ItemId                           */  device.ItemId, 
                    /* AccountId                        */  mappedRemoteUser.MappedAccountId, 
                    /* DisplayName                      */  userData.DisplayName,  
                    /* AlternateEmailAddress            */  orgUser.AlternateEmailAddress,
                    /* Password                         */  string.Empty, 
                    /* sendSetupMessage                 */  false,
                    /* Disabled                         */  userData.Disabled, 
                    /* Locked                           */  orgUser.Locked, 
                    /* ExcludedFromIUReport             */  orgUser.ExcludedFromIUReport, 
                    /* FirstName                        */  userData.FirstName,
                    /* Initials                         */  userData.Initials, 
                    /* LastName                         */  userData.LastName, 
                    /* Address                          */  userData.Address,
                    /* City                             */  userData.City, 
                    /* State                            */  userData.State, 
                    /* Zip                              */  userData.Zip, 
                    /* Country                          */  userData.Country,
                    /* JobTitle                         */  userData.JobTitle,
                    /* Company                          */  userData.Company, 
                    /* Department                       */  userData.Department, 
                    /* Office                           */  userData.Office,
                    /* ManagerAccountName               */  remoteManager?.AccountName ?? string.Empty, 
                    /* BusinessPhone                    */  userData.BusinessPhone, 
                    /* Fax                              */  userData.Fax,
                    /* HomePhone                        */  userData.HomePhone, 
                    /* MobilePhone                      */  userData.MobilePhone, 
                    /* PhoneExtension                   */  userData.Extension1,
                    /* DirectPhone                      */  userData.DirectPhone, 
                    /* DirectPhoneExtension             */  userData.Extension2, 
                    /* Pager                            */  userData.Pager,
                    /* WebPage                          */  userData.WebPage, 
                    /* Notes                            */  userData.Notes, 
                    /* ExternalEmail                    */  userData.ExternalEmail,
                    /* SubscriberNumber                 */  orgUser.SubscriberNumber, 
                    /* LevelId                          */  orgUser.LevelId, 
                    /* IsVip                            */  orgUser.IsVIP,
                    /* UserMustChangePassword           */  orgUser.UserMustChangePassword, 
                    /* PasswordNeverExpires             */  userData.PasswordNeverExpires, 
                    /* OrganizationLocationId           */  orgUser.OrganizationLocationId,
                    /* TwoFactorProvider                */  orgUser.TwoFactorProvider, 
                    /* ExcludeFromMailchimpSync         */  orgUser.ExcludeFromMailchimpSync, 
                    /* DeviceProfileOverride            */  orgUser.DeviceProfileOverride,
                    /* AutoRenewPassword                */  orgUser.AutoRenewPassword, 
                    /* SavePasswordToVault              */  orgUser.SavePasswordToVault, 
                    /* ExcludeFromUsersWithoutManager   */  orgUser.ExcludeFromUsersWithoutManagerReport, 
                    /* ExcludeFromMFACompliance         */  orgUser.ExcludeFromMFACompliance,
                    /* ExclusionReasonMFACompliance     */  orgUser.ExclusionReasonMFACompliance, 
                    /* ExclusionReasonMFAComplianceUpdatedBy */ orgUser.ExclusionReasonMFAComplianceUpdatedBy, 
                    /* ExcludeFromMFAEnforcement        */  orgUser.ExcludeFromMFAEnforcement, 
                    /* ExcludeFromBlockLegacyAuthentication */ orgUser.ExcludeFromBlockLegacyAuthentication,
                    /* IgnoreOversizedMailboxCondition  */  orgUser.IgnoreOversizedMailboxCondition
                    );

                // A negative status is turned into an exception, which the per-user catch below
                // logs before the loop continues.
                if (newStatus < 0)
                {
                    throw new Exception($"SetUserGeneralSettings returned error code: {newStatus}");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Compares the attributes that remote-to-panel sync writes. Null and empty string count as
    /// equal, and other strings are compared exactly and case-sensitively. The managers are checked
    /// only when every plain field matches.
    /// </summary>
    private bool IsEqualUsersAttributes(OrganizationUser adUser, OrganizationUser remoteAdUser,
        RemoteAdUser remoteManagerMappedUser)
    {
        if ((adUser.DisplayName ?? "") == (remoteAdUser.DisplayName ?? "") &&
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
            adUser.PasswordNeverExpires == remoteAdUser.PasswordNeverExpires)
        {
            return RemoteAdManagerHelper.IsManagersEqual(adUser, remoteAdUser, remoteManagerMappedUser, _taskManager);
        }
     
        return false;
    }

    /// <summary>
    /// Reads the organization's sync direction, and uses Bidirectional when the organization has no
    /// general settings. So by default, both sync paths run.
    /// </summary>
    private ADSyncDirection GetAdSyncDirection(int itemId)
    {
        var organizationGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(itemId);
        return organizationGeneralSettings?.AdSyncDirection ?? ADSyncDirection.Bidirectional;
    }

    /// <summary>
    /// Reports whether any remote AD row of the device is linked to a panel account. Rows with a
    /// null MappedAccountId are not counted.
    /// </summary>
    public bool AnyMappedRemoteAdUser(int deviceId)
    {
        _securityContext.CheckDeviceAccess(deviceId);

        // This context is disposed by the using declaration when the method returns.
        using var db = _dbContextFactory.Create();
        return db.RemoteAdUsers.Any(o => o.DeviceId == deviceId && o.MappedAccountId != null);
    }
}
