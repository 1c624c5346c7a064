using System;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// The scheduling service's answer for one ticket (read from its JSON): a plain-language Message,
    /// and on success the slot it booked, with the tighter reason code in SchedulingInfo.Result.
    /// </summary>
    public class SchedulingResultModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public SchedulingResultInfo SchedulingInfo { get; set; }
        public SchedulingDetails SchedulingDetails { get; set; }
    }

    /// <summary>
    /// The booked slot and the member it went to; Result is the reason code.
    /// </summary>
    public class SchedulingResultInfo
    {
        public string Result { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string UserIdentifier { get; set; }
    }

    /// <summary>
    /// How the slot was chosen: the chosen start (preferred over SchedulingInfo.StartTime) and the candidates
    /// weighed, which BotController stores as they came (SchedulingInvitation.MembersAndScoresJson).
    /// </summary>
    public class SchedulingDetails
    {
        public DateTimeOffset? ScheduledStartTime { get; set; }
        public AdvancedSchedulingDetails AdvancedSchedulingDetails { get; set; }
    }

    public class AdvancedSchedulingDetails
    {
        public global::System.Text.Json.JsonElement? AllCandidates { get; set; }
    }
}
