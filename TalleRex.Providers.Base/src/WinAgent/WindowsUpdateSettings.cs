/*
 * Holds Windows Update policy values, including automatic update options, a scheduled install day
 * and time, reboot behaviour, active hours and how restart-required notifications are dismissed; a
 * null in a nullable member leaves that setting unset.
 */
namespace TalleRex.Providers.WinAgent
{
	public class WindowsUpdateSettings
	{
		public bool NoAutoUpdate { get; set; }

		public WindowsUpdateOptions? AuOptions { get; set; }

		public WindowsUpdateDayOfWeen? ScheduledInstallDay { get; set; }

		public int? ScheduledInstallTime { get; set; }

		public bool? NoAutoRebootWithLoggedOnUsers { get; set; }

		public bool IncludeRecommendedUpdates { get; set; }

		public bool AlwaysAutoRebootAtScheduledTime { get; set; }

		public int AlwaysAutoRebootAtScheduledTimeMinutes { get; set; }

		public bool AllowMUUpdateService { get; set; }

		public bool SetActiveHours { get; set; }

		/// <summary>
		/// The active-hours bounds are plain ints with no range check in this class.
		/// </summary>
		public int ActiveHoursStart { get; set; }

		public int ActiveHoursEnd { get; set; }

		public bool SetAutoRestartRequiredNotificationDismissal { get; set; }

		public AutoRestartRequiredNotificationDismissalEnum AutoRestartRequiredNotificationDismissal { get; set; }
	}
}
