/*
 * Stores the device information that agents report and runs the follow-up work, alongside several
 * other per-device operations. SetInfo writes the new info through UpdateDeviceInfoCore and then
 * passes the resulting cache to PushMissingUpdatesNotificationIfNeeded. When the server-wide and
 * per-device geolocation settings allow it, SetInfo also resolves the device's external IP to a
 * geolocation record and may sync that IP to the IP-ban allow list. The notification path
 * throttles itself through _missingUpdatesNotifyPushedUtc, a per-device map of last push times
 * that is shared across calls. Most public methods log failures to the task manager and rethrow,
 * but the geolocation and notification steps log and swallow their errors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Net.Http;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.IpBanApi.Policies;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Core.Server.Client;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Re-applies the stored info of every device matching the filter. Unlike SetInfo, it
        /// passes updateStringInfo false and runs no notification or geolocation step afterwards.
        /// </summary>
        public void UpdateInfoOfAllDevices(Expression<Func<Data.Entity.Entities.DeviceInfoEntity, bool>> where)
        {
            using var context = _dbContextFactory.Create();
            var query = context.DeviceInfo.Where(where).Select(x => new
            {
                x.Id,
                x.Guid,
                info = EnterpriseServerContext.CYNEDEXDecryptBigString(x.Info) ?? x.Info
            });

            // Decryption runs inside the projection, so it happens when ToArray materialises the
            // query, and OpenCryptoKey has to wrap that call rather than the query definition. The
            // ?? keeps the stored Info when CYNEDEXDecryptBigString returns null.
            foreach (var item in context.OpenCryptoKey(() => query.ToArray()))
            {
                // Each device is updated one at a time, after the whole result set has been read
                // and decrypted into memory.
                UpdateDeviceInfo(item.Id, item.info, updateStringInfo: false);
            }
        }

        /// <summary>
        /// Returns 0 on every path that doesn't throw. Only failures in storing the info or in the
        /// notification call reach the outer catch; the geolocation block has its own handler.
        /// </summary>
        public int SetInfo(int deviceId, string info)
        {
            try
            {
                // The returned DeviceInfoCache feeds the notification check, so the info must be
                // stored first.
                var deviceInfo = UpdateDeviceInfoCore(deviceId, info, updateStringInfo: true);

                // This call catches and logs its own exceptions, so a notification failure never
                // fails SetInfo.
                PushMissingUpdatesNotificationIfNeeded(deviceId, deviceInfo);

                // The whole geolocation and IP-ban block is skipped when the server-wide
                // geolocation API is off, and any geolocation link already stored is left as it
                // is.
                if (_serverController.Value.CheckIfIpGeolocationAPIEnabled())
                {
                    try
                    {
                        var deviceLite = GetDeviceLite(deviceId);
                        // A device that can't be found still returns success, because its info has
                        // already been stored above.
                        if (deviceLite is null)
                            return 0;

                        var winAgentSettings = GetWinAgentSettingsByDevice(deviceLite);

                        // Only an explicit true turns on the lookup. Any other value goes to the
                        // else branch, which unlinks existing geolocation data.
                        if (winAgentSettings[WinAgentSettingsKey.GeolocationEnabled].BoolValue == true)
                        {
                            var newInfo = new Helper.ESDeviceInfoHelper(info);
                            var externalIp = newInfo.GetExternalIpAddress();

                            if (!string.IsNullOrWhiteSpace(externalIp))
                            {
                                var geolocationData = _serverController.Value.GetIpGeolocation(
                                    ipAddress: externalIp.Trim(),
                                    organizationItemId: deviceLite.ItemId);

                                // A record is linked only when the lookup returns one with a
                                // positive Id; a null result or Id 0 leaves the current link
                                // unchanged.
                                if (geolocationData?.Id > 0)
                                {
                                    UpdateDeviceIpGeolocationDataId(deviceId, geolocationData.Id);
                                }
                            }

                            // IP-ban: push the device's external IP to the allow list when enabled.
                            var ipBanPolicy = new IpAddressesSyncPolicyParameters(_securityContext.User.UserId, _userController.Value);
                            // Both the IP-ban feature and its realtime new-device option must be
                            // on before the IP is sent.
                            if (ipBanPolicy.IpBanEnabled && ipBanPolicy.SendNewDeviceIpAddressesToIpBanRealtime)
                            {
                                _ipBanService.Value.SyncAgentIpAddress(externalIp);
                            }
                        }
                        else
                        {
                            // The clear is written only when a link exists, which avoids a
                            // database write on every info update.
                            if (deviceLite.IpGeolocationDataId.HasValue)
                                UpdateDeviceIpGeolocationDataId(deviceId, ipGeolocationDataId: null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // ignore exceptions
                        using (_taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_INFO_POPULATE_GEOLOCATION_DATA", deviceId))
                        {
                            // Geolocation errors are recorded under their own task and swallowed,
                            // so the stored info stands and SetInfo still returns 0.
                            _taskManager.WriteError(ex, $"Error on populating geolocation data for device ip. Device ID '{deviceId}'");
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                // The task is opened only on failure, so a successful call writes no task log.
                using (_taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_INFO", deviceId))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues a NotifyMissingUpdatesCommand when critical updates are past their SLA or the OS
        /// is outdated and the check is enabled. Pushes are limited to one per window per device.
        /// </summary>
        private void PushMissingUpdatesNotificationIfNeeded(int deviceId, DeviceInfoCache deviceInfo)
        {
            try
            {
                // Detect both missing updates and an outdated OS
                bool isOsOutdated = deviceInfo.OsCaption != null && !deviceInfo.IsOperationSystemMeetSla;

                // If no missing updates AND OS is up-to-date, clear tracking and return
                if (deviceInfo.CriticalUpdatesEarliestDate is null && !isOsOutdated)
                {
                    // Clearing the last push time means the next problem found for this device is
                    // notified at once, with no throttle wait.
                    _missingUpdatesNotifyPushedUtc.TryRemove(deviceId, out _);
                    return;
                }

                // Don't push notification if reboot is pending
                if (deviceInfo.RebootPending)
                    return;

                // A missing device returns without touching the tracking entry.
                var deviceLite = GetDeviceLite(deviceId);
                if (deviceLite is null)
                    return;

                var winAgentSettings = GetWinAgentSettingsByDevice(deviceLite);
                var patchMgmt = winAgentSettings[WinAgentSettingsKey.WindowsPatchManagement]?.Get<WindowsPatchManagement>();

                // Only explicit settings with notifications off suppress the push. When there are
                // no patch management settings at all, the code continues with a 30-day SLA
                // default.
                if (patchMgmt is not null && !patchMgmt.SendNotificationWhenUpdatesMissSla)
                {
                    _missingUpdatesNotifyPushedUtc.TryRemove(deviceId, out _);
                    return;
                }

                // Resolve the effective SLA window honouring the Cloud Update mode.
                var slaForDays = patchMgmt?.SLAForNumberOfDays ?? 30;
                // cloudUpdateSettings may be null; the ?. below then falls back to the default
                // FallbackMode.
                var cloudUpdateSettings = winAgentSettings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>();
                // The effective mode combines the configured mode with the device's readiness and
                // the fallback mode, and it decides which SLA day count applies below.
                var effectiveCloudUpdateMode = CloudUpdateModeResolver.GetEffectiveMode(
                    winAgentSettings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>(),
                    deviceLite.CloudUpdateReadiness,
                    cloudUpdateSettings?.FallbackMode ?? default);
                // Lateness is judged against local time (DateTime.Now), while the throttle below
                // uses UTC.
                var hasMissingUpdatesPastSla =
                    TalleRex.EnterpriseServer.Base.WindowsAgent.Base.CloudUpdateSlaRules.IsCriticalUpdateLate(
                        deviceInfo.CriticalUpdatesEarliestDate,
                        TalleRex.EnterpriseServer.Base.WindowsAgent.Base.CloudUpdateSlaRules.GetCriticalUpdateSlaDays(
                            slaForDays, effectiveCloudUpdateMode, cloudUpdateSettings),
                        DateTime.Now);

                // An outdated OS counts only when the update settings exist and CheckOSVersion is
                // true. Missing settings count as false.
                var checkOsVersion = winAgentSettings[WinAgentSettingsKey.WindowsUpdateSettings]?.Get<WindowsUpdateSettings>()?.CheckOSVersion == true;

                // Trigger notification if either condition is true
                if (!hasMissingUpdatesPastSla && !(checkOsVersion && isOsOutdated))
                {
                    // Reaching here with neither condition true resets the throttle, the same way
                    // a fully healthy device does.
                    _missingUpdatesNotifyPushedUtc.TryRemove(deviceId, out _);
                    return;
                }

                // An unset interval is passed as 0 to the normaliser, which decides the actual
                // interval.
                var intervalHours = WindowsPatchManagement.NormalizeSlaNotificationIntervalHours(patchMgmt?.SlaNotificationIntervalHours ?? 0);
                var utcNow = DateTime.UtcNow;

                if (_missingUpdatesNotifyPushedUtc.TryGetValue(deviceId, out var lastPushedUtc))
                {
                    // The throttle window is capped at 4 hours. For example, an interval of 24
                    // gives a 4-hour window, while an interval of 2 gives a 2-hour window.
                    var windowHours = Math.Min(intervalHours, 4);
                    if (utcNow - lastPushedUtc < TimeSpan.FromHours(windowHours))
                        return;

                    // TryUpdate replaces the time only if it still equals lastPushedUtc. When two
                    // calls race for the same device, only one of them queues the command.
                    if (!_missingUpdatesNotifyPushedUtc.TryUpdate(deviceId, utcNow, lastPushedUtc))
                        return;
                }
                else
                {
                    // The same guard applies to the first push: if another call added the entry
                    // first, this one backs off.
                    if (!_missingUpdatesNotifyPushedUtc.TryAdd(deviceId, utcNow))
                        return;
                }

                try
                {
                    // The command carries the normalised interval, not the capped throttle window.
                    AddDeviceCommand(deviceId, new NotifyMissingUpdatesCommand { IntervalHours = intervalHours });
                }
                catch
                {
                    // Removing the entry lets the next call retry at once. The rethrow lands in
                    // the outer catch, which logs it as a warning.
                    _missingUpdatesNotifyPushedUtc.TryRemove(deviceId, out _);
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method ends here as a warning and never reaches SetInfo.
                _taskManager.WriteWarning(ex, "PushMissingUpdatesNotificationIfNeeded failed for device {0}", deviceId.ToString());
            }
        }

        public int GetLocationByIPAddress(string ipAddress, int orgItemId)
        {
            // A direct pass-through to the data provider, with no access check or logging at this
            // level.
            return _windowsAgentDataProvider.GetLocationByIPAddress(ipAddress, orgItemId);
        }

        /// <summary>
        /// An unknown guid returns silently inside the task. Organisation access is checked against
        /// the device's own ItemId before anything is deleted.
        /// </summary>
        public void DeleteDevice(Guid guid)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "DELETE_DEVICE"))
            {
                _taskManager.WriteParameter("Guid", guid);

                try
                {
                    var deviceInfo = GetDeviceLite(guid);
                    if (deviceInfo is null)
                        return;

                    // The ItemID is written before the access check, so a denied attempt still
                    // records which organisation was targeted.
                    _taskManager.WriteParameter("ItemID", deviceInfo.ItemId);

                    //check
                    _securityContext.CheckDeviceOrganizationAccess(deviceInfo.ItemId);

                    _windowsAgentDataProvider.DeleteDevice(deviceInfo.Id);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public int SetDeviceAntivirusStatus(Guid guid, string status)
        {
            try
            {
                // Access is checked across all organisations by guid, because no organisation id
                // is passed in.
                _securityContext.CheckDeviceAccessAllOrganizations(guid);

                _windowsAgentDataProvider.SetDeviceAntivirusStatus(guid, status);

                return 0;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_ANTIVIRUS_STATUS", guid))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns 0 on success and rethrows any failure after logging it under its own task.
        /// </summary>
        public int SetDeviceApiKey(Guid guid, string apiKey, int? orgItemId = null)
        {
            try
            {
                _securityContext.CheckDeviceMutationAccess(guid, orgItemId);

                // The organisation item is verified only when a positive org id comes with a
                // non-empty key, so a clear request skips this check.
                if (orgItemId.HasValue && orgItemId.Value > 0 && !string.IsNullOrEmpty(apiKey))
                {
                    RequireOrganizationItem(
                        orgItemId.Value,
                        "SetDeviceApiKey",
                        guid);
                }

                // ApiKey mutation observability: every provisioning / rotation / clear is logged.
                // Only a non-reversible fingerprint of the new key is logged — the raw secret must
                // NEVER reach the log stream.
                LogDeviceApiKeyChanged(guid, orgItemId, apiKey);

                // The change is logged before it is stored, so a log entry exists even when the
                // store then fails.
                _windowsAgentDataProvider.SetDeviceApiKey(guid, apiKey, orgItemId);

                return 0;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_API_KEY", guid))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Structured observability for device ApiKey mutations: orgItemId (when known), the
        /// caller-supplied key state, and a non-reversible fingerprint of the new key — never the
        /// raw key. A cleared key is logged at warning level so it stands out.
        /// </summary>
        private void LogDeviceApiKeyChanged(Guid guid, int? orgItemId, string apiKey)
        {
            try
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_API_KEY", guid))
                {
                    try
                    {
                        // An empty or null key counts as a clear. The Action parameter and the
                        // branch below both follow from this.
                        string action = string.IsNullOrEmpty(apiKey) ? "Cleared" : "Set";
                        _taskManager.WriteParameter("DeviceGuid", guid);
                        _taskManager.WriteParameter("OrgItemId", orgItemId.HasValue ? orgItemId.Value.ToString(global::System.Globalization.CultureInfo.InvariantCulture) : "(not specified)");
                        _taskManager.WriteParameter("Action", action);
                        _taskManager.WriteParameter("ApiKeyFingerprint", ApiKeyFingerprint(apiKey));

                        if (action == "Cleared")
                        {
                            // Warning level so a cleared key stands out in the task log.
                            _taskManager.WriteWarning(
                                "Device ApiKey CLEARED server-side for device " + guid + ". " +
                                "Any running device still holding the old key will now fail " +
                                "authentication with 401 on every token request and cannot repair " +
                                "itself. If this was not a deliberate decommission, treat it as the " +
                                "start of a lockout and check whether a replacement key is " +
                                "subsequently issued and successfully delivered.");
                        }
                        else
                        {
                            // The fingerprint is computed a second time here for the message text,
                            // separately from the parameter written above.
                            _taskManager.Write(
                                "Device ApiKey set server-side for device " + guid +
                                ", fingerprint " + ApiKeyFingerprint(apiKey) + ".");
                        }
                    }
                    catch (Exception inner)
                    {
                        // Best-effort: observability must never fail the mutation itself.
                        _taskManager.WriteWarning(inner, "LogDeviceApiKeyChanged failed (non-fatal).");
                    }
                }
            }
            catch
            {
                // Outer guard: never let observability throw out of SetDeviceApiKey.
            }
        }

        /// <summary>
        /// Non-admins get null instead of an exception, and no task is started for them.
        /// </summary>
        public string GetLatestAgentVersionNumber()
        {
            if (_securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
                return null;

            using (_taskManager.StartTask("WINDOWS_AGENT", "GET_LATEST_VERSION"))
            {
                try
                {
                    return Code.System.Helpers.EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public string GetGeoLocationApiKey()
        {
            return _windowsAgentDataProvider.GetGeoLocationApiKey();
        }

        public async Task<decimal[]> GeocodeOrganizationLocation(int orgItemId, int organizationLocationId)
        {
            // Access is checked before any lookup, so a denied caller throws here rather than
            // getting null.
            _securityContext.CheckAccess(orgItemId);

            var orgLocation = _organizationController.Value.GetOrganizationLocation(orgItemId, organizationLocationId);
            var geoLocationApiKey = _windowsAgentDataProvider.GetGeoLocationApiKey();

            // Returns null without a network call when the location, its address or the API key is
            // missing.
            if (orgLocation is null || string.IsNullOrEmpty(orgLocation.Address) || string.IsNullOrEmpty(geoLocationApiKey))
                return null;

            // City, state and country are interpolated even when empty, so the query may hold
            // empty comma-separated parts.
            var locationString = $"{orgLocation.Address}, {orgLocation.City}, {orgLocation.State}, {orgLocation.Country}";

            try
            {
                // Both the query and the subscription key are URL-escaped, so commas and spaces in
                // the address are safe in the query string.
                var url = $"https://atlas.microsoft.com/search/address/json?api-version=1.0&query={Uri.EscapeDataString(locationString)}&subscription-key={Uri.EscapeDataString(geoLocationApiKey)}";
                var content = await GeocodingClient.GetStringAsync(url);

                // The anonymous template only gives the shape and types for deserialising. The
                // 1.0m values make lat and lon decimals and are never returned.
                var result = JsonConvert.DeserializeAnonymousType(content, new
                {
                    results = new[]
                    {
                        new
                        {
                            position = new
                            {
                                lat = 1.0m,
                                lon = 1.0m
                            }
                        }
                    }
                });

                if (result?.results?.Length > 0)
                {
                    // Only the first match is used, returned as a two-element array in the order
                    // latitude, longitude.
                    return [result.results[0].position.lat, result.results[0].position.lon];
                }

                return null;
            }
            catch (Exception e)
            {
                // Only the exception type name is logged. Callers get null here as well, so they
                // can't tell a failed lookup from an address with no match.
                _taskManager.WriteWarning($"GeocodeOrganizationLocation: the lookup failed: {e.GetType().Name}");
                return null;
            }
        }

        public DeviceOrganizationInfo[] GetDeviceOrganizationInfos()
        {
            // Copies the provider's result into a new array.
            return [.. _windowsAgentDataProvider.GetDeviceOrganizationInfos()];
        }

        public async Task<DevicesStatusFiltered> GetDevicesStatusFiltered(int packageId, List<DevicesReportParametersTask> includes, Version osVersionLessThan, bool isWin11Compatible)
        {
            var devices = new List<DeviceInfo>();

            // Package id 1 is treated as a server-wide report and queries organisation 0 instead
            // of iterating organisations.
            if (packageId == 1)
            {
                // Server-wide report: every device.
                var serverWide = await GetDevicesPagedWithRealTimeInfo(0, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, -1, null, true);
                devices.AddRange(serverWide.Items);
            }
            else
            {
                // Organisations are fetched in parallel, each with an unbounded page size
                // (int.MaxValue), so every device of each organisation is loaded.
                await Parallel.ForEachAsync(_organizationController.Value.GetOrganizations(packageId, true), async (org, _) =>
                {
                    var orgDevices = await GetDevicesPagedWithRealTimeInfo(org.Id, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, -1, null, true);
                    // The lock is needed because the parallel bodies append to one shared list;
                    // the order of devices across organisations is therefore not fixed.
                    lock (devices)
                    {
                        devices.AddRange(orgDevices.Items);
                    }
                });
            }

            // The filtering itself is done by the synchronous overload on the combined list.
            return GetDevicesStatusFiltered(devices, includes, osVersionLessThan, isWin11Compatible);
        }

    }
}
