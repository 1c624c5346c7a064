/*
 * Holds one analyzed email's details as plain mutable properties: identifiers, sender and delivery
 * facts, policy verdicts, authentication results, and lists of URLs, attachments, threat
 * detections, transport rules and timeline events. AnalyzedEmailRecord owns the lists and points
 * to the smaller URL, attachment and authentication shapes defined below. No method validates or
 * links the fields, so keeping counts and lists consistent rests with whoever fills the record.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation
{
    public class AnalyzedEmailRecord
    {
        /// <summary>
        /// Upper sizes for the Urls, Attachments, ThreatDetections and ExchangeTransportRules
        /// lists. This class does not trim those lists, so a record built by hand can hold more
        /// entries than these values.
        /// </summary>
        public const int MaxUrls = 20;
        public const int MaxAttachments = 20;
        public const int MaxThreatDetections = 10;
        public const int MaxTransportRules = 10;

        public string Id { get; set; }

        public string NetworkMessageId { get; set; }

        public string InternetMessageId { get; set; }

        public string RecipientEmailAddress { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Nullable, so a missing log time stays null instead of DateTime.MinValue. The Utc suffix
        /// is only a name: the setter does not check or convert DateTime.Kind.
        /// </summary>
        public DateTime? LoggedDateTimeUtc { get; set; }

        public string SenderMailFromAddress { get; set; }

        public string SenderFromAddress { get; set; }

        public string SenderIpv4 { get; set; }

        public string SenderDomain { get; set; }

        public string Directionality { get; set; }

        public string OriginalDeliveryAction { get; set; }

        public string OriginalDeliveryLocation { get; set; }

        public string LatestDeliveryAction { get; set; }

        public string LatestDeliveryLocation { get; set; }

        public string OriginalThreats { get; set; }

        public string LatestThreats { get; set; }

        public string SenderDisplayName { get; set; }

        public string SenderMailFromDomain { get; set; }

        public DateTime? SenderDomainCreatedUtc { get; set; }

        public string SenderDomainOwner { get; set; }

        public string SenderLocation { get; set; }

        public string ReturnPath { get; set; }

        public string ClientType { get; set; }

        /// <summary>
        /// Nullable, so a size of zero is distinct from an unknown size. As an int it cannot
        /// express sizes above about 2 GB.
        /// </summary>
        public int? SizeInBytes { get; set; }

        public string Language { get; set; }

        public string EmailClusterId { get; set; }

        public string ForwardingDetail { get; set; }

        public string DistributionList { get; set; }

        public string InboundConnector { get; set; }

        /// <summary>
        /// May be null: unlike the lists below it has no default instance, so readers must check it
        /// before reading Spf, Dkim or Dmarc.
        /// </summary>
        public AnalyzedEmailAuthentication Authentication { get; set; }

        /// <summary>
        /// Stored separately from Urls and not derived from Urls.Count, so a value of 35 can sit
        /// beside a list of 20 entries (MaxUrls). AttachmentCount below behaves the same way.
        /// </summary>
        public int UrlCount { get; set; }

        public int AttachmentCount { get; set; }

        public string PrimaryOverrideSource { get; set; }

        public string Policy { get; set; }

        public string PolicyAction { get; set; }

        public string PolicyType { get; set; }

        public string PhishConfidenceLevel { get; set; }

        public string SpamConfidenceLevel { get; set; }

        public string BulkComplaintLevel { get; set; }

        /// <summary>
        /// Each list starts empty, so a freshly built record can be enumerated without null checks.
        /// Assigning null through a setter removes that guarantee.
        /// </summary>
        public List<string> ThreatTypes { get; set; } = new List<string>();

        public List<string> DetectionMethods { get; set; } = new List<string>();

        public List<AnalyzedEmailUrlInfo> Urls { get; set; } = new List<AnalyzedEmailUrlInfo>();

        public List<AnalyzedEmailAttachmentInfo> Attachments { get; set; } = new List<AnalyzedEmailAttachmentInfo>();

        public List<AnalyzedEmailThreatDetection> ThreatDetections { get; set; } = new List<AnalyzedEmailThreatDetection>();

        public List<string> ExchangeTransportRules { get; set; } = new List<string>();

        public List<string> OverrideSources { get; set; } = new List<string>();

        public List<string> AlertIds { get; set; } = new List<string>();

        public List<AnalyzedEmailTimelineEvent> TimelineEvents { get; set; } = new List<AnalyzedEmailTimelineEvent>();
    }

    public class AnalyzedEmailUrlInfo
    {
        public string Url { get; set; }

        public string ThreatType { get; set; }

        public string DetectionMethod { get; set; }

        /// <summary>
        /// Nullable, so "no click data" is kept apart from zero clicks.
        /// </summary>
        public int? ClickCount { get; set; }
    }

    public class AnalyzedEmailAttachmentInfo
    {
        public string FileName { get; set; }

        public string FileType { get; set; }

        public string FileExtension { get; set; }

        public int? FileSize { get; set; }

        public string ThreatType { get; set; }

        public string MalwareFamily { get; set; }

        public string Sha256 { get; set; }
    }

    public class AnalyzedEmailAuthentication
    {
        /// <summary>
        /// Authentication verdicts are kept as raw strings, with no parsing into pass or fail here.
        /// </summary>
        public string Spf { get; set; }

        public string Dkim { get; set; }

        public string Dmarc { get; set; }

        public string CompositeAuthentication { get; set; }
    }
}
