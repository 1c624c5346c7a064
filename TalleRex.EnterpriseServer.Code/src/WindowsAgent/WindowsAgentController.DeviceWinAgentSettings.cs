/*
 * Reads and assigns Windows agent settings profiles for devices. Most reads end in
 * `_windowsAgentService.GetWinAgentSettingsBySettingId`, called with an organization item id, an
 * optional profile id and a device type. Assigning a profile follows a fixed sequence: store the
 * assignment, queue a `RepairSettingsCommand`, move the device's group in the online services
 * controller, then start a group sync. The guid-based organization settings read keeps the
 * assembled settings, and recent failures, in the shared `_agentHotPathCache`, and hands out a
 * JSON clone. Per-user and process ring values are then written onto that clone. The process ring
 * state is cached per device and the service level coverage per organization, each for five
 * minutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Runs inside a task keyed by the device id; any exception is written to the task and
        /// rethrown. A null `settingId` returns before anything is read or written, though the task
        /// is still opened and disposed.
        /// </summary>
        public async Task SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            using (var task = this._taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_SETTING", deviceId.ToString()))
            {
                try
                {
                    if (settingId == null)
                        return;
                    
                    var device = GetDevice(deviceId);
                    // The profile must belong to the device's organization before anything is
                    // stored.
                    this.CheckSettingsBelongToOrganization(settingId, device.ItemID);
                    var settings = this.GetWinAgentSettings(settingId.Value);
                    // The current settings are read before the new assignment is written at the
                    // next step, so what reaches `ChangeDeviceGroup` describes the profile the
                    // device is leaving.
                    var currentSetting = this.GetWinAgentSettingsByDeviceGuid(device.Guid, false);
                    
                    this._windowsAgentDataProvider.SetDeviceWinAgentSettings(deviceId, settingId);
                    // The repair command carries the new profile built for this device guid and
                    // the profile's own `ItemId`, with an expiry from
                    // `GetSettingsCommandExpiredDateTimeUtc`.
                    this.AddDeviceCommand(deviceId, new RepairSettingsCommand() { Settings = this.GetOrgDeviceSettings(settings, device.Guid, settings.ItemId) }, true, null, GetSettingsCommandExpiredDateTimeUtc());
                    // If this awaited call throws, the stored assignment and queued command from
                    // the steps above remain; the exception goes to the catch block and is
                    // rethrown.
                    await this._microsoftOnlineServicesController.Value.ChangeDeviceGroup(device, currentSetting, settingId.Value);
                    // The sync covers the device's whole organization; the text only labels why it
                    // was started.
                    StartDevicesGroupSync(new[] { device.ItemID }, $"device Id={deviceId} moved to device profile Id={settingId.Value}");
                }
                catch (Exception ex)
                {
                    // The bare `throw` keeps the original stack trace after the error is recorded
                    // on the task.
                    this._taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public WinAgentSettings GetWinAgentSettingsByDevice(DeviceInfo device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            // Access is checked against the device's organization before any settings are
            // resolved.
            this._securityContext.CheckDeviceOrganizationAccess(device.ItemID);

            return this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, device.DeviceType);
        }

        public WinAgentSettings GetWinAgentSettingsByDevice(DeviceInfoLite device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            // Lite variant of the above. The caller has already loaded the device with org, settings id and type, so no separate fetch is needed.
            this._securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            return this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemId, device.SettingId, device.DeviceType);
        }

        /// <summary>
        /// Throws `ArgumentException` when no device matches the guid. When `includePasswords` is
        /// true, the ScreenConnect password in the result is replaced by the value read from the
        /// vault.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid deviceGuid, bool includePasswords)
        {
            // Use the cheap lite fetch here.
            var device = this.GetDeviceLite(deviceGuid);
            if (device == null)
            {
                throw new ArgumentException(String.Format("Can't find device by guid {0}", deviceGuid));
            }

            WinAgentSettings settings = this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemId, device.SettingId, device.DeviceType);

            // The vault is only called when the settings actually hold a ScreenConnect password
            // entry.
            if (includePasswords && settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
            {
                // get password from Key Vault
                settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = this.GetScreenConnectPasswordFromVault(settings);
            }

            return settings;
        }

        /// <summary>
        /// Uses the caller's device type instead of the stored one, while organization and profile
        /// id still come from the device record.
        /// </summary>
        public WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid deviceGuid, DeviceType deviceType)
        {
            var device = this.GetDeviceLite(deviceGuid);
            return this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemId, device.SettingId, deviceType);
        }

        [Obsolete("Use GetWinAgentSettingsByDeviceGuid")]
        public WinAgentSettings GetWinAgentSettingsByItemId(int itemId, DeviceType deviceType)
        {
            this._securityContext.CheckAccess(itemId);

            // Passes no profile id, unlike the device-based lookups that pass the device's
            // assigned one.
            return this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(itemId, null, deviceType);
        }

        /// <summary>
        /// Access to the organization is checked first, then ownership of the profile. The settings
        /// are built without a device guid.
        /// </summary>
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int settingId)
        {
            this._securityContext.CheckAccess(itemId);

            this.CheckSettingsBelongToOrganization(settingId, itemId);

            return this.GetOrgDeviceSettings(this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(itemId, settingId), null, itemId);
        }

        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
        {
            this._securityContext.CheckAccess(itemId);

            // Ownership is checked before the try block, so a profile from another organization
            // fails without the extra logging below.
            this.CheckSettingsBelongToOrganization(settingId, itemId);

            try
            {
                return this.GetOrgDeviceSettings(this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(itemId, settingId, deviceType), null, itemId);
            }
            catch (Exception ex)
            {
                // A separate task is opened only to record the failing inputs and the error. The
                // inner catch drops any logging failure, so the exception rethrown below is always
                // the original one.
                using (this._taskManager.StartTask("WINDOWS_AGENT","GetOrganizationDeviceSettingsBySettingId"))
                {
                    try
                    {
                        this._taskManager.Write($"ItemId: {itemId}, SettingId: {settingId}, DeviceType: {deviceType}");
                        this._taskManager.WriteError(ex);
                    }
                    catch
                    {
                        // Ignored
                    }
                }
                throw;
            }
        }

        [Obsolete("Use GetOrganizationDeviceSettingsByDeviceGuid")]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login)
        {
            // The organization comes from the Exchange account found by login, and the account's
            // organization is then access-checked.
            var accLite = this._exchangeServerController.Value.GetNotDeletedSimpleExchangeAccountLite(login);
            this._securityContext.CheckAccess(accLite.ItemID);
            return this.GetOrgDeviceSettings(this.GetWinAgentSettingsByItemId(accLite.ItemID, deviceType), null, accLite.ItemID);
        }

        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid, int? orgItemId = null)
        {
            // `orgItemId`, when given, replaces the device's own organization for the cache key
            // and the settings lookup below.
            var device = GetDeviceLite(deviceGuid) ?? throw new ArgumentException($"Can't find device by guid {deviceGuid}");

            // Cheap hot-path cache. Settings are static per (org, settings profile, device type, Intune state). User-specific overrides (drive mapping, remote app folder, primary user) are applied below regardless of cache hit, since they depend on which user is currently signed in.
            var orgKey = orgItemId ?? device.ItemId;
            // Every field that changes the assembled settings is part of the key. Example:
            // organization 12, profile 3, device type 1, Intune joined, no location gives
            // `agent_orgdevicesettings_12_3_1_True_0_` followed by the two readiness values as
            // integers.
            var cacheKey = $"agent_orgdevicesettings_{orgKey}_{device.SettingId}_{(int)device.DeviceType}_{device.IsJoinedToIntune}_{device.OrganizationLocationId ?? 0}_{(int)device.CloudUpdateReadiness}_{(int)device.CloudUpdateReadinessReasons}";

            if (!_agentHotPathCache.TryGetValue(cacheKey, out OrganizationDeviceSettings orgDeviceSettings))
            {
                // A recent resolve failure for the same settings short circuits here, so a device with broken settings does not re-run the full join and error path on every poll. The entry expires on its own.
                var failureKey = cacheKey + "_failed";
                // A cached failure is rethrown wrapped, with the original as inner exception,
                // until the entry expires after `SettingsFailureCacheTime`.
                if (_agentHotPathCache.TryGetValue(failureKey, out Exception cachedFailure))
                {
                    throw new InvalidOperationException($"The settings of device {deviceGuid} could not be assembled a moment ago; not tried again for up to {(int)SettingsFailureCacheTime.TotalSeconds} seconds. {cachedFailure.Message}", cachedFailure);
                }

                try
                {
                    var settings = this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(orgKey, device.SettingId, device.DeviceType);
                    if (settings == null)
                    {
                        throw new ArgumentException($"Can't load settings for device by guid {deviceGuid}");
                    }
                    // The override `orgItemId` is passed as given, possibly null, not the resolved
                    // `orgKey`.
                    orgDeviceSettings = this.GetOrgDeviceSettings(settings, deviceGuid, orgItemId, device);
                }
                catch (Exception ex)
                {
                    // The failure is cached before rethrowing, so the next poll with the same key
                    // short circuits above.
                    _agentHotPathCache.Set(failureKey, ex, SettingsFailureCacheTime);
                    throw;
                }
                // Only a successfully assembled result reaches the five-minute cache.
                _agentHotPathCache.Set(cacheKey, orgDeviceSettings, TimeSpan.FromMinutes(5));
            }

            // A clone is taken even right after a cache miss, so the cached instance is never
            // handed to a caller.
            var result = CloneOrganizationDeviceSettings(orgDeviceSettings);

            // Per-device overrides that mutate the result in place. Both the cached settings and this clone carry the base organization value; the override mutates the clone only so the cached value is never affected.
            this.SetUserDeviceSettings(deviceGuid, result);
            // The ring uses the device's own organization, even when `orgItemId` overrode it
            // above. It reads the organization mode and threshold already present on the clone.
            this.ApplyProcessRing(deviceGuid, device.ItemId, result);

            return result;
        }

        /// <summary>
        /// Resolves the process ring diagnostic for the device and writes it onto the returned settings. The result is not cached on the shared settings object, because it depends on the device, not the organization: the ring state is cached per device for five minutes and the service level coverage per organization.
        /// </summary>
        private void ApplyProcessRing(Guid deviceGuid, int orgItemId, OrganizationDeviceSettings settings)
        {
            try
            {
                // Both inputs come from the organization settings on the passed object, so this
                // must run after the clone is filled.
                var ring = this.ResolveProcessRing(deviceGuid, orgItemId, settings.DiagnosticsProcessRingOrganizationMode, settings.DiagnosticsProcessRingHealthBandThreshold);
                settings.DiagnosticsProcessRing = ring.ResolvedMode;
                settings.DiagnosticsProcessRingSize = ring.RingSize;
            }
            catch (Exception ex)
            {
                // The settings request must not fail over this diagnostic. A ring that is off is the safe default.
                TalleRex.Base.Log.Log.WriteWarning($"Could not resolve the process ring for device {deviceGuid}; it stays off: {ex.Message}");
                // With the mode off, the ring size is reset to zero so the two fields stay
                // consistent.
                settings.DiagnosticsProcessRing = ProcessRingMode.Off;
                settings.DiagnosticsProcessRingSize = 0;
            }
        }

        /// <summary>
        /// Builds a per-device probe from the stored previous ring state, the device's DexBand and
        /// whether its OS caption marks a server. It adds organization coverage when needed and
        /// passes all of it to `DiagnosticsProcessRingResolver.Resolve`.
        /// </summary>
        private DeviceProcessRingInfo ResolveProcessRing(Guid deviceGuid, int orgItemId, ProcessRingMode organizationMode, DexBand threshold)
        {
            var deviceCacheKey = $"agent_processring_device_{deviceGuid}";
            if (!_agentHotPathCache.TryGetValue(deviceCacheKey, out (ProcessRingMode? State, DexBand? DexBand, bool IsServer) probe))
            {
                // The previous state is null when the device has no stored settings row.
                var previousState = this._windowsAgentDataProvider.GetDeviceSettingsByGuid(deviceGuid)?.DiagnosticsProcessRing;

                using (EnterpriseServerContext entities = this._dbContextFactory.Create())
                {
                    // When no device row matches, both the band and the OS caption are null, and
                    // the null caption is passed to `IsServer` as is.
                    var device = entities.DeviceInfo.Where(i => i.Guid == deviceGuid).Select(i => new { i.DexBand, i.OsCaption }).FirstOrDefault();
                    probe = (previousState, (DexBand?)device?.DexBand, DiagnosticsProcessRingResolver.IsServer(device?.OsCaption));
                    // The probe tuple is cached even when built from a missing device, for the
                    // same five minutes.
                    _agentHotPathCache.Set(deviceCacheKey, probe, TimeSpan.FromMinutes(5));
                }
            }
            var (state, dexBand, isServer) = probe;

            // The service level lookup runs the agent template and its settings joins, so it is only paid when coverage can change the outcome.
            var covered = false;
            // Coverage can only change the outcome in band mode. Example: organization mode `Off`
            // and previous state `Off` leaves `covered` false without any lookup.
            if (organizationMode == ProcessRingMode.EnabledFromBand || state == ProcessRingMode.EnabledFromBand)
            {
                var coverageCacheKey = $"agent_processring_covered_{orgItemId}";
                // Coverage is cached per organization, independently of the device probe.
                if (!_agentHotPathCache.TryGetValue(coverageCacheKey, out covered))
                {
                    covered = this._deviceAutoDeepDiveService.Value.IsServiceLevelCovered(orgItemId);
                    _agentHotPathCache.Set(coverageCacheKey, covered, TimeSpan.FromMinutes(5));
                }
            }

            return DiagnosticsProcessRingResolver.Resolve(organizationMode, threshold, state, dexBand, covered, isServer);
        }

        /// <summary>
        /// Checks access to the device's organization, then resolves its ring fresh for display.
        /// </summary>
        public DeviceProcessRingInfo GetDeviceProcessRing(int deviceId)
        {
            // Operator facing single device resolution for the device detail badge and hourly refresh.
            var device = this.GetDeviceLite(deviceId);
            this._securityContext.CheckDeviceOrganizationAccess(device.ItemId);

            // This call already runs `ApplyProcessRing`, which may fill the device probe cache.
            // The removal below therefore has to come after it, so the resolve that follows
            // re-reads the database.
            var settings = this.GetOrganizationDeviceSettingsByDeviceGuid(device.Guid);

            // Drop the cached device ring state so a fresh badge read reflects the current state.
            _agentHotPathCache.Remove($"agent_processring_device_{device.Guid}");

            // The organization mode and threshold are taken from the settings just returned, so
            // they match what the device would receive.
            return this.ResolveProcessRing(device.Guid, device.ItemId, settings.DiagnosticsProcessRingOrganizationMode, settings.DiagnosticsProcessRingHealthBandThreshold);
        }

        /// <summary>
        /// Returns a copy of the settings with the device's cloud update readiness and the cloud update mode derived from it, so device specific readiness does not alter the cached organization settings.
        /// </summary>
        private static OrganizationDeviceSettings WithDeviceCloudUpdateReadiness(OrganizationDeviceSettings settings, CloudUpdateReadiness readiness, CloudUpdateReadinessReasons reasons)
        {
            // The copy is changed, leaving the passed settings untouched.
            var clone = CloneOrganizationDeviceSettings(settings);
            clone.CloudUpdateReadiness = readiness;
            clone.CloudUpdateReadinessReasons = reasons;
            // The mode combines the organization template mode with this device's readiness. It
            // falls back to `WindowsUpdate` when the settings carry no cloud update settings.
            clone.CloudUpdateMode = CloudUpdateModeResolver.GetEffectiveMode(
                settings.CloudUpdateTemplateMode,
                readiness,
                settings.CloudUpdateSettings?.FallbackMode ?? CloudUpdateFallbackModeEnum.WindowsUpdate);
            // The WSUS flag follows the derived mode, not the template mode.
            clone.WsusServerEnabled = clone.CloudUpdateMode == CloudUpdateModeEnum.Wsus;
            return clone;
        }

        /// <summary>
        /// Deep-copy via JSON round-trip so callers can mutate the returned settings without touching the cached instance.
        /// </summary>
        private static OrganizationDeviceSettings CloneOrganizationDeviceSettings(OrganizationDeviceSettings source)
            => JsonConvert.DeserializeObject<OrganizationDeviceSettings>(JsonConvert.SerializeObject(source));

        /// <summary>
        /// Any exception is written to the task and swallowed, so the caller still receives the
        /// organization values unchanged.
        /// </summary>
        void SetUserDeviceSettings(Guid deviceGuid, OrganizationDeviceSettings settings)
        {
            // Applies the user-specific settings of the latest user seen on the device.
            try
            {
                var device = GetDeviceLite(deviceGuid, false);
                // An unknown device leaves the settings as they are.
                if (device == null)
                {
                    return;
                }

                int accountId;
                using (EnterpriseServerContext entities = this._dbContextFactory.Create())
                {
                    // Resolve through FirstOrDefault instead of SingleOrDefault so a (DeviceId, LastHeartbeat) collision can't fail the request as InvalidOperationException.
                    // Takes the latest user row at or after the device's last heartbeat.
                    var currentUser = entities.DeviceUsers
                        .Where(du => du.DeviceId == device.Id && du.LastHeartbeat >= device.LastHeartbeat)
                        .OrderByDescending(du => du.LastHeartbeat)
                        .Select(du => du.AccountID)
                        .FirstOrDefault();
                    // No matching user row gives a null account id, read here as 0.
                    accountId = currentUser ?? 0;
                }

                // With no known user, no per-user override applies.
                if (accountId <= 0)
                {
                    return;
                }

                var account = this._exchangeServerController.Value.GetAccountById(accountId);
                // A user found in another organization gets that organization's values below.
                if (account == null || account.ItemId == device.ItemId)
                {
                    // The user belongs to the device's organization; the settings carried by the payload apply unchanged.
                    return;
                }

                // The user's organization is looked up without a profile id and with the device's
                // type. An unset boolean becomes false.
                var userRepairSettings = this._windowsAgentService.Value.GetWinAgentSettingsBySettingId(account.ItemId, null, device.DeviceType);
                settings.DriveMappingEnabled = userRepairSettings[WinAgentSettingsKey.DriveMapping].BoolValue ?? false;
                // The drive mapping provider comes from the device, not from the user's
                // organization settings.
                settings.DriveMappingProvider = this._windowsAgentDataProvider.GetDriveMappingProvider(deviceGuid);
                settings.RemoteAppFolderEnabled = userRepairSettings[WinAgentSettingsKey.RemoteAppFolder].BoolValue ?? false;
                settings.RemoteAppFolderName = userRepairSettings[WinAgentSettingsKey.RemoteAppFolderName].StringValue;
            }
            catch (Exception ex)
            {
                this._taskManager.WriteError(ex, "Can't get User Device Settings");
            }
        }

        /// <summary>
        /// Returns two entries, TSPrint then TSScan, built from the device's current settings
        /// without passwords.
        /// </summary>
        public List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid)
        {
            var appEntities = new List<AppEntity>();
            var currentSetting = this.GetWinAgentSettingsByDeviceGuid(deviceGuid, false);

            // The entry's name is the setting key and its string value is the setting's value. The
            // parent fields describe the matching enabled switch, with an unset value read as
            // false.
            appEntities.Add(new AppEntity
            {
                Name = currentSetting[WinAgentSettingsKey.TsPrinterUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = currentSetting[WinAgentSettingsKey.TsPrinterUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSPrint Client",
                PName = currentSetting[WinAgentSettingsKey.TsPrintEnabled].Key,
                PChecker = currentSetting[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? false,
                PEnabled = currentSetting[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl
            });

            // Same shape as the TSPrint entry, built from the scan URL and scan switch.
            appEntities.Add(new AppEntity
            {
                Name = currentSetting[WinAgentSettingsKey.TsScanUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = currentSetting[WinAgentSettingsKey.TsScanUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSScan Client",
                PName = currentSetting[WinAgentSettingsKey.TsScanEnabled].Key,
                PChecker = currentSetting[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? false,
                PEnabled = currentSetting[WinAgentSettingsKey.TsScanEnabled].AllowUserControl
            });

            return appEntities;
        }

        /// <summary>
        /// The access check runs only for a positive id; a null or non-positive id goes to the
        /// provider without a check.
        /// </summary>
        public List<WinAgentSettingsDataModel> GetWinAgentSettingsDataList(int? itemId)
        {
            if (itemId > 0)
            {
                this._securityContext.CheckAccess(itemId.Value);
            }

            var result = new List<WinAgentSettingsDataModel>();

            var dataTable = this._windowsAgentDataProvider.GetWinAgentSettingsDataSource(itemId);

            // A missing or empty table gives an empty list, never null.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return result;
            }

            foreach (DataRow row in dataTable.Rows)
            {
                // Each row is mapped to the data model via `GetInstanceByRow`.
                result.Add(row.GetInstanceByRow<WinAgentSettingsDataModel>());
            }

            return result;
        }

        /// <summary>
        /// Writes the Intune compliance exclusion flag, reason and updater for one device inside a
        /// task keyed by the device id. Failures are written to the task and rethrown.
        /// </summary>
        public void UpdateDeviceExclusionReasonData(int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy)
        {
            using (_taskManager.StartTask("DEVICE", "UPDATE_EXCLUSION_REASON_DATA", deviceId))
            {
                try
                {
                    _windowsAgentDataProvider.UpdateDeviceExclusionReasonData(deviceId, excludeFromIntuneCompliance, exclusionReason, exclusionReasonUpdatedBy);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
