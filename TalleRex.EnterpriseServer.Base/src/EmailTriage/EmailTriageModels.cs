/*
 * Plain data holders that describe one analyzed email message. They cover each recipient's
 * original and latest delivery action, location and threats, with a timeline of events, plus facts
 * about the message's URLs, attachments, sender authentication results and threat detection. None
 * of the types has behaviour: each property is a settable value. Nullable members such as
 * TimestampUtc, ClickCount and FileSize stay null unless a caller assigns them.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Base.EmailTriage
{
    public class AnalyzedEmailRecipientInfo
    {
        public string Recipient { get; set; }
        public string OriginalDeliveryAction { get; set; }
        public string OriginalDeliveryLocation { get; set; }
        public string LatestDeliveryAction { get; set; }
        public string LatestDeliveryLocation { get; set; }
        public string OriginalThreats { get; set; }
        public string LatestThreats { get; set; }
        /// <summary>
        /// Each recipient instance starts with its own empty list, so callers can add events
        /// without a null check. The public setter can still replace the list, including with null.
        /// </summary>
        public List<AnalyzedEmailTimelineItem> Timeline { get; set; } = new List<AnalyzedEmailTimelineItem>();
    }

    public class AnalyzedEmailTimelineItem
    {
        public DateTime? TimestampUtc { get; set; }
        public string EventType { get; set; }
        public string EventSource { get; set; }
        public string Result { get; set; }
        public string Details { get; set; }
    }

    public class AnalyzedEmailUrlFact
    {
        public string Url { get; set; }
        public string ThreatType { get; set; }
        public string DetectionMethod { get; set; }
        /// <summary>
        /// Nullable, so a count that was never set (null) stays distinct from zero clicks.
        /// </summary>
        public int? ClickCount { get; set; }
    }

    public class AnalyzedEmailAttachmentFact
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileExtension { get; set; }
        public int? FileSize { get; set; }
        public string ThreatType { get; set; }
        public string MalwareFamily { get; set; }
        public string Sha256 { get; set; }
    }

    public class AnalyzedEmailAuthenticationFact
    {
        public string Spf { get; set; }
        public string Dkim { get; set; }
        public string Dmarc { get; set; }
        public string CompositeAuthentication { get; set; }
    }

    public class AnalyzedEmailThreatDetectionFact
    {
        public string Threats { get; set; }
        public string ConfidenceLevel { get; set; }
        public string PriorityAccountProtection { get; set; }
    }
}
