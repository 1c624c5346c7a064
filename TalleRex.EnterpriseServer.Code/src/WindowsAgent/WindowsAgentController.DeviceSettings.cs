/*
 * Handles per-device agent settings: saving them, reading them with backup-report policy defaults
 * and quota limits applied, agent callbacks such as password changes and last-connection results,
 * and Office 365 edition detection. Saving runs in a fixed order: the stored settings are checked
 * against the incoming ones, the auto-diagnosis exclusion audit is applied, the settings are
 * stored, and only then are commands queued for the device. Reads go through
 * `_windowsAgentDataProvider`, and most public entry points first pass a `_securityContext` access
 * check. Operations that need a log open a `_taskManager` task, and O365 detection shares
 * `_agentHotPathCache`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Providers.Base.Exceptions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Called when the agent reports a password change. The username is logged but the password
        /// never is. It returns quietly when the device is unknown or password sync is off.
        /// </summary>
        public void PasswordChangeNotify(Guid deviceGuid, string username, string password)
        {
            using (_taskManager.StartTask("ORGANIZATION", "ADSYNC_PASSWORD_CHANGE_NOTIFY"))
            {
                _taskManager.Write("DeviceGuid: {0}", deviceGuid.ToString());
                _taskManager.Write("Username: {0}", username);

                // A null device ends the task without an error, so an unknown GUID is not reported
                // back to the caller.
                var device = GetDeviceLite(deviceGuid);
                if (device == null)
                    return;

                DeviceSettings settings = _windowsAgentDataProvider.GetDeviceSettings(device.Id);

                if (!settings.AdSyncPass)
                {
                    _taskManager.Write("SyncPass is disabled");
                    return;
                }

                // With AD enabled, the account is looked up by device id with a null item id;
                // otherwise by the organization item id with a null device id. Only positive ids
                // count as a match.
                var itemId = _windowsAgentDataProvider.AccountIdByUserPrincipalName(settings.AdEnabled ? device.Id : null, settings.AdEnabled ? null : device.ItemId, username);
                if (itemId > 0)
                    _organizationController.Value.SetUserPassword(device.ItemId, itemId, password, false, true);
                else
                    _taskManager.Write("Account not found");
            }
        }


        /// <summary>
        /// Loads the stored settings so that secrets left out of an edit can be kept. A JSON parse
        /// failure becomes business error -3950, and a kept secret whose target has changed becomes
        /// -3951. It returns the stored settings, which may be null. The loader is a parameter so
        /// this static check can run without a controller.
        /// </summary>
        internal static DeviceSettings LoadKeepableDeviceSettings(DeviceSettings incoming, Func<DeviceSettings> loadStored)
        {
            DeviceSettings stored;
            try
            {
                stored = loadStored();
            }
            catch (JsonException)
            {
                // Only JsonException is translated; any other failure from the loader propagates
                // unchanged.
                throw BusinessErrorCodes.Exception(-3950);
            }

            if (stored != null)
            {
                // The check is skipped when nothing is stored yet, so a first save never throws
                // -3951.
                var changedSecrets = incoming.KeptSecretsWithChangedTarget(stored);

                if (changedSecrets.Length > 0)
                {
                    throw BusinessErrorCodes.Exception(-3951);
                }
            }

            return stored;
        }

        public void SetDeviceSettings(int deviceId, DeviceSettings settings)
        {
            // Runs first, so a -3950 or -3951 failure aborts the save before anything is stored or
            // any command is queued.
            SecretFields.KeepExisting(settings, () => LoadKeepableDeviceSettings(settings,
                () => _windowsAgentDataProvider.GetDeviceSettings(deviceId)));

            // Runs before storing: a missing exclusion reason, or a failure while noting the
            // exclusion, leaves the stored settings untouched.
            ApplyAutoDiagnosisExclusion(deviceId, settings);

            _windowsAgentDataProvider.SetDeviceSettings(deviceId, settings);

            // Each command is built from the settings as just stored, so secrets kept from the
            // stored copy reach the device as well. The last argument is the negation of
            // AzureIotDisabled.
            AddDeviceCommand(deviceId, new SetAdSyncSettingsCommand()
            {
                IsEnabled = settings.AdEnabled,
                IsLdapsEnabled = settings.AdLdapsEnabled,
                Login = settings.AdLogin,
                Password = settings.AdPass,
                SyncPasswords = settings.AdSyncPass
            }, true, !settings.AzureIotDisabled);

            AddDeviceCommand(deviceId, new SetVeeamSettingsCommand()
            {
                ConnectionString = settings.GetVeeamConnectionString(),
                DatabaseType = settings.VeeamDatabaseType
            }, true, !settings.AzureIotDisabled);

            // When Veeam O365 is disabled, all three fields are sent as null rather than as the
            // stored values.
            AddDeviceCommand(deviceId, new SetVeeamO365SettingsCommand()
            {
                Url = settings.VeeamO365Enabled ? settings.VeeamO365ApiUrl : null,
                Login = settings.VeeamO365Enabled ? settings.VeeamO365ApiLogin : null,
                Password = settings.VeeamO365Enabled ? settings.VeeamO365ApiPass : null
            }, true, !settings.AzureIotDisabled);

            // Unlike the three commands above, the repair command carries an expiry time from
            // GetSettingsCommandExpiredDateTimeUtc.
            AddDeviceCommand(deviceId, new RepairSettingsCommand(),
                true, !settings.AzureIotDisabled,
                GetSettingsCommandExpiredDateTimeUtc());
        }

        /// <summary>
        ///     auto-diagnosis must not be silently switched off: excluding a device
        ///     requires a reason and records who said so and when.
        /// </summary>
        private void ApplyAutoDiagnosisExclusion(int deviceId, DeviceSettings settings)
        {
            // Whitespace-only counts as no reason, and surrounding spaces are trimmed, e.g. "
            // disk full " becomes "disk full".
            var reason = string.IsNullOrWhiteSpace(settings.AutoDiagnosisExclusionReason)
                ? null
                : settings.AutoDiagnosisExclusionReason.Trim();

            if (settings.AutoDiagnosisExcluded && reason == null)
                throw new BasePanelException("A reason is required to exclude a device from automatic diagnosis as an accepted problem.");

            // Previous may be null for a device with no stored settings; it is then treated as not
            // excluded with no reason.
            var previous = _windowsAgentDataProvider.GetDeviceSettings(deviceId);
            var previousReason = string.IsNullOrWhiteSpace(previous?.AutoDiagnosisExclusionReason)
                ? null
                : previous.AutoDiagnosisExclusionReason.Trim();

            // It counts as a change when the exclusion flag flips, or when the device stays
            // excluded and the trimmed reason differs by ordinal comparison. For example, "Disk
            // full" versus "disk full" counts as a change. Editing the reason of an included
            // device does not.
            var changed = (previous?.AutoDiagnosisExcluded ?? false) != settings.AutoDiagnosisExcluded
                          || (settings.AutoDiagnosisExcluded && !string.Equals(previousReason, reason, StringComparison.Ordinal));

            if (!changed)
            {
                // Nothing to audit: keep whatever the stored settings record.
                settings.AutoDiagnosisExclusionReason = previous?.AutoDiagnosisExclusionReason;
                // Any audit values in the incoming settings are replaced by the stored ones, so
                // the who and when change only on a real change.
                settings.AutoDiagnosisExclusionUpdatedByUserId = previous?.AutoDiagnosisExclusionUpdatedByUserId;
                settings.AutoDiagnosisExclusionUpdatedBy = previous?.AutoDiagnosisExclusionUpdatedBy;
                settings.AutoDiagnosisExclusionUpdatedOnUtc = previous?.AutoDiagnosisExclusionUpdatedOnUtc;
                return;
            }

            // The display name falls back in steps. An unknown user id 42 gives "user 42". An
            // empty first and last name gives the username. FirstName "Ann" with LastName "" gives
            // "Ann", because the joined name is trimmed.
            var userId = _securityContext.User.UserId;
            var user = _userController.Value.GetUser(userId);
            var updatedBy = user == null
                ? "user " + userId
                : (string.IsNullOrWhiteSpace((user.FirstName + " " + user.LastName).Trim())
                    ? user.Username
                    : (user.FirstName + " " + user.LastName).Trim());

            // Re-including a device clears the reason, but it still records who did it and when.
            settings.AutoDiagnosisExclusionReason = settings.AutoDiagnosisExcluded ? reason : null;
            settings.AutoDiagnosisExclusionUpdatedByUserId = userId;
            settings.AutoDiagnosisExclusionUpdatedBy = updatedBy;
            settings.AutoDiagnosisExclusionUpdatedOnUtc = DateTime.UtcNow;

            // The task name records the direction of the change, and the task is tied to the
            // device id.
            using (var task = _taskManager.StartTask("WINDOWS_AGENT",
                settings.AutoDiagnosisExcluded ? "DEVICE_AUTO_DIAGNOSIS_EXCLUDED" : "DEVICE_AUTO_DIAGNOSIS_INCLUDED",
                deviceId))
            {
                _taskManager.WriteParameter("DeviceId", deviceId);
                _taskManager.WriteParameter("By", updatedBy);
                if (settings.AutoDiagnosisExcluded)
                {
                    _taskManager.WriteParameter("Reason", reason);
                    // The async note is awaited synchronously inside the task; if it throws, the
                    // exception leaves SetDeviceSettings before the settings are stored.
                    _deviceDiagnosisTicketService.Value
                        .NoteExclusionAsync(deviceId, DeviceAutoDeepDiveService.DescribeExclusion(settings))
                        .GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// Returns the stored settings as they are, with no policy defaults or quota limits
        /// applied; for those, see GetDeviceSettingsWithPolicies.
        /// </summary>
        public DeviceSettings GetDeviceSettings(int deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);
            return _windowsAgentDataProvider.GetDeviceSettings(deviceId);
        }

        /// <summary>
        /// Resolves whose policy applies. The device's user is used, and user 1 stands in when
        /// there is none. A user without the override quota falls back to their owner, and again to
        /// 1 when there is no owner. Unset values default to 10, 1, 1 and 10 days or counts, with
        /// customer override allowed.
        /// </summary>
        public BackupReportPolicy GetDeviceBackupReportPolicy(int deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);
            var userId = _windowsAgentDataProvider.GetDeviceUserId(deviceId);

            if (userId == 0)
                userId = 1;

            //if override quota is not configured they can't modify settings, so they can't override the BRILALIN defaults
            if (userId != 1 && !CheckDeviceBackupSettingsOverrideQuota(deviceId))
            {
                userId = _userController.Value.GetUserOwnerById(userId).GetValueOrDefault();
                if (userId == 0)
                    userId = 1;
            }

            UserSettings _settings = _userController.Value.GetUserSettingsBehalfOfUser(
                userId, UserSettings.DEVICE_BACKUP_REPORT_POLICY);
            return new BackupReportPolicy
            {
                MaxLastSeenDaysCount = _settings.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT, 10),
                MinRestorePointsCount = _settings.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT, 1),
                MinValidCopyCount = _settings.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_COPIES_COUNT, 1),
                MinRpoDaysAllowed = _settings.GetInt(UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RPO_DAYS_ALLOWED, 10),
                AllowCustomerOverride = _settings.GetBoolOrDefault(UserSettings.DEVICE_BACKUP_REPORT_POLICY_ALLOW_CUSTOMER_OVERRIDE, true)
            };
        }

        /// <summary>
        /// Fills Veeam report thresholds from the policy using the same user resolution as
        /// GetDeviceBackupReportPolicy, then strips Veeam settings when the device lacks the quota.
        /// Only the returned object changes; nothing is written back.
        /// </summary>
        public DeviceSettings GetDeviceSettingsWithPolicies(int deviceId, bool checkQuota = true)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            var info = _windowsAgentDataProvider.GetDeviceSettings(deviceId);
            // Lazy ensures the user lookup and policy query run once. Its first use is the
            // override check below, which always runs.
            var settings = new Lazy<UserSettings>(() =>
            {
                var userId = _windowsAgentDataProvider.GetDeviceUserId(deviceId);

                if (userId == 0)
                    userId = 1;

                //if override quota is not configured they can't modify settings, so they can't override the BRILALIN defaults
                if (userId != 1 && !CheckDeviceBackupSettingsOverrideQuota(deviceId))
                {
                    userId = _userController.Value.GetUserOwnerById(userId).GetValueOrDefault();
                    if (userId == 0)
                        userId = 1;
                }

                return _userController.Value.GetUserSettingsBehalfOfUser(
                    userId, UserSettings.DEVICE_BACKUP_REPORT_POLICY);
            });

            // When customer override is disallowed, the device's own values are cleared so that
            // the policy values below replace them.
            if (!settings.Value.GetBoolOrDefault(UserSettings.DEVICE_BACKUP_REPORT_POLICY_ALLOW_CUSTOMER_OVERRIDE, true))
            {
                //forcing default settings if customer override is disallowed
                info.VeeamMaxLastSeenDaysCount = null;
                info.VeeamMinCopiesCount = null;
                info.VeeamMinRestorePointsCount = null;
                info.VeeamMinRpoDaysAllowed = null;
            }

            //overriding settings saved on device by policy if it is set
            info.VeeamMaxLastSeenDaysCount = info.VeeamMaxLastSeenDaysCount ?? settings.Value.GetInt(
                UserSettings.DEVICE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT, 10);

            info.VeeamMinCopiesCount = info.VeeamMinCopiesCount ?? settings.Value.GetInt(
                UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_COPIES_COUNT, 1);

            info.VeeamMinRestorePointsCount = info.VeeamMinRestorePointsCount ?? settings.Value.GetInt(
                UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT, 1);

            info.VeeamMinRpoDaysAllowed = info.VeeamMinRpoDaysAllowed ?? settings.Value.GetInt(
                UserSettings.DEVICE_BACKUP_REPORT_POLICY_MIN_RPO_DAYS_ALLOWED, 10);


            //unsetting local Veeam settings by default if customer has no quota
            if (checkQuota && !this.CheckVeeamQuota(deviceId))
            {
                info.VeeamEnabled = false;
                info.VeeamDatabaseType = VeeamDatabaseType.MsSql;
                info.VeeamServer = null;
                info.VeeamDb = null;
                info.VeeamLogin = null;
                info.VeeamPass = null;
                info.VeeamTrusted = true;
            }

            // The same quota gate applies to Veeam O365; CheckVeeamQuota is evaluated again here,
            // repeating its device, organization and package lookups.
            if (checkQuota && !this.CheckVeeamQuota(deviceId))
            {
                info.VeeamO365Enabled = false;
                info.VeeamO365ApiUrl = null;
                info.VeeamO365ApiLogin = null;
                info.VeeamO365ApiPass = null;
            }

            return info;
        }

        /// <summary>
        /// Uses the all-organizations access check by GUID, as do the two result updates below.
        /// </summary>
        public void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
        {
            _securityContext.CheckDeviceAccessAllOrganizations(guid);
            _windowsAgentDataProvider.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);
        }

        public void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
        {
            _securityContext.CheckDeviceAccessAllOrganizations(guid);
            _windowsAgentDataProvider.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);
        }

        public void UpdateDeviceSettingsVeeamO365LastConnectResult(Guid guid, bool result, string message)
        {
            _securityContext.CheckDeviceAccessAllOrganizations(guid);
            _windowsAgentDataProvider.UpdateDeviceSettingsVeeamO365LastConnectResult(guid, result, message);
        }

        /// <summary>
        /// Passes only when the allocated value is 1 or more; unlike CheckIfQuotaSet, a value of -1
        /// does not pass here.
        /// </summary>
        bool CheckVeeamQuota(int deviceId)
        {
            var deviceInfo = GetDeviceLite(deviceId);
            Organization org = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemId, false);
            return _packageController.Value.GetPackageContext(org.PackageId, false).Quotas["HostedSolution.DeviceBackupReportEnabled"].QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// True only when at least one of the five storage quotas is set and the package also has
        /// the CynedexCloudFolders group. A null device, a default item id, or any exception yields
        /// false.
        /// </summary>
        private bool CheckCloudFoldersQuota(DeviceInfoLite deviceInfo)
        {
            if (deviceInfo == null || deviceInfo.ItemId == default)
                return false;

            try
            {
                var org = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemId, false);

                return (CheckIfQuotaSet("EnterpriseStorage.PersonalFolders", org.PackageId) ||
                       CheckIfQuotaSet("EnterpriseStorage.DiskStorageSpace", org.PackageId) ||
                       CheckIfQuotaSet("EnterpriseStorage.Folders", org.PackageId) ||
                       CheckIfQuotaSet("EnterpriseStorage.PersonalFoldersDiskStorageSpace", org.PackageId) ||
                       CheckIfQuotaSet("EnterpriseStorage.DriveMaps", org.PackageId)) &&
                   _packageController.Value.GetPackageContext(org.PackageId, false).Groups.ContainsKey("CynedexCloudFolders");
            }
            catch
            {
                return false;
            }
        }

        private bool CheckIfQuotaSet(string quotaName, int packageId)
        {
            var quota = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(packageId, quotaName);
            // -1 is treated as set, alongside any positive allocation; 0 is not.
            return quota.QuotaAllocatedValue == -1 || quota.QuotaAllocatedValue > 0;
        }

        /// <summary>
        /// Missing device, organization or package context each yield false, and the first two also
        /// log a warning. Uses the cached package context.
        /// </summary>
        private bool CheckDeviceBackupSettingsOverrideQuota(int deviceId)
        {
            var deviceInfo = GetDeviceLite(deviceId);
            if (deviceInfo is null)
            {
                _taskManager.WriteWarning($"CheckOverrideSettingsQuota: device with id {deviceId} is null");
                return false;
            }

            var org = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemId, false);
            if (org is null)
            {
                _taskManager.WriteWarning($"CheckOverrideSettingsQuota: org with ItemId {deviceInfo.ItemId} is null");
                return false;
            }

            //checking if override default settings setting for more than 1
            var packageContext = _packageController.Value.GetCachedPackageContext(org.PackageId, true);
            if (packageContext is null)
                return false;

            // If Quotas or the quota entry is null, the lifted comparison with null is false.
            return packageContext.Quotas?["HostedSolution.DeviceBackupSettingsOverride"]?.QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// Returns true at the first of the user's packages whose override allocation is 1 or more,
        /// and false when the user has no packages.
        /// </summary>
        private bool CheckDeviceBackupSettingsOverrideQuotaByUserId(int userId)
        {
            var packages = _packageController.Value.GetPackages(userId);
            foreach (var pkg in packages)
            {
                var overrideQuota = _packageController.Value.GetCachedPackageContext(pkg.PackageId, true)
                    .Quotas["HostedSolution.DeviceBackupSettingsOverride"].QuotaAllocatedValue;
                if (overrideQuota >= 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds two derived values to the stored settings. Any exception, including a failed access
        /// check, is logged in its own task and rethrown.
        /// </summary>
        public DeviceSettings GetDeviceSettingsByGuid(Guid guid)
        {
            try
            {
                _securityContext.CheckDeviceAccess(guid);

                // Get device settings
                DeviceSettings settings =
                    _windowsAgentDataProvider.GetDeviceSettingsByGuid(guid);

                settings.InstallO365 = GetO365Intallation(guid);

				using (EnterpriseServerContext context = _dbContextFactory.Create())
                {
                    // Takes the migration status of the matching device row with the latest
                    // heartbeat among accessible organizations; First throws when no such row
                    // exists.
                    settings.AzureAdMigrationStatus =
                        (AzureAdMigrationStatus)(OfAccessibleOrganizations(context.Device.Where(x => x.Guid == guid)))
                        .OrderByDescending(x => x.LastHeartbeat)
                        .Select(x => x.AzureAdMigrationStatus)
                        .First();
                }

                return settings;
            }
            catch (Exception exception)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceSettingsByGuid"))
                {
                    _taskManager.WriteError(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the Office 365 edition to install, or null when setup is off, there is no
        /// signed-in user, or there is no matching license. Failures are logged and yield null
        /// rather than propagating.
        /// </summary>
        private O365Version? GetO365Intallation(Guid guid)
        {
            try
            {
                var deviceInfo = GetDeviceLite(guid, false);

                if (deviceInfo == null)
                    return null;

                // The setup flag depends on item, setting id and device type, so all three form
                // the key; a cached value is reused for 15 minutes.
                var cachekey = $"agent_o365_setup_{deviceInfo.ItemId}_{deviceInfo.SettingId}_{(int)deviceInfo.DeviceType}";

                bool isO365Installed;
                if (!_agentHotPathCache.TryGetValue(cachekey, out isO365Installed))
                {
                    isO365Installed = _windowsAgentService.Value.GetWinAgentSettingsBySettingId(
                        deviceInfo.ItemId,
                        deviceInfo.SettingId,
                        deviceInfo.DeviceType)[WinAgentSettingsKey.SetupO365].BoolValue ?? false;

                    _agentHotPathCache.Set(cachekey, isO365Installed, TimeSpan.FromMinutes(15));
                }

                if (!isO365Installed)
                    return null;

                var device = GetDevice(guid, false);

                // A CurrentUserId of zero or less means no user to check licenses for.
                if (device == null || device.CurrentUserId <= 0)
                    return null;

                var userAccounts = _microsoftOnlineServicesController.Value.GetUserO365Licenses(device.ItemID, device.CurrentUserId);

                if (!userAccounts.Any())
                    return null;

                // Offers that fail to resolve, or that have no resource groups, are dropped before
                // flattening.
                var accusedResourceGroups = userAccounts
                                                .Select(l =>
                                                        _microsoftOnlineServicesController.Value.GetO365Offer(l.OfferId))
                                                .Where(o => o?.ResourceGroups != null)
                                                .SelectMany(o => o.ResourceGroups)
                                                .ToArray();

                // ProfessionalPlus is checked first, so a user holding both kinds of license gets
                // ProfessionalPlus.
                if (accusedResourceGroups.Any(g => g.Name == "Office365ProfessionalPlus"))
                    return O365Version.ProfessionalPlus;

                if (accusedResourceGroups.Any(g => g.Name == "Office365Business"))
                    return O365Version.Business;
            }
            catch (Exception exception)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetO365Installation"))
                {
                    _taskManager.WriteWarning($"guid = {guid}");
                    _taskManager.WriteError(exception);
                }
            }

            return null;
        }

        /// <summary>
        /// Both this method and ForceVeeamSync flag a full backup sync in the data layer before
        /// queuing their device command; they differ only in the command queued.
        /// </summary>
        public void ResetVeeamCheckpoint(int deviceId)
        {
            _windowsAgentDataProvider.ForceFullBackupSync(deviceId);
            AddDeviceCommand(deviceId, new ResetVeeamCheckpointCommand());
        }

        public void ForceVeeamSync(int deviceId)
        {
            _windowsAgentDataProvider.ForceFullBackupSync(deviceId);
            AddDeviceCommand(deviceId, new ForceVeeamSyncCommand());
        }
    }
}
