using System;

namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    /// <summary>
    /// The check-in policy's chat-assistant side: reminders, missed check-in notices and their
    /// escalation (BotController.GetCheckInTelriVanSettings; defaults when no policy is stored).
    /// </summary>
    public class CheckInTelriVanSettings
    {
        public bool EnableCheckOutReminder { get; set; }
        public bool AllowEmojiReactionAsResponse { get; set; }
        public bool EnableMissedCheckInNotification { get; set; }
        public int CheckInReminderResponseWaitTimeMinutes { get; set; }
        public TimeSpan EscalationDelayMinutes { get; set; }
        public int[] TelriVanEscalationAuthorizers { get; set; }
    }
}
