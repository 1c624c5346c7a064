using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using NLog;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(NotifyMissingUpdatesCommand))]
    public class NotifyMissingUpdatesCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// At most one missing-updates notification per 48 hours, measured in UTC.
        /// </summary>
        private static readonly TimeSpan NotificationThrottle = TimeSpan.FromHours(48);

        /// <summary>
        /// Shows the missing-updates notification unless throttled; all errors are logged, never
        /// thrown.
        /// </summary>
        public void Execute(object command) {
            try {
                var lastShown = DeviceSettingsHelper.Get<DateTime?>(DeviceSettings.Inst, DeviceSettingKeys.WuSlaNotificationLastShownUtc);
                // When there is no stored timestamp, the notification always proceeds. Example:
                // last shown 30 hours ago means 30 < 48, so it is skipped.
                if (lastShown.HasValue && DateTime.UtcNow - lastShown.Value < NotificationThrottle) {
                    this.Log.Info($"NotifyMissingUpdates: last shown {lastShown:u} (< 48h ago) — throttled, skipping.");
                    return;
                }

                bool signaled = SignalUserSession();
                if (!signaled) {
                    // No UI process was signaled. Do NOT record the notification as shown:
                    // leaving the throttle marker untouched keeps the next run eligible.
                    this.Log.Info("NotifyMissingUpdates: no user-context UI process signaled — not recording timestamp.");
                    return;
                }

                // The time is stored only after a successful signal, which starts the next 48-hour
                // window.
                DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.WuSlaNotificationLastShownUtc, (DateTime?)DateTime.UtcNow);
            }
            catch (Exception ex) {
                this.Log.Error(ex, nameof(NotifyMissingUpdatesCommandRunner));
            }
        }

        // Opens the UI event of each UI process and sets it. Returns true when at least one process was signaled.
        private bool SignalUserSession() {
            bool signaled = false;
            // Each matching process has its own event, named by its process id, so every open UI
            // session is reached.
            foreach (var proc in ProcessService.Inst.GetProcessesByName(ConfigurationManager.AppSettings["ConfigurationProcessName"])) {
                try {
                    var eventHandle = NamedEvent.OpenExisting($@"Global\MissingUpdates.{proc.Id}");
                    eventHandle.Set();
                    signaled = true;
                }
                catch (Exception ex) {
                    this.Log.Warn("NotifyMissingUpdates: EventWaitHandle.OpenExisting error: " + ex);
                }
            }
            return signaled;
        }

        public bool IsLongRunning => false;
    }
}
