/*
 * Windows Update configuration read from a device. Every member is nullable, so an unset value
 * stays distinct from false or zero, and the class is not a DeviceInfo_Data subclass.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_WindowsUpdateSettings
    {
        public bool? AutoUpdateEnabled { get; set; }

        public WindowsUpdateOptions? AutoUpdateOptions { get; set; }

        public WindowsUpdateDayOfWeen? ScheduledInstallDay { get; set; }

        public int? ScheduledInstallTime { get; set; }

        public bool? NoAutoRebootWithLoggedOnUsers { get; set; }

        public bool? IncludeRecommendedUpdates { get; set; }

        public bool? AllowMUUpdateService { get; set; }

        public bool? AlwaysAutoRebootAtScheduledTime { get; set; }

        public int? AlwaysAutoRebootAtScheduledTimeMinutes { get; set; }

        /// <summary>
        /// Active hours settings: start and end are ints whose range is not checked here, and the
        /// dismissal enum is separate from its enabling flag.
        /// </summary>
        public bool? SetActiveHours { get; set; }
        public int? ActiveHoursStart { get; set; }
        public int? ActiveHoursEnd { get; set; }
        public bool? SetAutoRestartRequiredNotificationDismissal { get; set; }
        public AutoRestartRequiredNotificationDismissalEnum? AutoRestartRequiredNotificationDismissal { get; set; }
    }
}
