/*
 * Holds a device's Windows Update policy values. Every member is nullable, so a setting that was
 * not read stays null instead of taking a default such as false or zero.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportWindowsUpdateSettings
    {
        public bool? AutoUpdateEnabled { get; set; }
        /// <summary>
        /// This enum type, like the scheduled day and restart-notification types, is written with
        /// its full namespace because the file has no using directives.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateOptions? AutoUpdateOptions { get; set; }
        public TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateDayOfWeen? ScheduledInstallDay { get; set; }
        public int? ScheduledInstallTime { get; set; }
        public bool? NoAutoRebootWithLoggedOnUsers { get; set; }
        public bool? IncludeRecommendedUpdates { get; set; }
        public bool? AllowMUUpdateService { get; set; }
        public bool? AlwaysAutoRebootAtScheduledTime { get; set; }
        public int? AlwaysAutoRebootAtScheduledTimeMinutes { get; set; }
        public bool? SetActiveHours { get; set; }
        /// <summary>
        /// Active hours are plain ints with no range check here.
        /// </summary>
        public int? ActiveHoursStart { get; set; }
        public int? ActiveHoursEnd { get; set; }
        public bool? SetAutoRestartRequiredNotificationDismissal { get; set; }
        public TalleRex.EnterpriseServer.Base.WindowsAgent.Base.AutoRestartRequiredNotificationDismissalEnum? AutoRestartRequiredNotificationDismissal { get; set; }

    }
}
