using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled task that reads the device-connection events emitted by the Azure IoT Hubs
    /// since <c>START_DATE</c> and sends <c>DeviceConnectionAlertsDefaultTemplate</c> to the notification
    /// groups of devices that went offline or came back online.
    /// <para>
    /// Settings rows without a usable IoT Hub connection string are skipped, scanned IoT hubs
    /// are de-duplicated by host name, and events for IoT names unknown to the panel are
    /// logged and skipped.
    /// </para>
    /// </summary>
    public class DeviceConnectionAlertsTask : SchedulerTask
    {
        private const string START_DATE = "START_DATE";

        // Maximum age, in days, of events that are still read from the built-in endpoint.
        private const int MaxRetentionDays = 7;

        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly ISchedulerController _schedulerController;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly AzureIoTHub _azureIoTHub;

        private Dictionary<int, (List<DeviceConnectionState> Offline, List<DeviceConnectionState> Online)> _alertsByGroup;
        private bool _sendingEnabled;

        public DeviceConnectionAlertsTask(
            Defer<IPackageController> packageController,
            Defer<IWindowsAgentController> windowsAgentController,
            ITaskManager taskManager,
            WindowsAgentDataProvider windowsAgentDataProvider,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<ISchedulerController> schedulerController,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            AzureIoTHub azureIoTHub)
        {
            _packageController = packageController;
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
            _windowsAgentDataProvider = windowsAgentDataProvider;
            _userController = userController;
            _organizationController = organizationController;
            _schedulerController = schedulerController.Value;
            _notificationGroupProcessor = notificationGroupProcessor;
            _azureIoTHub = azureIoTHub;
        }

        /// <summary>
        /// Top-level entry point. Cancellation is rethrown so the scheduler can stop the task,
        /// while any other failure is logged and swallowed, so the "End" line is still written.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start DeviceConnectionAlertsTask");

                BackgroundTask topTask = _taskManager.TopTask;
                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                await ProcessDeviceConnectionEventsAsync(topTask, user);
            }
            catch (OperationCanceledException)
            {
                // Rethrown rather than logged, so a stop request is not reported as a task error.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End DeviceConnectionAlertsTask");
        }

        private async Task ProcessDeviceConnectionEventsAsync(
            BackgroundTask topTask,
            UserInfo user)
        {
            _taskManager.Write("ProcessDeviceConnectionEvents - started...");

            // The scan window runs from the stored sync point to now; an unreadable or missing
            // value starts one day back.
            DateTime startDate = ParseStartDate(topTask);
            // Local time, matching the local-time format that UpdateStartDate writes back and
            // ParseStartDate reads.
            DateTime endDate = DateTime.Now;

            // one batch per notification group, accumulated while walking the connection strings
            _alertsByGroup = new Dictionary<int, (List<DeviceConnectionState> Offline, List<DeviceConnectionState> Online)>();

            MailTemplateItem settings = _userController.Value.GetMailTemplate(user.UserId, "DeviceConnectionAlertsDefaultTemplate");
            // A missing template is treated the same as a disabled one: nothing is sent, and no
            // pending alert is completed.
            _sendingEnabled = settings != null && settings.Enable;
            if (!_sendingEnabled)
            {
                // events are still read to advance the sync time, they are just not delivered
                _taskManager.Write("ProcessDeviceConnectionEvents - \"Device Connection Alerts\" mail template is missing or disabled, no alerts will be sent.");
            }

            // Events are read and persisted before the pending alerts are queried, so outages
            // recorded in this run are picked up by the same run.
            DateTime newSyncTime = await CollectIotEventsAsync(startDate, endDate);

            // send each group one combined alert email and mark its alerts sent;
            // alerts of a group whose send fails stay pending so the next run retries it
            if (_sendingEnabled)
            {
                // Offline is collected before online, which fills each group's Offline list first;
                // a device is placed by which timestamp argument it carries.
                Dictionary<int, int[]> pendingOffline = await CollectPendingOfflineAlertsAsync();
                Dictionary<int, int[]> pendingOnline = await CollectPendingOnlineAlertsAsync();

                var failedGroups = new HashSet<int>();
                foreach (KeyValuePair<int, (List<DeviceConnectionState> Offline, List<DeviceConnectionState> Online)> group in _alertsByGroup)
                {
                    // Checked between groups, so a cancel never interrupts a send after its
                    // template has been evaluated.
                    _taskManager.InterruptionPoint();
                    // A group that has nothing pending is never added to the dictionary, so an
                    // empty email is never sent.
                    if (!await SendGroupConnectionAlertAsync(group.Key, user, settings, group.Value.Offline, group.Value.Online))
                        failedGroups.Add(group.Key);
                }

                // Delivered offline alerts are only marked as sent, because the device stays
                // offline and must not be reported again.
                await CompleteDeliveredAlertsAsync(pendingOffline, failedGroups, "Offline",
                    deviceId => _windowsAgentController.Value.MarkConnectionAlertSent(deviceId));
                // A delivered online alert ends the episode, so its state row is deleted outright.
                await CompleteDeliveredAlertsAsync(pendingOnline, failedGroups, "Online",
                    deviceId => _windowsAgentController.Value.DeleteDeviceConnectionAlertState(deviceId));
            }

            // This runs even when sending is disabled or some groups failed; pending alerts stay
            // in storage, so the window can still move forward.
            UpdateStartDate(topTask, newSyncTime);

            _taskManager.Write("ProcessDeviceConnectionEvents - done.");
        }

        /// <summary>
        /// Completes the alert state of every device whose combined group email was delivered;
        /// devices whose email did not go out stay pending so the next run retries them.
        /// </summary>
        private async Task CompleteDeliveredAlertsAsync(
            Dictionary<int, int[]> pending,
            HashSet<int> failedGroups,
            string kind,
            Func<int, Task> complete)
        {
            foreach ((int deviceId, int[] groupIds) in pending)
            {
                // A device in several groups is completed only when every one of its groups
                // delivered. If even one group failed, the device stays pending, and the groups
                // that succeeded will get the device again on the retry.
                if (groupIds.Any(failedGroups.Contains))
                {
                    _taskManager.WriteWarning($"{kind} alert for device {deviceId} was not delivered, it will be retried on the next run.");
                    continue;
                }
                await complete(deviceId);
            }
        }

        /// <summary>
        /// Reads <c>START_DATE</c>, defaulting to one day ago when it is missing or unreadable,
        /// and raises it to the endpoint's <see cref="MaxRetentionDays"/> retention when it is older.
        /// </summary>
        private DateTime ParseStartDate(BackgroundTask topTask)
        {
            string raw = topTask.GetParamValue(START_DATE)?.ToString();
            if (string.IsNullOrEmpty(raw) ||
                !DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime startDate))
            {
                // The fallback is one day, not the full seven-day retention, so a lost parameter
                // does not replay a week of events.
                return DateTime.Now.AddDays(-1);
            }

            // Example: running on the 10th with START_DATE on the 1st gives a scan that starts on
            // the 3rd.
            DateTime retentionFloor = DateTime.Now.AddDays(-MaxRetentionDays);
            if (startDate >= retentionFloor)
                return startDate;

            _taskManager.Write($"START_DATE {startDate:yyyy-MM-dd HH:mm:ss} is older than the built-in endpoint retention, " +
                               $"scanning from {retentionFloor:yyyy-MM-dd HH:mm:ss} instead.");
            return retentionFloor;
        }

        /// <summary>
        /// Reads the device-connection events emitted in the window from every device-connection
        /// Azure IoT Hub.
        /// </summary>
        private async Task<DateTime> CollectIotEventsAsync(DateTime startDate, DateTime endDate)
        {
            // This starts at now and is lowered to the earliest point that any hub actually read
            // up to, so a hub that lagged is re-read next run instead of skipped.
            DateTime newSyncTime = endDate;
            // Host names are compared ignoring case, because DNS names are case-insensitive.
            var scannedHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string connectionString in _windowsAgentDataProvider.GetAzureIotConnectionStrings())
            {
                _taskManager.InterruptionPoint();
                try
                {
                    AzureIoTHubItem settings;
                    try
                    {
                        // The indexer can throw on a malformed connection string. This inner catch
                        // keeps one bad row from hitting the outer catch, which would log it as a
                        // read failure.
                        settings = _azureIoTHub[connectionString];
                    }
                    catch (Exception rowException)
                    {
                        // one malformed settings row must not drop the others
                        _taskManager.WriteWarning("CollectIotEvents: skipping unusable settings row - " +
                                                  rowException.Message);
                        continue;
                    }

                    if (settings.IsNull)
                    {
                        _taskManager.WriteWarning("CollectIotEvents: skipping a settings row with no IoT Hub connection string.");
                        continue;
                    }

                    // several rows may point to the same hub; reading it twice would emit
                    // duplicate alerts for the same events
                    if (!scannedHosts.Add(settings.HostName))
                    {
                        _taskManager.Write("CollectIotEvents: " + settings.HostName + " already scanned in this run, skipping duplicate settings row.");
                        continue;
                    }

                    (DateTime maxSyncTime, List<DeviceConnectionEvent> events) = await settings.ReadDeviceConnectionEventsAsync(startDate, endDate, _taskManager);

                    // The minimum is taken across hubs. Example: if hubs finish at 10:05 and
                    // 10:02, the next run starts at 10:02, so a hub that read up to 10:05 may
                    // replay its last 3 minutes of events.
                    if (maxSyncTime < newSyncTime)
                        newSyncTime = maxSyncTime;

                    foreach (DeviceConnectionEvent ev in events)
                        await ProcessConnectionEventAsync(connectionString, ev);
                }
                catch (Exception ex)
                {
                    // A hub that throws lowers newSyncTime to the window start, so the events it
                    // never read are retried by the next run.
                    newSyncTime = startDate;
                    _taskManager.WriteWarning($"CollectIotEvents failed for connection string: {ex}");
                }
            }

            return newSyncTime;
        }

        /// <summary>
        /// Processes a single device-connection event: persists an offline event so the
        /// alert can be emitted later, and closes the outage and retries pending diagnostic
        /// collections on reconnect.
        /// </summary>
        private async Task ProcessConnectionEventAsync(
            string connectionString,
            DeviceConnectionEvent ev)
        {
            // A return of 0 means the IoT name is not mapped. The lookup is scoped by connection
            // string because the same IoT name can exist on different hubs.
            int deviceId = _windowsAgentDataProvider.GetDeviceIdByIoTName(connectionString, ev.DeviceId);
            if (deviceId == 0)
            {
                _taskManager.WriteWarning($"Connection event ignored: no device in the panel has IoT name '{ev.DeviceId}'.");
                return;
            }

            DeviceInfoLite device = _windowsAgentController.Value.GetDeviceLite(deviceId);
            if (device == null)
            {
                _taskManager.WriteWarning($"Connection event ignored: device {deviceId} (IoT name '{ev.DeviceId}') could not be loaded.");
                return;
            }

            // Matched case-insensitively; a null operation type falls through to the "unexpected
            // operation" branch.
            string operation = ev.OperationType?.ToLowerInvariant();
            if (operation == "devicedisconnected")
            {
                _taskManager.Write($"Device disconnected: {device.FriendlyName ?? device.Name} at {ev.OperationTimestamp}");
                // record the outage; the alert mail is sent from the pending state
                await _windowsAgentController.Value.UpsertDeviceConnectionAlertState(deviceId, ev.OperationTimestamp);
            }
            else if (operation == "deviceconnected")
            {
                _taskManager.Write($"Device connected: {device.FriendlyName ?? device.Name} at {ev.OperationTimestamp}");
                // close the outage episode
                await _windowsAgentController.Value.CloseDeviceConnectionOutage(deviceId, ev.OperationTimestamp, _sendingEnabled);

                // send diagnostic collections that could not be delivered while the device was offline
                try
                {
                    // This runs after the outage is closed, and a failure here is only logged, so
                    // it never blocks the connection events that follow.
                    await _windowsAgentController.Value.DispatchUndeliveredDiagnosticCollections(deviceId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Pending diagnostic collections for " + (device.FriendlyName ?? device.Name) +
                                                   " could not be sent on reconnect.");
                }
            }
            else
            {
                _taskManager.WriteWarning($"Connection event ignored: unexpected operation '{ev.OperationType}' for device {device.FriendlyName ?? device.Name}.");
            }
        }

        /// <summary>
        /// Queues the devices with a pending offline alert into their notification groups and
        /// returns, per device, the ids of the groups whose combined alert email is to be sent.
        /// </summary>
        private async Task<Dictionary<int, int[]>> CollectPendingOfflineAlertsAsync()
        {
            var queued = new Dictionary<int, int[]>();
            try
            {
                // This includes offline alerts carried over from earlier runs whose group send
                // failed.
                IReadOnlyList<DeviceConnectionAlertPending> dueAlerts = await _windowsAgentController.Value.GetDevicesPendingOfflineAlert();
                _taskManager.Write($"Pending offline alerts: {dueAlerts.Count}");

                foreach (DeviceConnectionAlertPending alert in dueAlerts)
                {
                    _taskManager.InterruptionPoint();

                    var device = new DeviceInfoLite
                    {
                        Id = alert.DeviceId,
                        Name = alert.Name,
                        FriendlyName = alert.FriendlyName
                    };

                    // The time is formatted as plain text for the template, with no culture
                    // specified, so the current culture's calendar applies.
                    int[] groupIds = await AddDeviceToGroupsAsync(device,
                        offline: alert.DisconnectedAt.ToString("yyyy-MM-dd HH:mm:ss"));

                    if (groupIds.Length > 0)
                    {
                        // Devices that are in no group are left pending here, unlike the online
                        // branch, which deletes the state.
                        queued[alert.DeviceId] = groupIds;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // On a mid-loop failure, the devices already added to groups are still returned
                // and sent; the remaining devices stay pending.
                _taskManager.WriteError(ex, "CollectPendingOfflineAlerts error");
            }
            return queued;
        }

        /// <summary>
        /// Queues the devices with a pending online alert into their notification groups and
        /// returns, per device, the ids of the groups whose combined alert email is to be sent.
        /// </summary>
        private async Task<Dictionary<int, int[]>> CollectPendingOnlineAlertsAsync()
        {
            var queued = new Dictionary<int, int[]>();
            try
            {
                IReadOnlyList<DeviceConnectionAlertPending> connectedAlerts = await _windowsAgentController.Value.GetDevicesPendingOnlineAlert();
                _taskManager.Write($"Pending online alerts: {connectedAlerts.Count}");

                foreach (DeviceConnectionAlertPending alert in connectedAlerts)
                {
                    _taskManager.InterruptionPoint();

                    var device = new DeviceInfoLite
                    {
                        Id = alert.DeviceId,
                        Name = alert.Name,
                        FriendlyName = alert.FriendlyName
                    };

                    // ConnectedAt can be null, and a null online value is still added to the
                    // Online list, because the offline argument is null.
                    int[] groupIds = await AddDeviceToGroupsAsync(device, online: alert.ConnectedAt?.ToString("yyyy-MM-dd HH:mm:ss"));

                    if (groupIds.Length > 0)
                    {
                        queued[alert.DeviceId] = groupIds;
                    }
                    else
                    {
                        // Device not in any notification group: drop the pending state so the
                        // task does not pick up the same device on every cycle.
                        await _windowsAgentController.Value.DeleteDeviceConnectionAlertState(alert.DeviceId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "CollectPendingOnlineAlerts error");
            }
            return queued;
        }

        /// <summary>
        /// Adds the device's state to the in-memory batch of every notification group it
        /// belongs to and returns those group ids. Returns an empty array when the device
        /// is not a member of any group, in which case nothing is queued for sending.
        /// </summary>
        private async Task<int[]> AddDeviceToGroupsAsync(
            DeviceInfoLite device,
            string offline = null,
            string online = null)
        {
            // The same DeviceConnectionState instance is shared by every group the device belongs
            // to.
            int[] groupIds = await _windowsAgentController.Value.GetDeviceNotificationGroups(device.Id);
            if (groupIds.Length == 0)
            {
                return groupIds;
            }

            DeviceConnectionState state = BuildDeviceConnectionState(device, offline, online);
            foreach (int groupId in groupIds)
            {
                if (!_alertsByGroup.ContainsKey(groupId))
                    _alertsByGroup[groupId] = (new List<DeviceConnectionState>(), new List<DeviceConnectionState>());

                // The list is chosen by whether an offline value was passed, not by the online
                // value, so a null ConnectedAt still lands in Online.
                if (offline != null)
                    _alertsByGroup[groupId].Offline.Add(state);
                else
                    _alertsByGroup[groupId].Online.Add(state);
            }
            return groupIds;
        }

        /// <summary>
        /// Builds the per-device state bound into the combined connection alert email.
        /// </summary>
        private static DeviceConnectionState BuildDeviceConnectionState(DeviceInfoLite device, string offlineDateTime, string onlineDateTime)
        {
            return new DeviceConnectionState
            {
                Name = device.Name,
                FriendlyName = device.FriendlyName ?? device.Name,
                OfflineDateTime = offlineDateTime,
                OnlineDateTime = onlineDateTime
            };
        }

        /// <summary>
        /// Sends one <see cref="DeviceConnectionAlertsLetter"/> to a notification group and
        /// returns whether the transport accepted it, so the caller can keep the alerts
        /// pending for a later retry when it did not.
        /// </summary>
        private async Task<bool> SendGroupConnectionAlertAsync(
            int groupId,
            UserInfo owner,
            MailTemplateItem settings,
            List<DeviceConnectionState> offlineDevices,
            List<DeviceConnectionState> onlineDevices)
        {
            _taskManager.Write($"SendGroupConnectionAlertAsync - groupId={groupId}, offline={offlineDevices.Count}, online={onlineDevices.Count}");
            try
            {
                bool htmlMail = owner.HtmlMail;
                var letter = new DeviceConnectionAlertsLetter
                {
                    User = new NotificationUserInfo { UserName = owner.Username },
                    HasOfflineDevices = offlineDevices.Count > 0,
                    HasOnlineDevices = onlineDevices.Count > 0,
                    OfflineDevices = offlineDevices,
                    OnlineDevices = onlineDevices
                };
                TemplateHashtable data = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // A template body or subject that is null is treated as empty rather than
                // throwing.
                string body = _packageController.Value.EvaluateTemplate((htmlMail ? settings.HtmlBody : settings.TextBody) ?? string.Empty, data);
                string subject = _packageController.Value.EvaluateTemplate(settings.Subject ?? string.Empty, data);

                string cssStyle = _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId);

                // The returned bool is the delivery result; false keeps this group's devices
                // pending.
                return await _notificationGroupProcessor.Value.SendMessageToGroup(
                    groupId,
                    settings.From,
                    settings.CC,
                    string.Empty,
                    subject,
                    body,
                    cssStyle,
                    settings.Priority,
                    htmlMail,
                    null,
                    settings.AipLabelId,
                    null,
                    null);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "SendGroupConnectionAlertAsync - unexpected error");
                // Any other exception counts as a failed send, so the group's alerts are retried
                // next run instead of aborting the other groups.
                return false;
            }
        }

        /// <summary>
        /// Writes the new sync time back into the schedule's <c>START_DATE</c> parameter
        /// so the next run resumes from where this one stopped.
        /// </summary>
        private void UpdateStartDate(BackgroundTask topTask, DateTime newSyncTime)
        {
            try
            {
                // If the schedule or the START_DATE parameter is missing, nothing is saved, so the
                // next run falls back to one day ago.
                ScheduleInfo schedule = _schedulerController.GetSchedule(topTask.ScheduleId);
                if (schedule == null)
                    return;

                // Parameters are reloaded because the schedule row may not include them, and
                // UpdateSchedule saves the whole array.
                schedule.Parameters = _schedulerController.GetScheduleParameters(schedule.TaskId, schedule.ScheduleId).ToArray();

                ScheduleTaskParameterInfo parameter = Array.Find(schedule.Parameters, p => p.ParameterId == START_DATE);
                if (parameter == null)
                    return;

                // The invariant culture and seven fractional digits make the value round-trip
                // exactly through TryParse with InvariantCulture in ParseStartDate.
                parameter.ParameterValue = newSyncTime.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                _schedulerController.UpdateSchedule(schedule, false);
            }
            catch (Exception ex)
            {
                // A failed save is only a warning, so the next run re-reads the same window and
                // may send duplicate alerts.
                _taskManager.WriteWarning($"UpdateStartDate failed: {ex}");
            }
        }
    }
}
