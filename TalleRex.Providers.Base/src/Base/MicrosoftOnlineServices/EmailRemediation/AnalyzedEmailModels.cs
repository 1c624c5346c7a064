using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation
{
    /// <summary>
    /// Single timeline event of an analyzed email.
    /// </summary>
    public class AnalyzedEmailTimelineEvent
    {
        /// <summary>
        /// Nullable, so an event with no timestamp stays null rather than defaulting to the minimum
        /// date.
        /// </summary>
        public DateTime? EventDateTimeUtc { get; set; }
        /// <summary>DeliveryAction, ThreatsRemediated, ThreatViewed, ...</summary>
        public string EventType { get; set; }
        /// <summary>System | Admin | User (Adhoc) | submission id</summary>
        public string EventSource { get; set; }
        /// <summary>Success | Failed | ""</summary>
        public string EventResult { get; set; }
        public string EventDetails { get; set; }
    }

    /// <summary>
    /// Threat verdict fields for one analyzed email, each kept as the raw string returned.
    /// </summary>
    public class AnalyzedEmailThreatDetection
    {
        public string Threats { get; set; }
        public string ConfidenceLevel { get; set; }
        public string PriorityAccountProtection { get; set; }
    }
}
