/*
 * Turns a DeviceReportWindowsUpdateSettings, whose fields are nullable, into report cells that are
 * all strings: booleans become Yes or No, integers their digits, enums their GetDescription text,
 * and any missing value an empty string. Each property carries a DisplayName attribute that serves
 * as its column label. The parameterless constructor yields an all-empty row. The converting
 * constructor sends every field through one of three static formatters, so a null source object or
 * a null field ends up as empty text rather than null.
 */
using System.ComponentModel;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
	public class DeviceReportWindowsUpdateSettingsFormatted
	{
		[DisplayName("Auto Update Enabled")]
		public string AutoUpdateEnabled { get; set; }
		[DisplayName("Auto Update Options")]
		public string AutoUpdateOptions { get; set; }
		[DisplayName("Scheduled Install Day")]
		public string ScheduledInstallDay { get; set; }
		[DisplayName("Scheduled Install Time")]
		public string ScheduledInstallTime { get; set; }
		[DisplayName("Auto Reboot With Logged On Users")]
		public string AutoRebootWithLoggedOnUsers { get; set; }
		[DisplayName("Include Recommended Updates")]
		public string IncludeRecommendedUpdates { get; set; }
		[DisplayName("Install updates for other Microsoft products")]
		public string AllowMUUpdateService { get; set; }
		[DisplayName("Always automatically restart at the scheduled time")]
		public string AlwaysAutoRebootAtScheduledTime { get; set; }
		[DisplayName("Always automatically restart at the scheduled time timeout (minutes)")]
		public string AlwaysAutoRebootAtScheduledTimeMinutes { get; set; }
		[DisplayName("Active Hours Enabled")]
		public string SetActiveHours { get; set; }
		[DisplayName("Active Hours Start")]
		public string ActiveHoursStart { get; set; }
		[DisplayName("Active Hours End")]
		public string ActiveHoursEnd { get; set; }
		[DisplayName("Show a notification when your PC requires a restart to finish updating")]
		public string SetAutoRestartRequiredNotificationDismissal { get; set; }
		[DisplayName("Notification dismissal method")]
		public string AutoRestartRequiredNotificationDismissal { get; set; }
	
		/// <summary>
		/// Sets every field to empty text, so a row built without source data never holds null.
		/// </summary>
		public DeviceReportWindowsUpdateSettingsFormatted()
		{
			this.AutoUpdateEnabled = string.Empty;
			this.AutoUpdateOptions = string.Empty;
			this.ScheduledInstallDay = string.Empty;
			this.ScheduledInstallTime = string.Empty;
			this.AutoRebootWithLoggedOnUsers = string.Empty;
			this.IncludeRecommendedUpdates = string.Empty;
			this.AllowMUUpdateService = string.Empty;
			this.AlwaysAutoRebootAtScheduledTime = string.Empty;
			this.AlwaysAutoRebootAtScheduledTimeMinutes = string.Empty;
			this.SetActiveHours = string.Empty;
			this.ActiveHoursStart = string.Empty;
			this.ActiveHoursEnd = string.Empty;
			this.SetAutoRestartRequiredNotificationDismissal = string.Empty;
			this.AutoRestartRequiredNotificationDismissal = string.Empty;
		}

		/// <summary>
		/// The ?. accesses make a null windowsUpdateSettings behave like one whose fields are all
		/// null, which gives the same all-empty row as the parameterless constructor.
		/// </summary>
		public DeviceReportWindowsUpdateSettingsFormatted(DeviceReportWindowsUpdateSettings windowsUpdateSettings)
		{
			this.AutoUpdateEnabled = FormatBoolField(windowsUpdateSettings?.AutoUpdateEnabled);
			this.AutoUpdateOptions = FormatEnumField<WindowsUpdateOptions>(windowsUpdateSettings?.AutoUpdateOptions);
			this.ScheduledInstallDay = FormatEnumField<WindowsUpdateDayOfWeen>(windowsUpdateSettings?.ScheduledInstallDay);
			this.ScheduledInstallTime = FormatIntField(windowsUpdateSettings?.ScheduledInstallTime);
			// The source stores the negative flag while the column label is positive, so the value
			// is inverted: true shows No, false shows Yes, and null stays null and shows empty.
			// The (bool) cast only runs after the null check.
			this.AutoRebootWithLoggedOnUsers = FormatBoolField(windowsUpdateSettings?.NoAutoRebootWithLoggedOnUsers == null ? (bool?)null : !(bool)windowsUpdateSettings.NoAutoRebootWithLoggedOnUsers);
			this.IncludeRecommendedUpdates = FormatBoolField(windowsUpdateSettings?.IncludeRecommendedUpdates);
			this.AllowMUUpdateService = FormatBoolField(windowsUpdateSettings?.AllowMUUpdateService);
			this.AlwaysAutoRebootAtScheduledTime = FormatBoolField(windowsUpdateSettings?.AlwaysAutoRebootAtScheduledTime);
			this.AlwaysAutoRebootAtScheduledTimeMinutes = FormatIntField(windowsUpdateSettings?.AlwaysAutoRebootAtScheduledTimeMinutes);
			this.SetActiveHours = FormatBoolField(windowsUpdateSettings?.SetActiveHours);
			this.ActiveHoursStart = FormatIntField(windowsUpdateSettings?.ActiveHoursStart);
			this.ActiveHoursEnd = FormatIntField(windowsUpdateSettings?.ActiveHoursEnd);
			this.SetAutoRestartRequiredNotificationDismissal = FormatBoolField(windowsUpdateSettings?.SetAutoRestartRequiredNotificationDismissal);
			this.AutoRestartRequiredNotificationDismissal = FormatEnumField<AutoRestartRequiredNotificationDismissalEnum>(windowsUpdateSettings?.AutoRestartRequiredNotificationDismissal);
		}
	
		/// <summary>
		/// Null gives empty text; true and false map to Yes and No.
		/// </summary>
		private static string FormatBoolField(bool? value)
		{
			if (!value.HasValue)
			{
				return string.Empty;
			}

			return value.Value ? "Yes" : "No";
		}

		/// <summary>
		/// Null gives empty text; otherwise the integer's ToString is used, so 120 becomes "120".
		/// </summary>
		private static string FormatIntField(int? value)
		{
			if (!value.HasValue)
			{
				return string.Empty;
			}

			return value.Value.ToString();
		}

		/// <summary>
		/// The struct, Enum constraint lets T? be a nullable enum. A value not declared in T, such
		/// as a raw 9, prints as "9 (Unknown value)" instead of reaching GetDescription.
		/// Enum.IsDefined also treats an undeclared combination of flag values as unknown.
		/// </summary>
		private static string FormatEnumField<T>(T? value)
			where T : struct, global::System.Enum
		{
			if (!value.HasValue)
			{
				return string.Empty;
			}

			if (!global::System.Enum.IsDefined(typeof(T), value.Value))
			{
				return value.Value.ToString() + " (Unknown value)";
			}

			return value.Value.GetDescription();
		}

	}
}
