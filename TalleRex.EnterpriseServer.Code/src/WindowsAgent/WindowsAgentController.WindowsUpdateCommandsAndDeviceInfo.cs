/*
 * Queues commands to Windows agent devices, manages device API keys and stores the device info
 * that agents report. Each command method opens a task-manager scope, builds a command object and
 * passes it to AddDeviceCommand; on error it logs the exception and rethrows it.
 * SetUserlessRegistred keeps or issues a key, persists it, logs the change with hash fingerprints
 * and queues the key for the device. SendDeleteDeviceCommand tries to notify the agent, ends any
 * remote session and removes the Autopilot entry, then marks the record deleted.
 * UpdateDeviceInfoCore parses the agent's JSON, may reuse the previous update lists after a scan
 * timeout, derives the cached summary fields and saves them, then may queue hide commands for
 * updates that failed as not applicable.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TalleRex.Base.Common;

using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using TalleRex.Providers.Base;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Queues an InstallUpdatesCommand for the device. The return value is always 0 on success;
        /// a failure is written to the task log and rethrown, so callers see the original
        /// exception.
        /// </summary>
        public int InstallUpdates(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "INSTALL_UPDATES", deviceId))
                try
                {
                    var agentCmd = new InstallUpdatesCommand();
                    // Queuing is the only effect here: the install happens later, once the agent
                    // collects the command.
                    AddDeviceCommand(deviceId, agentCmd);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
        }

        // Description: This service sends command to device to hide given WU update by its title
        public int HideWindowsUpdate(int deviceId, string updateTitle)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "HIDE_UPDATE", deviceId))
                try
                {
                    var agentCmd = new HideWindowsUpdateCommand { UpdateTitle = updateTitle };
                    AddDeviceCommand(deviceId, agentCmd);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
        }

        /// <summary>
        /// Queues a RemediateWindowsUpdateCommand. The task scope wraps the try, so the error is
        /// logged inside the REMEDIATE_WINDOWS_UPDATE task before it is rethrown.
        /// </summary>
        public void RemediateWindowsUpdate(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REMEDIATE_WINDOWS_UPDATE", deviceId))
            {
                try
                {
                    var agentCmd = new RemediateWindowsUpdateCommand();
                    AddDeviceCommand(deviceId, agentCmd);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues a RebuildWmiRepositoryCommand for the device. It logs and rethrows errors in the
        /// same way as the other command methods.
        /// </summary>
        public void RebuildWmiRepository(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REBUILD_WMI_REPOSITORY", deviceId))
            {
                try
                {
                    AddDeviceCommand(deviceId, new RebuildWmiRepositoryCommand());
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues a RecheckCloudUpdateStatusCommand. The agent's answer comes back through device
        /// info as ActualCloudUpdateMode and the CloudUpdateTransition fields read in
        /// UpdateDeviceInfoCore.
        /// </summary>
        public void RecheckCloudUpdateStatus(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "RECHECK_CLOUD_UPDATE_STATUS", deviceId))
            {
                try
                {
                    AddDeviceCommand(deviceId, new RecheckCloudUpdateStatusCommand());
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Each call returns a new random key. 64 bytes are 21 full three-byte groups plus one
        /// leftover byte, so the Base64 text always ends in two '=' padding characters.
        /// </summary>
        public string GenerateApiKey()
        {
            // 512-bit CSPRNG key, transmitted as Base64 (88 characters).
            var bytes = new byte[64];
            using (var rng = global::System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                // RandomNumberGenerator fills the whole array, so every byte comes from the
                // cryptographic generator.
                rng.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes);
        }

        // First 8 hex chars of SHA-256(key), so the key can be identified in logs without exposing it.
        internal static string ApiKeyFingerprint(string apiKey)
        {
            // Null and empty keys give the fixed text "(none)" rather than a hash. A device that
            // had no key therefore logs as "(none)" in the rotation record.
            if (string.IsNullOrEmpty(apiKey))
                return "(none)";

            using (var sha = global::System.Security.Cryptography.SHA256.Create())
            {
                // The key is hashed as UTF-8 bytes, so the same key string always gives the same
                // fingerprint across log records.
                var hash = sha.ComputeHash(global::System.Text.Encoding.UTF8.GetBytes(apiKey));
                // BitConverter.ToString on the first 4 hash bytes gives text such as
                // "1F-A0-3C-7B". Removing the dashes leaves the 8 uppercase hex characters
                // "1FA03C7B".
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }

        // Records that an ApiKey has been rotated (server-side regenerate + persist). The agent
        // on the device still holds its old key until the replacement arrives.
        private void LogApiKeyRotated(int deviceId, Guid deviceGuid, int orgItemId, string oldApiKey, string newApiKey, string trigger)
        {
            // The outer empty catch also covers a failure in StartTask itself. Logging a rotation
            // can therefore never throw into SetUserlessRegistred after the new key has been
            // persisted.
            try
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "API_KEY_ROTATED", deviceGuid, deviceId))
                {
                    try
                    {
                        // Only fingerprints are written, never the key values, so the task log
                        // cannot be used to rebuild a key.
                        _taskManager.WriteParameter("DeviceId", deviceId);
                        _taskManager.WriteParameter("DeviceGuid", deviceGuid);
                        _taskManager.WriteParameter("OrgItemId", orgItemId);
                        _taskManager.WriteParameter("Trigger", trigger);
                        _taskManager.WriteParameter("OldApiKeyFingerprint", ApiKeyFingerprint(oldApiKey));
                        _taskManager.WriteParameter("NewApiKeyFingerprint", ApiKeyFingerprint(newApiKey));
                        _taskManager.WriteWarning(
                            $"Device ApiKey rotated (trigger: {trigger}). " +
                            $"Old fingerprint {ApiKeyFingerprint(oldApiKey)} -> new fingerprint {ApiKeyFingerprint(newApiKey)}. " +
                            "The new key is already persisted server-side, so this device's stored key is now stale and it will " +
                            "fail authentication with 401 until the replacement is delivered via UserlessRegistredCommand. " +
                            "Check the following ADD_DEVICE_COMMAND / API_KEY_DELIVERED record for the delivery channel that was actually used.");
                    }
                    catch (Exception eLog)
                    {
                        // Errors while writing parameters are recorded inside the same
                        // API_KEY_ROTATED task, so a partial record still shows what failed.
                        _taskManager.WriteWarning(eLog, "LogApiKeyRotated failed (non-fatal).");
                    }
                }
            }
            catch { }
        }

        // Records that an ApiKey has been handed to the device over the heartbeat channel.
        // Mirrors LogApiKeyRotated's shape so audits can grep for both sides of the handshake.
        private void LogApiKeyDeliveredViaHeartbeat(int deviceId, Guid deviceGuid, int orgItemId, string apiKey)
        {
            // Same two-level error handling as LogApiKeyRotated: logging errors are warned inside
            // the task, and anything else is swallowed so the caller's heartbeat processing goes
            // on.
            try
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "API_KEY_DELIVERED", deviceGuid, deviceId))
                {
                    try
                    {
                        _taskManager.WriteParameter("DeviceId", deviceId);
                        _taskManager.WriteParameter("DeviceGuid", deviceGuid);
                        _taskManager.WriteParameter("OrgItemId", orgItemId);
                        // The channel is the fixed value "Heartbeat". Other delivery channels are
                        // not recorded by this method.
                        _taskManager.WriteParameter("Channel", "Heartbeat");
                        _taskManager.WriteParameter("ApiKeyFingerprint", ApiKeyFingerprint(apiKey));
                        _taskManager.Write(
                            $"Device collected UserlessRegistredCommand over the heartbeat channel; ApiKey fingerprint " +
                            $"{ApiKeyFingerprint(apiKey)} has been handed to the device. The device must now report " +
                            $"this same fingerprint on its next token request - if it does not, the key was not " +
                            $"persisted locally.");
                    }
                    catch (Exception eLog)
                    {
                        _taskManager.WriteWarning(eLog, "LogApiKeyDeliveredViaHeartbeat failed (non-fatal).");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns 0 both when the command is queued and when the device is missing. Callers cannot
        /// tell these cases apart from the result and must read the task log instead.
        /// </summary>
        public int SetUserlessRegistred(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SET_USERLESS_REGISTRED", deviceId))
            {
                try
                {
                    // Command delivery, not registration: an existing ApiKey is kept and re-sent;
                    // a new key is generated only when the server row has none.
                    var device = GetDeviceLiteWithApiKey(deviceId);
                    // A missing device is a warning, not an error, so nothing is thrown and no
                    // command is queued.
                    if (device == null)
                    {
                        _taskManager.WriteWarning($"SetUserlessRegistred: device {deviceId} not found or deleted; skipping.");
                        return 0;
                    }

                    if (string.IsNullOrEmpty(device.ApiKey))
                    {
                        // Always null or empty at this point, so the rotation log shows the old
                        // fingerprint as "(none)".
                        var oldApiKey1 = device.ApiKey;
                        device.ApiKey = GenerateApiKey();
                        // The key is persisted before the command is queued. The server therefore
                        // already expects the new key by the time the agent receives it.
                        SetDeviceApiKey(device.Guid, device.ApiKey, device.ItemId);
                        // The device has no stored key yet, so it is issued its first one here.
                        LogApiKeyRotated(deviceId, device.Guid, device.ItemId, oldApiKey1, device.ApiKey,
                            "SetUserlessRegistred: server row had no ApiKey");
                    }
                    else
                    {
                        // When a key already exists it is neither regenerated nor saved again. The
                        // same key is sent, so an agent that still holds it keeps authenticating.
                        _taskManager.Write(
                            $"SetUserlessRegistred: re-sending existing ApiKey (fingerprint {ApiKeyFingerprint(device.ApiKey)}) " +
                            $"to device {deviceId}; no rotation needed.");
                    }

                    // The command carries the key in plain form. It is whichever key the server
                    // row now holds, new or existing.
                    var agentCmd = new UserlessRegistredCommand { ApiKey = device.ApiKey };
                    AddDeviceCommand(deviceId, agentCmd);

                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order: notify the agent, end the remote session, remove the
        /// Autopilot device, then mark the record deleted. Only the last step and cancellation can
        /// fail the call; all other failures become warnings.
        /// </summary>
        public int SendDeleteDeviceCommand(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SEND_DELETE_DEVICE_COMMAND", deviceId))
            {
                try
                {
                    // Delivering the delete command to the agent is best-effort. When the device Guid
                    // cannot be resolved, no untargeted command is sent and the record is deleted anyway.
                    try
                    {
                        // The device is resolved before it is marked deleted, so its Guid is still
                        // readable for the targeted command.
                        var deviceToDelete = GetDevice(deviceId, false, false);
                        if (deviceToDelete == null)
                            _taskManager.WriteWarning(
                                "Could not resolve the device Guid; not sending an untargeted delete command. Deleting the device record anyway.");
                        else
                            AddDeviceCommand(deviceId, new DeleteDeviceCommand { TargetDeviceGuid = deviceToDelete.Guid.ToString() });
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is not treated as a delivery failure. It reaches the outer
                        // catch, is logged and stops the deletion before the record is marked.
                        throw;
                    }
                    catch (Exception eDelivery)
                    {
                        _taskManager.WriteWarning(eDelivery, "Could not deliver the delete command to the agent; deleting the device record anyway.");
                    }
                    // Fetched again with different flags, because the cleanup below needs
                    // device.Info, which the first lookup did not request.
                    var device = GetDevice(deviceId, true, false);

                    try
                    {
                        if (!string.IsNullOrEmpty(device.Info))
                        {
                            var info = TalleRex.EnterpriseServer.Base.Common.JsonHelper.DeserializeExcludingNulls(device.Info);
                            // The null-conditional chain makes a missing SystemInfo or
                            // ScreenConnectID give null. That skips session cleanup instead of
                            // throwing.
                            var screenConnectId = info?["SystemInfo"]?["ScreenConnectID"]?.ToString();

                            if (!string.IsNullOrEmpty(screenConnectId))
                            {
                                var winAgentSettings = GetWinAgentSettingsByDevice(device);
                                var scUrl = winAgentSettings[WinAgentSettingsKey.ScreenConnectUrl].StringValue;        // scUrl
                                var scUser = winAgentSettings[WinAgentSettingsKey.ScreenConnectUserName].StringValue;  // scUser
                                var scPassword = GetScreenConnectPasswordFromVault(winAgentSettings); // scPassword
                                // All three settings must be non-empty. Without them no session is
                                // ended and the stored ScreenConnect Id is left unchanged.
                                if (!string.IsNullOrEmpty(scUrl) && !string.IsNullOrEmpty(scUser) && !string.IsNullOrEmpty(scPassword))
                                {
                                    var scHostInterface = new SCHostInterface(scUrl, scUser, scPassword);
                                    var scHostSession = scHostInterface.GetHostSessionInfo(screenConnectId);
                                    // The session is ended only if the host still reports it. The
                                    // Id is cleared either way once the credentials were
                                    // available.
                                    if (scHostSession.Exists())
                                    {
                                        scHostSession.EndSession();
                                    }
                                    // clear ScreenConnect Id from DB
                                    _windowsAgentDataProvider.UpdateScreenConnectId(device.Guid, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"Filed to delete SC-session: {ex}");
                    }

                    try
                    {
                        // Blocks on the asynchronous call. GetAwaiter().GetResult() rethrows the
                        // original exception rather than an AggregateException, so the warning
                        // shows the real cause.
                        _microsoftOnlineServicesController.Value.DeleteAutopilotDevice(device.Guid).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"Failed to delete Autopilot device: {ex}");
                    }

                    // Reached after every cleanup step, whatever their outcome. A failure here
                    // goes to the outer catch and is rethrown.
                    _windowsAgentDataProvider.MarkDeviceAsDeleted(deviceId, true);

                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Wraps the firewall command in a SetFirewallStatusCommand and queues it with the extra
        /// true argument, which no other command method in this file passes.
        /// </summary>
        public int SendFirewallCommand(int deviceId, FirewallCommand cmd)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "Set_FIREWALL_STATUS", deviceId))
                try
                {
                    var agentCmd = new SetFirewallStatusCommand
                    {
                        Command = cmd
                    };

                    AddDeviceCommand(deviceId, agentCmd, true);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
        }

        /// <summary>
        /// Public entry point that discards the DeviceInfoCache built by UpdateDeviceInfoCore.
        /// </summary>
        public void UpdateDeviceInfo(int deviceId, string info, bool updateStringInfo)
        {
            UpdateDeviceInfoCore(deviceId, info, updateStringInfo);
        }

        private DeviceInfoCache UpdateDeviceInfoCore(int deviceId, string info, bool updateStringInfo)
        {
            using (var dbContext = _dbContextFactory.Create())
            {
                // Settings are read inside OpenCryptoKey. The raw column is used when
                // CYNEDEXDecryptString returns null, and "{}" when no row matches, so ds holds
                // default settings for an unknown device.
                var ds = JsonConvert.DeserializeObject<DeviceSettings>(dbContext.OpenCryptoKey(() => dbContext.Device.Where(x => x.ID == deviceId).Select(x => EnterpriseServerContext.CYNEDEXDecryptString(x.Settings) ?? x.Settings).FirstOrDefault()) ?? "{}");
                // A null info string is parsed as "{}", giving an AgentInfo with no SystemInfo.
                // Every field below then falls back to false or null.
                var ai = JsonConvert.DeserializeObject<AgentInfo>(info ?? "{}");

                // Reuse WU update history when the agent reports a WU scan timeout. On a timeout the agent
                // returns empty update lists, so the previous Updates payload is substituted before parsing.
                if (updateStringInfo
                    && ai?.SystemInfo?.Updates?.CriticalUpdates != null
                    && ai.SystemInfo.Updates.CriticalUpdates.Any(u => string.Equals(u?.Title, "Time-out on getting updates by Agent", StringComparison.OrdinalIgnoreCase)))
                {
                    try
                    {
                        // The previous payload is read only on this timeout path, so normal
                        // reports cost no extra query.
                        var prevInfoForReuse = dbContext.OpenCryptoKey(() => dbContext.DeviceInfo.Where(x => x.Id == deviceId).Select(x => EnterpriseServerContext.CYNEDEXDecryptBigString(x.Info) ?? x.Info).FirstOrDefault());
                        var replaced = ReuseUpdatesFromPreviousOnTimeout(info, prevInfoForReuse);
                        // ReuseUpdatesFromPreviousOnTimeout returns the same string instance when
                        // it changes nothing, so a reference check is enough to skip the second
                        // parse.
                        if (!ReferenceEquals(replaced, info))
                        {
                            info = replaced;
                            // From here on both info and ai carry the previous Updates block. The
                            // stored JSON, the derived flags and the auto-hide step all use the
                            // reused lists.
                            ai = JsonConvert.DeserializeObject<AgentInfo>(info ?? "{}");
                        }
                    }
                    catch (Exception eReuse)
                    {
                        // A failed reuse only warns; the timeout payload as received is stored
                        // unchanged.
                        _taskManager.WriteWarning($"Reuse-updates-on-WU-timeout failed for device {deviceId}: {eReuse}");
                    }
                }

                // Boolean fields default to false when the data is absent. Nullable fields stay
                // null, so "unknown" is kept separate from "no" where the field type allows it.
                var deviceInfoCache = new DeviceInfoCache
                {
                    AgentVersion = ai?.GetAgentVersion(),
                    LowestDiskFreeSpace = ai?.GetLowestDiskFreeSpace(ds.ExcludedLowSpaceDrives),
                    IsFirewallOptimal = ai?.GetIsFirewallOptimal() ?? false,
                    IsAntivirusOptimal = ai?.GetIsAntivirusOptimal() ?? false
                };
                // False whenever the OS block is missing; the SLA service is not called in that
                // case.
                deviceInfoCache.IsOperationSystemMeetSla = ai?.SystemInfo?.OS != null
                    && _windowsAgentService.Value.IsDeviceOperationSystemMeetSla(ai.SystemInfo.OS.Caption, ai.SystemInfo.OS.BuildNumber);

                deviceInfoCache.HasOptionalUpdate = ai?.HasOptionalUpdate();

                deviceInfoCache.CriticalUpdatesEarliestDate = ai?.GetCriticalUpdatesEarliestDate();

                deviceInfoCache.DateOfLastWindowsUpdate = ai?.SystemInfo?.Updates?.DateOfLastWindowsUpdate;

                // HasFailedUpdates — updates that failed to install
                deviceInfoCache.HasFailedUpdates = ai?.HasFailedUpdates() ?? false;

                // HasWuHealthError — Windows Update infrastructure health check failed
                deviceInfoCache.HasWuHealthError = ai?.HasWuHealthError() ?? false;

                // RebootPending — true when a reboot is required to complete a Windows Update installation.
                deviceInfoCache.RebootPending = ai?.HasPendingReboot() ?? false;

                deviceInfoCache.AzureAdJoined = ai?.SystemInfo?.System?.AzureAdJoined ?? false;
                deviceInfoCache.AzureAdId = ai?.SystemInfo?.System?.AzureAdId;
                deviceInfoCache.HardwareUuid = ai?.SystemInfo?.System?.HardwareUuid;
                // The serial number is passed through HardwareSerial.Normalize before caching; a
                // null serial is passed on as given.
                deviceInfoCache.SerialNumber = HardwareSerial.Normalize(ai?.SystemInfo?.Bios?.SerialNumber);
                deviceInfoCache.ExternalIp = ai?.SystemInfo?.Ip?.ExternalIp;
                deviceInfoCache.ExternalIpV6 = ai?.SystemInfo?.Ip?.ExternalIpV6;

                deviceInfoCache.OsCaption = ai?.SystemInfo?.OS?.Caption;
                deviceInfoCache.OsBuildNumber = ai?.SystemInfo?.OS?.BuildNumber;

                deviceInfoCache.ScreenConnectId = ai?.SystemInfo?.ScreenConnectID;
                deviceInfoCache.WuPolicyGpoManaged = ai?.SystemInfo?.System?.WuPolicyGpoManaged;
                deviceInfoCache.ActualCloudUpdateMode = ai?.SystemInfo?.System?.ActualCloudUpdateMode;
                deviceInfoCache.CloudUpdateTransitionStatus = ai?.SystemInfo?.System?.CloudUpdateTransitionStatus;
                deviceInfoCache.CloudUpdateTransitionError = ai?.SystemInfo?.System?.CloudUpdateTransitionError;
                deviceInfoCache.ConnectionType = ai?.GetPrimaryConnectionType();

                // Update DeviceInfo table and cache fields on Device table
                _windowsAgentDataProvider.SetDeviceInfo(deviceId, info, deviceInfoCache, updateStringInfo);

                // Auto-hide failed updates reported as "Not applicable" (HRESULT 0x80070103)
                // by Windows Update itself. Gated on the device's WindowsPatchManagement.AutoHideNotApplicableUpdates
                // setting.
                TryAutoHideNotApplicableUpdates(deviceId, ai);

                // The returned cache matches what was just saved for the device.
                return deviceInfoCache;
            }
        }

        /// <summary>
        /// Substitutes the previous report's SystemInfo.Updates into the incoming JSON. It returns
        /// the incoming string itself when there is no timeout marker, no previous payload, no
        /// previous Updates, no SystemInfo object in the incoming JSON, or a parse error.
        /// </summary>
        public static string ReuseUpdatesFromPreviousOnTimeout(string incomingInfo, string previousInfo)
        {
            // This is a plain substring search over the whole JSON, not only CriticalUpdates, so
            // the marker anywhere in the text enables the swap.
            if (string.IsNullOrEmpty(incomingInfo) || incomingInfo.IndexOf("Time-out on getting updates by Agent", StringComparison.OrdinalIgnoreCase) < 0)
                return incomingInfo;
            if (string.IsNullOrEmpty(previousInfo))
                return incomingInfo;

            try
            {
                var prevToken = JObject.Parse(previousInfo).SelectToken("SystemInfo.Updates");
                if (prevToken == null)
                    return incomingInfo;

                var incomingObj = JObject.Parse(incomingInfo);
                if (!(incomingObj.SelectToken("SystemInfo") is JObject incomingSystemInfo))
                    return incomingInfo;

                // The whole Updates subtree is replaced, not merged. For example, an incoming
                // Updates holding only the timeout entry ends up with the previous critical,
                // optional and failed lists.
                incomingSystemInfo["Updates"] = prevToken;
                // Serialized without indentation, which gives a new string instance that the
                // caller detects by reference.
                return incomingObj.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch
            {
                return incomingInfo;
            }
        }

        /// <summary>
        /// Runs after device info is saved. It needs at least one failed update whose title
        /// contains NotApplicableHResult, a device row with an organization, and the
        /// AutoHideNotApplicableUpdates setting.
        /// </summary>
        private void TryAutoHideNotApplicableUpdates(int deviceId, AgentInfo agentInfo)
        {
            try
            {
                var failedUpdates = agentInfo?.SystemInfo?.Updates?.FailedUpdates;
                if (failedUpdates == null || failedUpdates.Count == 0)
                    return;

                // Entries with a null value or an empty title are skipped. The match is
                // case-insensitive and can fall anywhere in the title.
                var notApplicable = failedUpdates
                    .Where(f => !string.IsNullOrEmpty(f?.Title) && f.Title.IndexOf(NotApplicableHResult, StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();
                if (notApplicable.Count == 0)
                    return;

                // Resolve this device's organization and effective setting.
                int organizationItemId;
                int? deviceSettingId;
                DeviceType deviceType;
                using (var dbContext = _dbContextFactory.Create())
                {
                    var row = dbContext.Device
                        .Where(x => x.ID == deviceId)
                        .Select(x => new { x.ItemID, x.SettingId, x.DeviceType })
                        .FirstOrDefault();
                    // A missing row or a device with no organization ends the method quietly,
                    // since the setting cannot be resolved.
                    if (row == null || !row.ItemID.HasValue)
                        return;
                    organizationItemId = row.ItemID.Value;
                    deviceSettingId = row.SettingId;
                    deviceType = (DeviceType)row.DeviceType;
                }

                var resolved = GetOrganizationDeviceSettingsBySettingId(organizationItemId, deviceSettingId, deviceType);
                // Only an explicit true enables auto-hide. A null settings chain or a false value
                // leaves the failed updates untouched.
                if (resolved?.WindowsPatchManagement?.AutoHideNotApplicableUpdates != true)
                    return;

                foreach (var f in notApplicable)
                {
                    var baseTitle = StripUpdateErrorCode(f.Title);
                    if (string.IsNullOrEmpty(baseTitle))
                        continue;
                    // Each title queues its own HideWindowsUpdate command under its own task. That
                    // method rethrows, so one failure stops the rest and ends in the warning
                    // below.
                    HideWindowsUpdate(deviceId, baseTitle);
                }
            }
            catch (Exception ex)
            {
                // All errors are reduced to a warning, so auto-hide can never fail a device info
                // update that has already been saved.
                _taskManager.WriteWarning("Auto-hide not-applicable updates failed: " + ex);
            }
        }

        private static string StripUpdateErrorCode(string title)
        {
            // Uses the last " (0x" so that brackets earlier in the title survive. For example,
            // "Update A (x64) (0x1)" becomes "Update A (x64)".
            var idx = title.LastIndexOf(" (0x", StringComparison.OrdinalIgnoreCase);
            // Returns the title as is when there is no suffix (-1) or the whole title is the
            // suffix (0). The second case keeps the caller from receiving an empty string.
            if (idx <= 0)
                return title;
            return title.Substring(0, idx);
        }
    }
}
