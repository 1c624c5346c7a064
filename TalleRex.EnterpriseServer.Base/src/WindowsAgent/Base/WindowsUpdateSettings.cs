/*
 * Windows Update policy options: automatic update mode, scheduled install day and time, reboot
 * behaviour, active hours, restart notification dismissal and class policy source. Nullable
 * members can be left unset, which is separate from false or zero; the others always hold a value.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class WindowsUpdateSettings
{
    public bool NoAutoUpdate { get; set; }
    public WindowsUpdateOptions? AuOptions { get; set; }
    public WindowsUpdateDayOfWeen? ScheduledInstallDay { get; set; }
    public int? ScheduledInstallTime { get; set; }
    public bool? NoAutoRebootWithLoggedOnUsers { get; set; }
    public bool IncludeRecommendedUpdates { get; set; }
    public bool AllowMUUpdateService { get; set; }
    /// <summary>
    /// Pairs with the minutes value below, which is stored even while this flag is false.
    /// </summary>
    public bool AlwaysAutoRebootAtScheduledTime { get; set; }
    public int AlwaysAutoRebootAtScheduledTimeMinutes { get; set; }
    /// <summary>
    /// Start and end take effect together with this flag, and this class checks neither their range
    /// nor their order.
    /// </summary>
    public bool SetActiveHours { get; set; }
    public int ActiveHoursStart { get; set; }
    public int ActiveHoursEnd { get; set; }
    public bool CheckOSVersion { get; set; }
    public bool SetAutoRestartRequiredNotificationDismissal { get; set; }

    public AutoRestartRequiredNotificationDismissalEnum AutoRestartRequiredNotificationDismissal { get; set; }

    public WindowsUpdateClassPolicySource? ClassPolicySource { get; set; }
}
