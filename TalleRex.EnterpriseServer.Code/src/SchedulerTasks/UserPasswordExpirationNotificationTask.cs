/*
 * Runs a scheduled password-maintenance job for the user the top task runs as, in three passes.
 * The first pass covers organization users: expiration letters, automatic password renewal and
 * reset reminders. The second sends password-expiration letters to that user's peers, and the
 * third queues local admin password rotations on Windows devices. The organization pass and the
 * device pass both walk the owner's packages and then each Exchange organization in them. The
 * reset-reminder step reads a global reminder limit from stored policy settings. When a user
 * reaches that limit, the step moves the reset state to an archive table instead of sending
 * another reminder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Most dependencies arrive wrapped in Defer and are reached through Value only when a pass needs
/// them.
/// </summary>
public class UserPasswordExpirationNotificationTask : SchedulerTask
{
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IPasswordsController> _passwordsController;
    /// <summary>
    /// Supplies the user id used to look up each device's package in ProcessDevices.
    /// </summary>
    private readonly SecurityContext _securityContext;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IWindowsAgentController> _windowsAgentController;
    /// <summary>
    /// Source of each account's password reset state and of device package rows.
    /// </summary>
    private readonly IDataProvider _dataProvider;
    /// <summary>
    /// Creates a fresh database context on each reminder-limit check.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;

    public UserPasswordExpirationNotificationTask(
        Defer<IUserController> userController,
        Defer<IPackageController> packageController,
        Defer<IPasswordsController> passwordsController,
        Defer<IOrganizationController> organizationController,
        Defer<IWindowsAgentController> windowsAgentController,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IMailHelper> mailHelper,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        SecurityContext securityContext,
        ITaskManager taskManager,
        IDataProvider dataProvider,
        IDbContextFactory dbContextFactory)
    {
        _mailHelper = mailHelper;
        _userController = userController;
        _packageController = packageController;
        _organizationController = organizationController;
        _exchangeServerController = exchangeServerController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _securityContext = securityContext;
        _taskManager = taskManager;
        _dataProvider = dataProvider;
        _windowsAgentController = windowsAgentController;
        _passwordsController = passwordsController;
        _dbContextFactory = dbContextFactory;
    }


    /// <summary>
    /// The three passes run in a fixed order, and each has its own try/catch. A failure is logged
    /// as an error and the next pass still runs.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;

        // The owner is the effective user of the top task, and every pass is scoped to this user's
        // packages or peers.
        var owner = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);

        try
        {
            await OrgUserNotification(owner);

            _taskManager.Write("Org User notifications have been performed");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Can not send Org User Notification");
        }

        try
        {
            PeerNotification(owner);

            _taskManager.Write("Peer notifications have been sent successfull");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Can not send Peer Notification");
        }

        try
        {
            CheckDevicesLocalAdminPassword(owner);

            _taskManager.Write("Local admins password have been checked successfully");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Can not check local admins password");
        }
    }

    /// <summary>
    /// Each organization goes through three sections in turn: expiration letters, auto-renewal,
    /// then reset reminders. Each section has its own try/catch, so one failing section does not
    /// stop the next. The outer catch only handles failures outside those sections, such as reading
    /// the password settings or logging. When that happens, the organization's remaining sections
    /// are skipped.
    /// </summary>
    private async Task OrgUserNotification(UserInfoInternal owner)
    {
        var packages = _packageController.Value.GetMyPackages(owner.Id);

        // Runs once per job, before any package is walked.
        _organizationController.Value.DeleteAllExpiredTokens();

        foreach (var package in packages)
        {
            _taskManager.InterruptionPoint();

            var spaces = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

            foreach (var organization in spaces)
            {
                _taskManager.InterruptionPoint();

                // The package's UserId is passed to every password renewal in this organization.
                var organizationPackage = _packageController.Value.GetPackage(organization.PackageId);

                _taskManager.Write($"organization {organization.OrganizationId} (Id {organization.Id})");

                //performing user notifications
                try
                {
                    // Read once per organization. If this throws, the outer catch skips all three
                    // sections for the organization.
                    var pswSettings = _organizationController.Value.GetOrganizationPasswordSettings(organization.Id);

                    // Send expiration emails.
                    try
                    {
                    // The set of users depends on the organization's notification windows and
                    // maximum password age. The list is materialized before the loop.
                    var users = (await _organizationController.Value.GetOrganizationUsersWithExpiredPassword(
                            organization.Id,
                            pswSettings.NotificationDays,
                            pswSettings.NotificationDaysAfterExpiration,
                            pswSettings.MaxPasswordAge
                        )
                    ).ToList();

                    foreach (var user in users)
                    {
                        // Each user is stamped with the organization id before the mailbox check
                        // and the letter use it.
                        user.ItemId = organization.Id;

                        _taskManager.Write($"Sending notification for {user.UserPrincipalName} ({user.PasswordExpirationDateTime})");

                        var email = OrganizationUserHelpers.GetEmailForNotifications(
                            _organizationController.Value.GetUserGeneralSettings(organization.Id, user.AccountId));

                        // Turns a null alternate address into an empty string so the joins and
                        // emptiness checks below behave the same for both addresses.
                        var alternateEmail = user.AlternateEmailAddress ?? string.Empty;

                        //check that mailbox exists -- calling to use cached value
                        if (_organizationController.Value.CheckThatMailboxExists(email, user, organization) ||
                            _organizationController.Value.CheckThatMailboxExists(alternateEmail, user, organization))
                        {
                            // This is reached only after one of the mailbox checks has passed, but
                            // a letter still needs at least one non-empty address.
                            if (string.IsNullOrEmpty(email) && string.IsNullOrEmpty(alternateEmail))
                            {
                                _taskManager.WriteWarning(
                                    $"Unable to send Password Expiration email to {user.DisplayName} user " +
                                    $"(organization: {organization.OrganizationId}), user external or primary or alternate email address is not set.");
                                continue;
                            }

                            // The addresses are joined with ';' and the ends trimmed. For example,
                            // "a@x" plus an empty alternate gives "a@x;", which trims to "a@x".
                            // Two set addresses give "a@x;b@y". An empty primary with "b@y" gives
                            // "b@y".
                            var recipients = (email + ";" + alternateEmail).Trim(';');
                            _organizationController.Value.SendUserExpirationPasswordEmail(owner, user,
                                "Scheduler Password Expiration Notification", recipients);
                        }
                    }
                    }
                    catch (Exception notificationEx)
                    {
                        // One failing section must not abort the rest of this organization's notifications.
                        _taskManager.WriteWarning(notificationEx,
                            $"Password expiration letters failed for organization {organization.OrganizationId}; " +
                            "its renewals and reset reminders still run.");
                    }

                    //perform password auto renewal
                    try
                    {
                    // Users are chosen by the organization's AutoRenewDays setting.
                    var usersForRenew = (await _organizationController.Value.GetOrganizationUsersWithPasswordForRenew(
                        organization.Id,
                        pswSettings.AutoRenewDays)).ToList();

                    // O365 settings are fetched once and shared by every renewal in this
                    // organization.
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                    // Password settings are read again for this section and passed to every
                    // renewal.
                    var renewPasswordSettings = _organizationController.Value.GetOrganizationPasswordSettings(organization.Id);

                    foreach (var user in usersForRenew)
                    {
                        // A per-user catch lets the remaining users renew after one fails.
                        try
                        {
                            _taskManager.InterruptionPoint();

                            var email = OrganizationUserHelpers.GetEmailForNotifications(
                                _organizationController.Value.GetUserGeneralSettings(organization.Id, user.AccountId));
                            // The mailbox result is worked out before renewal and passed into it.
                            // When it is false, the password is still renewed, but no
                            // password-changed letter is sent.
                            var isMailboxExistCached = //check that mailbox exists -- calling to use cached value
                                _organizationController.Value.CheckThatMailboxExists(email, user, organization);

                            _organizationController.Value.RenewPasswordForUser(user, organization.Id,
                                renewPasswordSettings,
                                o365Settings,
                                organizationPackage.UserId,
                                isMailboxExistCached
                                );


                            if (!isMailboxExistCached)
                            {
                                continue;
                            }

                            //send notification about password changed
                            _organizationController.Value.SendPasswordChangedEmailNotification(
                                organization.Id,
                                user.AccountId,
                                email,
                                user.AlternateEmailAddress);

                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteWarning(ex, $"Password renewal failed for {user.UserPrincipalName} " +
                                                          $"(organization: {organization.OrganizationId}).");
                        }

                    }
                    }
                    catch (Exception renewalEx)
                    {
                        _taskManager.WriteWarning(renewalEx,
                            $"Password auto-renewal failed for organization {organization.OrganizationId}.");
                    }


                    //reminders for users which haven't reset password yet
                    try
                    {
                    // Lists users whose accounts have a pending password reset.
                    var users = (await _organizationController.Value.GetOrganizationUsersWithPasswordResetStateAsync(organization.Id)).ToList();

                    foreach (var user in users)
                    {
                        //performing user notifications
                        try
                        {
                            _taskManager.InterruptionPoint();

                            var userGeneralSettings =
                                _organizationController.Value.GetUserGeneralSettings(organization.Id, user.AccountId);

                            var email = OrganizationUserHelpers.GetEmailForNotifications(userGeneralSettings);

                            // This state drives both the reminder-limit check and the choice of
                            // delivery address below.
                            var passwordResetState = _dataProvider.GetAccountPasswordResetState(user.AccountId);

                            // When the limit is reached, the check has already archived and
                            // removed the reset state, so no reminder goes out.
                            if (await IsMaximumReminderLimitReached(passwordResetState))
                            {
                                continue;
                            }

                            // Only the Email restore type changes the address. For any other type,
                            // the reminder uses the address from the user's general settings
                            // without further checks.
                            if (passwordResetState.RestoreType == UserPasswordRestoreType.Email)
                            {
                                if (string.IsNullOrEmpty(passwordResetState.Address) && string.IsNullOrEmpty(email))
                                {
                                    _taskManager.WriteWarning($"Unable to send Password Reset email to '{user.DisplayName}'/'{user.PrimaryEmailAddress}' user " +
                                                              $"(organization: {organization.OrganizationId}), user external or primary email address is not set.");
                                    continue;
                                }

                                // Without a stored reset address, the letter goes to the
                                // notification address, which must belong to an existing mailbox.
                                if (
                                    string.IsNullOrEmpty(passwordResetState.Address) &&
                                    !_organizationController.Value.CheckThatMailboxExists(email, user, organization)
                                    )
                                {
                                    continue;
                                }

                                // A stored reset address wins over the notification address. For
                                // example, a state address of "r@y" replaces "a@x".
                                if (!string.IsNullOrEmpty(passwordResetState.Address))
                                {
                                    email = passwordResetState.Address;
                                }
                            }

                            _organizationController.Value.SendResetUserPasswordReminder(owner, user, email);

                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged here, and the loop moves on to
                            // the next user.
                            _taskManager.WriteWarning("Can not send Org User Notification. " + user.UserPrincipalName + ". " + ex.Message);
                        }
                    }
                    }
                    catch (Exception remindersEx)
                    {
                        _taskManager.WriteWarning(remindersEx,
                            $"Password reset reminders failed for organization {organization.OrganizationId}.");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning("Can not send Org User Notification. " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Reads two policy values stored under user id 1: an enabled flag and a maximum count. The
    /// limit applies only when the flag parses as true and a count is present. If either value
    /// fails to parse, the method throws, and the caller's per-user catch handles it. When the
    /// limit is reached, the account's reset state is copied to the archive and deleted.
    /// </summary>
    private async Task<bool> IsMaximumReminderLimitReached(
        PasswordResetState passwordResetState)
    {
        // The context is disposed when the method returns, after any archive writes are saved.
        using var db = _dbContextFactory.Create();

        var maxNumberResetRemindersEnabled = false;

        var maxNumberResetReminders = 0;

        var maxNumberResetRemindersEnabledSetting = await db.UserSettings
            .FirstOrDefaultAsync(s =>
                s.UserID == 1 &&
                s.SettingsName == UserSettings.TalleRex_POLICY &&
                s.PropertyName == UserSettings.TALLEREX_POLICY_MAXIMUM_NUMBER_OF_PASSWORD_RESET_REMINDERS_ENABLED);

        if (maxNumberResetRemindersEnabledSetting != null && !string.IsNullOrWhiteSpace(maxNumberResetRemindersEnabledSetting.PropertyValue))
        {
            maxNumberResetRemindersEnabled = bool.Parse(maxNumberResetRemindersEnabledSetting.PropertyValue);
        }

        var maxNumberResetRemindersSetting = await db.UserSettings
            .FirstOrDefaultAsync(s =>
                s.UserID == 1 &&
                s.SettingsName == UserSettings.TalleRex_POLICY &&
                s.PropertyName == UserSettings.TALLEREX_POLICY_MAXIMUM_NUMBER_OF_PASSWORD_RESET_REMINDERS);

        if (maxNumberResetRemindersSetting != null && !string.IsNullOrWhiteSpace(maxNumberResetRemindersSetting.PropertyValue))
        {
            maxNumberResetReminders = int.Parse(maxNumberResetRemindersSetting.PropertyValue);
        }
        else
        {
            // A missing or blank count turns the limit off, whatever the flag says.
            maxNumberResetRemindersEnabled = false;
        }

        // The limit counts as reached when NumberOfReminders is at least the maximum. For example,
        // with a maximum of 3, three sent reminders reach it and two do not.
        var IsMaximumReminderLimitReached = maxNumberResetRemindersEnabled && !(passwordResetState.NumberOfReminders < maxNumberResetReminders);

        if (IsMaximumReminderLimitReached)
        {
            // If no row exists for the account, nothing is archived, but true is still returned
            // and the caller skips the user.
            var entity = await db.ExchangeAccountPasswordResetState
                .FirstOrDefaultAsync(s => s.AccountID == passwordResetState.AccountId);

            if (entity != null)
            {
                // Inside this method is when reach the maximum limit of reminders so the state should be moved to the Archive.
                db.ExchangeAccountPasswordResetStateArchive.Add(
                            new Data.Entity.Entities.ExchangeAccountPasswordResetStateArchiveEntity
                            {
                                AccountID = entity.AccountID,
                                NotifyAfter = entity.NotifyAfter,
                                RestoreType = entity.RestoreType,
                                Address = entity.Address,
                                ResetReason = "Archived after reaching maximum reminder attempts",
                                NumberOfReminders = entity.NumberOfReminders,
                                LastReminderTime = entity.LastReminderTime,
                                TimeOfPasswordReset = null
                            }
                        );

                // The archive insert and this delete are persisted together by the single
                // SaveChangesAsync that follows.
                db.ExchangeAccountPasswordResetState.Remove(entity);

                await db.SaveChangesAsync();

                _taskManager.Write($"Maximum number of password reset reminders reached for AccountID: {passwordResetState.AccountId}. Password reset request has been moved to an archive.");
            }
        }

        return IsMaximumReminderLimitReached;
    }

    /// <summary>
    /// Reads the owner's password age and two day thresholds. If any of them comes back as -1, the
    /// pass ends without sending anything.
    /// </summary>
    private void PeerNotification(UserInfoInternal owner)
    {
        var passwordAge = _userController.Value.GetPasswordAge(owner.UserId);
        if (passwordAge == -1)
        {
            return;
        }

        var daysAfterWhichNotify = _userController.Value.GetDaysAfterWhichNotify(owner.UserId, -1);
        if (daysAfterWhichNotify == -1)
        {
            return;
        }

        var daysAfterWhichDoNotNotify = _userController.Value.GetDaysAfterWhichDoNotNotify(owner.UserId);
        if (daysAfterWhichDoNotNotify == -1)
        {
            return;
        }

        var peerOrgUserIds = _userController.Value.GetAllPeerOrgUserIds();
        // An owner id of 1 is passed as 0 to the peer lookup. Peers who are also organization
        // users are left out.
        var peerUsers = _userController.Value.GetUserPeers(owner.UserId != 1 ? owner.UserId : 0)
            .Where(x => !peerOrgUserIds.Contains(x.UserId)).ToList();

        foreach (var user in peerUsers)
        {
            _taskManager.InterruptionPoint();

            if (user.LoginStatus != UserLoginStatus.Enabled)
            {
                _taskManager.Write(
                    $"{user.UserName} User LoginStatusId is not = Enabled");
                continue;
            }

            if (user.Status != UserStatus.Active)
            {
                _taskManager.Write($"{user.UserName} User StatusID is not = Active");
                continue;
            }

            // A missing setting or settings array means the password is treated as one that can
            // expire.
            var setting = _userController.Value.GetUserSettings(user.UserId, UserSettings.PASSWORD_NEVER_EXPIRES);
            if (setting?.SettingsArray != null && setting.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES))
            {
                continue;
            }

            if (user.RequireExternalLogin)
            {
                _taskManager.Write($"{user.UserName} User RequireExternalLogin is true");
                continue;
            }

            // A peer is notified only while its password age lies strictly between the two day
            // counts; for example, with 80 and 90, a password changed 85 days ago gets the letter
            // and one changed 95 days ago does not. A peer without a PasswordChanged date is
            // skipped.
            if (user.PasswordChanged.HasValue &&
                user.PasswordChanged.Value.AddDays(daysAfterWhichNotify) < DateTime.Now &&
                user.PasswordChanged.Value.AddDays(daysAfterWhichDoNotNotify) > DateTime.Now)
            {
                // The owner's password age, not the peer's own, is passed into every letter.
                _userController.Value.SendPeerPasswordExpirationEmail(user, passwordAge);
            }
        }
    }

    /// <summary>
    /// Walks packages and organizations the same way the organization pass does, then handles every
    /// device in each organization.
    /// </summary>
    private void CheckDevicesLocalAdminPassword(UserInfoInternal owner)
    {
        var packages = _packageController.Value.GetMyPackages(owner.Id);

        _taskManager.Write($"Checking devices local admin passwords");

        foreach (var package in packages)
        {
            _taskManager.InterruptionPoint();

            var spaces = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

            foreach (var organization in spaces)
            {
                _taskManager.InterruptionPoint();

                _taskManager.Write($"organization {organization.OrganizationId} (Id {organization.Id})");

                // A start of 0 and a count of int.MaxValue fetch all of the organization's devices
                // in one page.
                var devices = _windowsAgentController.Value.GetDevicesPaged(
                    organization.Id,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    0,
                    int.MaxValue,
                    false
                ).Items;

                ProcessDevices(devices);
            }
        }
    }

    /// <summary>
    /// Each device is handled inside its own try, so a failed package lookup or rotation is logged
    /// and the loop continues.
    /// </summary>
    private void ProcessDevices(DeviceInfo[] devices)
    {
        foreach (var deviceInfo in devices)
        {
            try
            {
                // The device's package row is read under the current security context user and
                // mapped to a PackageInfo.
                var package = _dataProvider.GetPackage(_securityContext.User.UserId, deviceInfo.PackageId)
                    .FillObjectFromDataReader<PackageInfo>();
                ProcessDevice(deviceInfo, package.UserId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Device '" + deviceInfo.Name + "' processing error. " + ex.Message);
            }
        }
    }

    private void ProcessDevice(DeviceInfo deviceInfo, int userId)
    {
        var deviceSettings = _windowsAgentController.Value.GetOrganizationDeviceSettingsByDeviceGuid(deviceInfo.Guid);
        // Rotation needs all of the following: device settings exist, the local admin is enabled,
        // the local admin name is set, and auto-rotate is on.
        if (deviceSettings is not { DeviceLocalAdminEnabled: true }
            || string.IsNullOrEmpty(deviceSettings.DeviceLocalAdmin)
            || !deviceSettings.AutoRotateLocalAdminPassword
            )
        {
            return;
        }

        var password = _passwordsController.Value.GetDevicePassword(deviceInfo);

        if (password != null)
        {
            _taskManager.Write(
                $"Password Update Date: {password.UpdatedDate}, Current Date: {DateTimeOffset.UtcNow.DateTime}, Rotate Interval: {deviceSettings.AutoRotateLocalAdminPasswordInterval}");
        }
        else
        {
            _taskManager.Write($"Password not found");
        }

        // The missing-password case has already been logged above, and no command is queued for
        // it.
        if (password == null)
        {
            return;
        }

        // TimeSpan.Days counts whole days only. With a 7-day interval, a password updated 7 days
        // and 2 hours ago triggers a rotation, while one updated 6 days and 23 hours ago does not.
        if ((DateTimeOffset.UtcNow.DateTime - password.UpdatedDate).Days
            >= deviceSettings.AutoRotateLocalAdminPasswordInterval
            )
        {
            try
            {
                _windowsAgentController.Value.AddDeviceCommand(
                    deviceInfo.ID,
                    new RenewLocalAdminPasswordCommand()
                    {
                        LocalAdmin = deviceSettings.DeviceLocalAdmin
                    }, true
                );

                _taskManager.Write("Device " + deviceInfo.Name + " - RenewLocalAdminPasswordCommand has been sent");
            }
            catch (Exception ex)
            {
                // A failure to queue the command is logged with the full exception text, and the
                // device loop continues.
                _taskManager.WriteWarning(ex.ToString());
            }
        }
    }
}
