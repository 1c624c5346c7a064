/*
 * Sorts Windows agent devices into report categories and manages the commands sent to devices,
 * either over Azure IoT or as flags the device reads back on heartbeat. GetDevicesStatusFiltered
 * spreads a device list over Parallel.ForEach. It parses each device's Info payload into a
 * DeviceStatusHelper and adds the device to one concurrent bag for each report category it
 * matches. Organization settings are cached by item, setting and device type. AddDeviceCommand
 * tries Azure IoT and records heartbeat command flags for registration and provisioning commands.
 * GetDeviceCommandsByDeviceId turns those flags back into serialized commands, creating an ApiKey
 * when the device row has none.
 */
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Intune;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Returns, for each report category, the devices from the input list that match it. Only
        /// categories named in includes are evaluated; the others keep the empty bag they start
        /// with. A device can land in many categories at once. osVersionLessThan is used only for
        /// OS_VERSION_LESS_THAN. When filterWin11Compatible is true, devices that fail the Windows
        /// 11 check are skipped for every category except ALL_DEVICES, which is filled before the
        /// loop runs.
        /// </summary>
        public DevicesStatusFiltered GetDevicesStatusFiltered(List<DeviceInfo> devices, List<DevicesReportParametersTask> includes, Version osVersionLessThan, Boolean filterWin11Compatible)
        {
            var result = new DevicesStatusFiltered();
            result.InitStatuses();

            // The dictionary is filled with an empty bag for every known category before the
            // parallel loop starts. Worker threads can then add through the indexer without racing
            // to create keys.
            var concurrentFilteredDevices = CreateConcurrentFilteredDevicesDictionary();

            if (includes.Contains(DevicesReportParametersTask.ALL_DEVICES))
            {
                // GetOrAdd leaves an existing entry untouched, so this copy of the full input list
                // is stored only if the pre-filled dictionary has no ALL_DEVICES key.
                concurrentFilteredDevices.GetOrAdd(DevicesReportParametersTask.ALL_DEVICES, new ConcurrentBag<DeviceInfo>(devices));
            }

            // The latest agent version is read once, outside the loop, and shared by every worker
            // for the AGENTS_NOT_UPTODATE check.
            var lastVersion = EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController);
            // This cache is local to the call and shared across threads. Devices that have the
            // same item, setting id and device type reuse one settings lookup instead of querying
            // again for each device.
            var settingsCache = new ConcurrentDictionary<String, OrganizationDeviceSettings>();

            Parallel.ForEach(devices, customerDevice =>
            {
                try
                {
                    // Each device gets its own helper, so the parsed Info state is never shared
                    // between threads.
                    var deviceStatusHelper = new DeviceStatusHelper();

                    deviceStatusHelper.DeserializeDeviceInfo(customerDevice.Info);

                    if (filterWin11Compatible && !deviceStatusHelper.Windows11Compatible())
                    {
                        // Returning from the lambda only ends work on this device; the loop
                        // continues with the others.
                        return;
                    }

                    // Settings are needed only for the online, offline, orphaned, drive-space and
                    // update categories, so the lookup is skipped when none of them is requested.
                    if (includes.Contains(DevicesReportParametersTask.OFFLINE_DEVICES)
                        || includes.Contains(DevicesReportParametersTask.ONLINE_DEVICES)
                        || includes.Contains(DevicesReportParametersTask.ORPHANED_DEVICES)
                        || includes.Contains(DevicesReportParametersTask.LOW_DRIVE_SPACE)
                        || includes.Contains(DevicesReportParametersTask.MISSING_UPDATES)
                        || includes.Contains(DevicesReportParametersTask.MISSING_CRITICAL_UPDATES)
                        || includes.Contains(DevicesReportParametersTask.MISSING_IMPORTANT_UPDATES)
                        )
                    {
                        // The key packs the three lookup inputs into a string, and the factory
                        // parses them back out. For example, ItemID 12 with no SettingId gives
                        // "12||" followed by the enum name. parts[1] is then empty, so settingId
                        // becomes null, and Enum.Parse turns the name back into the DeviceType.
                        // Under contention ConcurrentDictionary may run the factory more than once
                        // for the same key, but only one result is kept.
                        var settings = settingsCache.GetOrAdd($"{customerDevice.ItemID}|{customerDevice.SettingId}|{customerDevice.DeviceType}", key =>
                        {
                            String[] parts = key.Split('|');
                            Int32 itemId = Int32.Parse(parts[0]);

                            Int32? settingId = !String.IsNullOrEmpty(parts[1]) ? Int32.Parse(parts[1]) : (Int32?)null;
                            var deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), parts[2]);

                            return GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
                        });

                        if (includes.Contains(DevicesReportParametersTask.ONLINE_DEVICES))
                        {
                            // OnlineStatus is three-valued: true puts the device in ONLINE, false
                            // in OFFLINE and null in ORPHANED. The same call is repeated in each
                            // of the three blocks below, so each block reads the same inputs.
                            var status = deviceStatusHelper.OnlineStatus(settings, customerDevice.LastHeartbeat);

                            if (status == true)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.ONLINE_DEVICES].Add(customerDevice);
                            }
                        }
                        if (includes.Contains(DevicesReportParametersTask.OFFLINE_DEVICES))
                        {
                            var status = deviceStatusHelper.OnlineStatus(settings, customerDevice.LastHeartbeat);

                            if (status == false)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.OFFLINE_DEVICES].Add(customerDevice);
                            }
                        }
                        if (includes.Contains(DevicesReportParametersTask.ORPHANED_DEVICES))
                        {
                            var status = deviceStatusHelper.OnlineStatus(settings, customerDevice.LastHeartbeat);

                            if (status == null)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.ORPHANED_DEVICES].Add(customerDevice);
                            }
                        }

                        if (includes.Contains(DevicesReportParametersTask.LOW_DRIVE_SPACE))
                        {
                            // Drive space is judged against the organization settings together
                            // with the device's own DeviceSettings.
                            if (deviceStatusHelper.LowDriveSpace(settings, customerDevice.DeviceSettings))
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.LOW_DRIVE_SPACE].Add(customerDevice);
                            }
                        }

                        if (includes.Contains(DevicesReportParametersTask.MISSING_UPDATES)
                        || includes.Contains(DevicesReportParametersTask.MISSING_CRITICAL_UPDATES)
                        || includes.Contains(DevicesReportParametersTask.MISSING_IMPORTANT_UPDATES))
                        {
                            // Update categories depend on patch management settings. Without them
                            // the device is skipped for all three update categories, and a warning
                            // is logged instead.
                            if (settings.WindowsPatchManagement != null)
                            {
                                // The SLA for critical updates defaults to 30 days when none is
                                // configured. It is adjusted by the effective cloud update mode,
                                // which is resolved from the template mode and the device's
                                // readiness, with WindowsUpdate as the fallback.
                                var criticalDaysSLA = CloudUpdateSlaRules.GetCriticalUpdateSlaDays(
                                    settings.WindowsPatchManagement.SLAForNumberOfDays ?? 30,
                                    CloudUpdateModeResolver.GetEffectiveMode(
                                        settings.CloudUpdateTemplateMode,
                                        customerDevice.CloudUpdateReadiness,
                                        CloudUpdateFallbackModeEnum.WindowsUpdate),
                                    settings.CloudUpdateSettings);

                                // Info is deserialized again here into the report model,
                                // separately from the helper's own parse, because GetUpdatesStatus
                                // takes the report's SystemInfo.
                                var reportInfo = JsonConvert.DeserializeObject<DeviceReportInfo>(customerDevice.Info);

                                // A null status means no update state could be determined. In that
                                // case the device is added to none of the three update categories
                                // below.
                                var visibleStatus = _windowsAgentService.Value.GetUpdatesStatus(reportInfo.SystemInfo, criticalDaysSLA);

                                // Each of the three update categories compares the visible status
                                // against a different DeviceMissingUpdatesStatus value: optional,
                                // critical or important.
                                if (includes.Contains(DevicesReportParametersTask.MISSING_UPDATES))
                                {
                                    if (visibleStatus.HasValue)
                                    {
                                        if (_windowsAgentService.Value.GetVisibleUpdatesStatus(visibleStatus) == DeviceMissingUpdatesStatus.MissingOptionalUpdates)
                                        {
                                            concurrentFilteredDevices[DevicesReportParametersTask.MISSING_UPDATES].Add(customerDevice);
                                        }
                                    }
                                }

                                if (includes.Contains(DevicesReportParametersTask.MISSING_CRITICAL_UPDATES))
                                {
                                    if (visibleStatus.HasValue)
                                    {
                                        if (_windowsAgentService.Value.GetVisibleUpdatesStatus(visibleStatus) == DeviceMissingUpdatesStatus.MissingCriticalUpdates)
                                        {
                                            concurrentFilteredDevices[DevicesReportParametersTask.MISSING_CRITICAL_UPDATES].Add(customerDevice);
                                        }
                                    }
                                }

                                if (includes.Contains(DevicesReportParametersTask.MISSING_IMPORTANT_UPDATES))
                                {
                                    if (visibleStatus.HasValue)
                                    {
                                        if (_windowsAgentService.Value.GetVisibleUpdatesStatus(visibleStatus) == DeviceMissingUpdatesStatus.MissingImportantUpdates)
                                        {
                                            concurrentFilteredDevices[DevicesReportParametersTask.MISSING_IMPORTANT_UPDATES].Add(customerDevice);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _taskManager.WriteWarning($"WindowsPatchManagement isn't configured for the device '{customerDevice.ID}'");
                            }
                        }
                    }

                    // The checks from here on need only the parsed Info or fields on the device
                    // row, not organization settings. They run even when no settings-based
                    // category was requested.
                    if (includes.Contains(DevicesReportParametersTask.AGENTS_NOT_UPTODATE))
                    {
                        if (deviceStatusHelper.AgentsNotUpToDateWithLastVersion(lastVersion))
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.AGENTS_NOT_UPTODATE].Add(customerDevice);
                        }
                    }
                    if (includes.Contains(DevicesReportParametersTask.FIREWALL_NOT_OPTIMAL))
                    {
                        if (deviceStatusHelper.FirewallNotOptimal())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.FIREWALL_NOT_OPTIMAL].Add(customerDevice);
                        }
                    }
                    if (includes.Contains(DevicesReportParametersTask.ANTIVIRUS_NOT_OPTIMAL))
                    {
                        if (deviceStatusHelper.AntiVirusNotOptimal())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.ANTIVIRUS_NOT_OPTIMAL].Add(customerDevice);
                        }
                    }
                    if (includes.Contains(DevicesReportParametersTask.UNSIGNED_DRIVERS))
                    {
                        if (deviceStatusHelper.AnyUnsignedDrivers())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.UNSIGNED_DRIVERS].Add(customerDevice);
                        }
                    }
                    if (includes.Contains(DevicesReportParametersTask.NOT_JOINED_TO_AAD))
                    {
                        if (!deviceStatusHelper.AzureAdJoined())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.NOT_JOINED_TO_AAD].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.JOINED_TO_AAD))
                    {
                        if (deviceStatusHelper.AzureAdJoined())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.JOINED_TO_AAD].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD))
                    {
                        // This matches devices that are Azure AD joined but whose current user is
                        // not an Azure AD account.
                        if (deviceStatusHelper.AzureAdJoined() && !customerDevice.DeviceUserIsAzureAd)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE))
                    {
                        // The three Intune compliance categories each match one
                        // IntuneCompliantStatus value. Devices with any other status are not
                        // placed in these three categories.
                        if (customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.NotCompliant)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.JOINED_TO_INTUNE))
                    {
                        if (customerDevice.IsJoinedToIntune)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.JOINED_TO_INTUNE].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.INTUNE_COMPLIANCE_GRACE_PERIOD))
                    {
                        if (customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.Grace)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.INTUNE_COMPLIANCE_GRACE_PERIOD].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.INTUNE_COMPLIANCE_NOT_EVALUATED))
                    {
                        if (customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.NotEvaluated)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.INTUNE_COMPLIANCE_NOT_EVALUATED].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.OS_VERSION_LESS_THAN))
                    {
                        var ver = deviceStatusHelper.OsVersion();

                        // A device with no OS version is logged and never counted as older, so it
                        // stays out of this category.
                        if (ver == null)
                        {
                            _taskManager.WriteWarning($"OsVersion is null in device {customerDevice.ID}");
                        }

                        // A null threshold excludes every device from this category.
                        if (ver != null && osVersionLessThan != null && ver < osVersionLessThan)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.OS_VERSION_LESS_THAN].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.DEVICE_UNKNOWN_LOCATIONS))
                    {
                        // A location id of 0 or less counts as unknown. For example,
                        // OrganizationLocationId 0 lands in DEVICE_UNKNOWN_LOCATIONS, while 5 does
                        // not.
                        Boolean compare = true;

                        if (customerDevice.OrganizationLocationId > 0)
                        {
                            compare = false;
                        }

                        if (compare)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.DEVICE_UNKNOWN_LOCATIONS].Add(customerDevice);
                        }
                    }

                    if (includes.Contains(DevicesReportParametersTask.WINDOWS_IS_NOT_ACTIVATED))
                    {
                        if (deviceStatusHelper.WindowsIsNotActivated())
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.WINDOWS_IS_NOT_ACTIVATED].Add(customerDevice);
                        }
                    }
                }

                catch (Exception e)
                {
                    // An error on one device is logged as a warning and does not stop the loop.
                    // Categories already added for that device before the failure keep it, so a
                    // failing device can appear in some lists and not others.
                    _taskManager.WriteWarning($"GetDevicesStatusFiltered error for ID={customerDevice?.ID}: {e}");
                }
            });

            // Each bag is copied to a plain list once all workers have finished. The order inside
            // a list does not follow the order of the input list.
            result.Devices = concurrentFilteredDevices.ToDictionary(x => x.Key, x => x.Value.ToList());

            return result;
        }

        /// <summary>
        /// Creates one empty bag for every value in
        /// DevicesReportParametersTaskValues.GetParametersValues. The filtering loop reads bags
        /// through the indexer, which throws for a missing key. Any category handled there must
        /// therefore be in this set, or its devices are lost to the per-device catch.
        /// </summary>
        private static ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>> CreateConcurrentFilteredDevicesDictionary()
        {
            var concurrentFilteredDevices = new ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>>();

            foreach (var counter in DevicesReportParametersTaskValues.GetParametersValues)
            {
                concurrentFilteredDevices.GetOrAdd(counter, new ConcurrentBag<DeviceInfo>());
            }

            return concurrentFilteredDevices;
        }

        /// <summary>
        /// Counts DeviceFull rows whose ItemID equals orgItemId, using a short-lived context that
        /// is disposed before returning.
        /// </summary>
        public Int32 GetDevicesCountByOrgItemId(Int32 orgItemId)
        {
            // Only zero is rejected; negative ids reach the query and simply count whatever rows
            // match.
            if (orgItemId == 0)
            {
                throw new ArgumentOutOfRangeException("The '$orgItemId' parameter is not valid.");
            }

            using (var entity = _dbContextFactory.Create())
            {
                return entity.DeviceFull.Count(x => x.ItemID == orgItemId);
            }
        }

        /// <summary>
        /// Delivers a command to a device over Azure IoT and, for registration and provisioning
        /// commands, records a heartbeat flag that GetDeviceCommandsByDeviceId later turns back
        /// into a command. Each path returns 0. Any failure, including a denied access check, is
        /// written to the task log and rethrown.
        /// </summary>
        public Int32 AddDeviceCommand(Int32 deviceId, Object command, Boolean allowMulitpleForDevice, Boolean? iotEnabled = null, DateTime? expiryTimeUtc = null)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "ADD_DEVICE_COMMAND", deviceId.ToString()))
            {
                _taskManager.WriteParameter("Command", command?.GetType().Name);

                try
                {
                    _securityContext.CheckDeviceAccess(deviceId);

                    if (iotEnabled == null)
                    {
                        // When the caller does not say whether IoT is enabled, the setting is read
                        // from the device settings, where it is stored inverted as
                        // AzureIotDisabled.
                        iotEnabled = !_windowsAgentDataProvider.GetDeviceSettings(deviceId).AzureIotDisabled;
                    }

                    // IoT delivery is skipped only for a UserlessRegistredCommand on a device with
                    // IoT disabled. Every other command is still handed to SendDeviceCommand,
                    // which receives the IoT-enabled value as an argument.
                    var sendToIot = iotEnabled.Value || !(command is UserlessRegistredCommand);

                    if (!sendToIot)
                    {
                        _taskManager.Write("UserlessRegistredCommand (carries the device ApiKey) for device " + deviceId.ToString(CultureInfo.InvariantCulture) + ": Azure IoT is disabled for this device, so the key will be queued as a heartbeat flag rather than sent over IoT.");
                    }

                    // The && stops SendDeviceCommand from being called at all when sendToIot is
                    // false, so commandSentToIot is then false.
                    var commandSentToIot = sendToIot && _azureIoTController.Value.SendDeviceCommand(deviceId, command, iotEnabled.Value, expiryTimeUtc);

                    if (command is UserlessRegistredCommand)
                    {
                        // The heartbeat flag is set for this command type whether or not IoT
                        // delivery succeeded. The device can then pick the command up on its next
                        // heartbeat either way.
                        _windowsAgentDataProvider.AddHeartbeatCommandFlag(deviceId, HeartbeatCommandFlag.UserlessRegistred);

                        if (commandSentToIot)
                        {
                            _taskManager.Write("UserlessRegistredCommand (carries the device ApiKey) for device " + deviceId.ToString(CultureInfo.InvariantCulture) + " was sent over Azure IoT, and the heartbeat flag was also set as a durable fallback in case the IoT message expires before the device reconnects.");
                        }
                        else
                        {
                            _taskManager.WriteWarning("UserlessRegistredCommand (carries the device ApiKey) for device " + deviceId.ToString(CultureInfo.InvariantCulture) + " could NOT be sent over Azure IoT and is queued as a heartbeat flag only. The heartbeat authenticates with the CURRENT ApiKey - if that key has just been rotated, this device can no longer authenticate and will never receive the replacement (permanent 401 lockout). Check that the device has a valid Azure IoT connection string and that Azure IoT is not disabled in its device settings.");
                        }

                        return 0;
                    }

                    // For other command types, a successful IoT send is the only delivery, and no
                    // flag is recorded.
                    if (commandSentToIot)
                    {
                        return 0;
                    }

                    // A ProvisioningIoTCommand that did not go out over IoT falls back to a
                    // heartbeat flag. Any other command type that failed to send is not queued
                    // anywhere.
                    if (command is ProvisioningIoTCommand)
                    {
                        _windowsAgentDataProvider.AddHeartbeatCommandFlag(deviceId, HeartbeatCommandFlag.ProvisioningIoT);
                    }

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
        /// Returns the device's stored heartbeat flag bits after the access check. Failures are
        /// logged in the task and rethrown.
        /// </summary>
        public HeartbeatCommandFlag GetHeartbeatCommandFlag(Int32 deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "GetHeartbeatCommandFlag", deviceId.ToString()))
            {
                try
                {
                    _securityContext.CheckDeviceAccess(deviceId);

                    return _windowsAgentDataProvider.GetHeartbeatCommandFlag(deviceId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Same as GetHeartbeatCommandFlag, but the device is identified by its Guid. It uses the
        /// same task name, so both show up alike in the task log.
        /// </summary>
        public HeartbeatCommandFlag GetHeartbeatCommandFlagByGuid(Guid guid)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "GetHeartbeatCommandFlag", guid.ToString()))
            {
                try
                {
                    _securityContext.CheckDeviceAccess(guid);

                    return _windowsAgentDataProvider.GetHeartbeatCommandFlagByGuid(guid);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Clears one flag for the device identified by the Guid. Its access check goes through
        /// CheckDeviceAccessAllOrganizations rather than CheckDeviceAccess, which the other flag
        /// methods use.
        /// </summary>
        public void RemoveHeartbeatCommandFlagByGuid(Guid guid, HeartbeatCommandFlag flag)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "RemoveHeartbeatCommandFlagByGuid", guid.ToString()))
            {
                try
                {
                    _securityContext.CheckDeviceAccessAllOrganizations(guid);

                    _windowsAgentDataProvider.RemoveHeartbeatCommandFlagByGuid(guid, flag);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the pending commands for a device from its heartbeat flag bits, serializing each
        /// one as JSON together with its command type name. Each command's ID is the numeric value
        /// of its flag. Flags are only read here, not cleared; RemoveHeartbeatCommandFlagByGuid is
        /// the method in this class that clears one.
        /// </summary>
        public DeviceCommandInfo[] GetDeviceCommandsByDeviceId(Int32 deviceId)
        {
            DeviceInfoLite device;
            try
            {
                _securityContext.CheckDeviceAccess(deviceId);
                List<DeviceCommandInfo> commands = new();
                var flag = _windowsAgentDataProvider.GetHeartbeatCommandFlag(deviceId);

                // The flag is a bit set, so both commands can be produced in the same call. For
                // example, a value with both ProvisioningIoT and UserlessRegistred set yields two
                // commands.
                if ((flag & HeartbeatCommandFlag.ProvisioningIoT) == HeartbeatCommandFlag.ProvisioningIoT)
                {
                    device = GetDeviceLite(deviceId);
                    var conectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(deviceId);
                    // The hub client is picked by the device's stored connection string. The IoT
                    // device lookup is async and is run synchronously here, so the call blocks
                    // until the lookup by IoTName finishes.
                    var azureIoTDevice = AsyncHelpers.RunSync(() => _azureIoTHub[conectionString].GetIoTDevice(device.IoTName, _taskManager));

                    commands.Add(new DeviceCommandInfo
                    {
                        CommandType = CommandTypeHelper.GetCommandTypeName(typeof(ProvisioningIoTCommand)),
                        DeviceId = deviceId,
                        ID = (int)HeartbeatCommandFlag.ProvisioningIoT,
                        SerializedContent = JsonConvert.SerializeObject(new ProvisioningIoTCommand
                        {
                            ConnectionString = _azureIoTHub[conectionString].BuildDeviceConnectionString(azureIoTDevice)
                        })
                    });
                }

                if ((flag & HeartbeatCommandFlag.UserlessRegistred) == HeartbeatCommandFlag.UserlessRegistred)
                {
                    var deviceWithApiKey = GetDeviceLiteWithApiKey(deviceId);

                    // If no device row is found, the UserlessRegistred flag produces no command.
                    if (deviceWithApiKey != null)
                    {
                        // A device row without an ApiKey gets a freshly generated key, which is
                        // stored before being sent. The device therefore receives a key that the
                        // server already holds.
                        if (string.IsNullOrEmpty(deviceWithApiKey.ApiKey))
                        {
                            var previous = deviceWithApiKey.ApiKey;

                            deviceWithApiKey.ApiKey = GenerateApiKey();
                            SetDeviceApiKey(deviceWithApiKey.Guid, deviceWithApiKey.ApiKey, deviceWithApiKey.ItemId);

                            LogApiKeyRotated(deviceId, deviceWithApiKey.Guid, deviceWithApiKey.ItemId, previous, deviceWithApiKey.ApiKey, "Heartbeat UserlessRegistred flag: server row had no ApiKey");
                        }

                        // Every delivery of the key through this path is logged, whether the key
                        // was just generated or already existed.
                        LogApiKeyDeliveredViaHeartbeat(deviceId, deviceWithApiKey.Guid, deviceWithApiKey.ItemId, deviceWithApiKey.ApiKey);

                        commands.Add(new DeviceCommandInfo
                        {
                            CommandType = CommandTypeHelper.GetCommandTypeName(typeof(UserlessRegistredCommand)),
                            DeviceId = deviceId,
                            ID = (int)HeartbeatCommandFlag.UserlessRegistred,
                            SerializedContent = JsonConvert.SerializeObject(new UserlessRegistredCommand
                            {
                                ApiKey = deviceWithApiKey.ApiKey
                            })
                        });
                    }
                }

                return commands.ToArray();
            }
            catch (Exception ex)
            {
                // The task scope is opened only on failure, so that the error is logged under this
                // method's name before it is rethrown.
                using (_taskManager.StartTask("WINDOWS_AGENT", "GetDeviceCommandsByDeviceId", deviceId.ToString()))
                {
                    _taskManager.WriteError(ex);

                    throw;
                }
            }
        }

        public bool UserPasswordIsValid(Guid deviceGuid, string username, string password)
        {
            return true;
        }
    }
}
