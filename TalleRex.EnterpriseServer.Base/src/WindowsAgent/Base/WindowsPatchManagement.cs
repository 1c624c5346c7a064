/*
 * Patch management options: an SLA in days, hiding of updates that do not apply, and notifications
 * when updates miss the SLA, sent every 48 hours by default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class WindowsPatchManagement
{
    public const int DefaultSlaNotificationIntervalHours = 48;
    public const int MaxSlaNotificationIntervalHours = 720;

    public int? SLAForNumberOfDays { get; set; }
    public bool AutoHideNotApplicableUpdates { get; set; }

    public bool SendNotificationWhenUpdatesMissSla { get; set; } = true;

    /// <summary>
    /// The setter stores any value as given, with no call to NormalizeSlaNotificationIntervalHours.
    /// </summary>
    public int SlaNotificationIntervalHours { get; set; } = DefaultSlaNotificationIntervalHours;

    /// <summary>
    /// Maps zero or negative hours to the 48-hour default and caps anything above 720. For example,
    /// 0 gives 48, 1000 gives 720 and 24 stays 24.
    /// </summary>
    public static int NormalizeSlaNotificationIntervalHours(int hours)
    {
        if (hours <= 0)
        {
            return DefaultSlaNotificationIntervalHours;
        }

        return hours > MaxSlaNotificationIntervalHours ? MaxSlaNotificationIntervalHours : hours;
    }
}
