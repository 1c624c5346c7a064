/*
 * Data shapes for a message's threat context: header facts, deliveries, URLs, attachments, clicks,
 * post-delivery actions, a campaign summary and sender-domain facts, all gathered under
 * EmailThreatContextResult. That result inherits OrgItemId, Available (true by default), Reason
 * and Notes from EmailTriageResultBase, and each of its list and dictionary properties starts
 * empty. Several detail types keep ThreatTypes and DetectionMethods as single strings, unlike the
 * list form in AnalyzedEmailResult, so the same kind of fact appears in two shapes across these
 * results.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;
/// <summary>
/// Holds both the original and the latest delivery location and action, so a change after delivery
/// can be seen side by side.
/// </summary>
public class EmailThreatDelivery
{
    public string? Recipient { get; set; }
    public DateTime? TimestampUtc { get; set; }
    public string? DeliveryAction { get; set; }
    public string? DeliveryLocation { get; set; }
    public string? LatestDeliveryLocation { get; set; }
    public string? LatestDeliveryAction { get; set; }
    public string? ThreatTypes { get; set; }
    public string? DetectionMethods { get; set; }
    public string? ConfidenceLevel { get; set; }
    public string? EmailAction { get; set; }
    public string? EmailActionPolicy { get; set; }
    public string? ExchangeTransportRule { get; set; }
}

public class EmailThreatUrl
{
    public string? Url { get; set; }
    public string? Domain { get; set; }
    public string? Location { get; set; }
    /// <summary>
    /// Nullable age and flag let an unknown domain age stay distinct from a zero-day age or a false
    /// flag.
    /// </summary>
    public int? DomainAgeDays { get; set; }
    public bool? DomainNewlyRegistered { get; set; }
}

public class EmailThreatAttachment
{
    public string? FileName { get; set; }
    public string? FileType { get; set; }
    public string? Sha256 { get; set; }
    public long? FileSizeBytes { get; set; }
    public string? ThreatTypes { get; set; }
    public string? ThreatNames { get; set; }
}

public class EmailUrlClick
{
    public DateTime? TimestampUtc { get; set; }
    public string? Url { get; set; }
    public string? Account { get; set; }
    public string? ActionType { get; set; }
    public bool ClickedThrough { get; set; }
    public string? ThreatTypes { get; set; }
}

public class EmailPostDeliveryAction
{
    public DateTime? TimestampUtc { get; set; }
    public string? Recipient { get; set; }
    public string? ActionType { get; set; }
    /// <summary>
    /// Uses ActionType and Action as two separate strings; neither is derived from the other.
    /// </summary>
    public string? Action { get; set; }
    public string? ActionTrigger { get; set; }
    public string? ActionResult { get; set; }
    public string? DeliveryLocation { get; set; }
}

public class EmailCampaign
{
    /// <summary>Which identifier the campaign was found by.</summary>
    public string? Basis { get; set; }

    /// <summary>Recent message traces matching the same campaign fingerprint.</summary>
    public int MessageCount { get; set; }

    /// <summary>
    /// Counts are stored independently of NetworkMessageIds, so the list length need not match
    /// them.
    /// </summary>
    public int RecipientCount { get; set; }
    public List<string> NetworkMessageIds { get; set; } = new();
    public bool Truncated { get; set; }
}

public class EmailSenderDomainFacts
{
    public string? Domain { get; set; }
    public int? AgeDays { get; set; }
    public bool? NewlyRegistered { get; set; }

    /// <summary>DNSSEC validation state of the sender domain.</summary>
    public string? DnssecState { get; set; }
}

public class EmailThreatContextResult : EmailTriageResultBase
{
    public string? NetworkMessageId { get; set; }
    public bool DataFound { get; set; }
    public string? InternetMessageId { get; set; }
    public string? Subject { get; set; }
    public string? SenderFromAddress { get; set; }
    public string? SenderMailFromAddress { get; set; }
    public string? SenderIp { get; set; }
    public string? EmailDirection { get; set; }

    /// <summary>The raw BulkComplaintLevel score.</summary>
    public int BulkComplaintLevel { get; set; }
    /// <summary>
    /// A single string kept alongside the keyed Authentication dictionary below, so authentication
    /// facts can appear in both forms.
    /// </summary>
    public string? AuthenticationDetails { get; set; }
    /// <summary>
    /// Campaign and SenderDomain are null by default, so readers must check them before reaching
    /// their members.
    /// </summary>
    public EmailCampaign? Campaign { get; set; }
    public EmailSenderDomainFacts? SenderDomain { get; set; }
    public bool LooksLikeSimulation { get; set; }
    public string? SimulationReason { get; set; }

    public Dictionary<string, string> Authentication { get; set; } = new();
    public List<string> Recipients { get; set; } = new();
    public List<EmailThreatDelivery> Deliveries { get; set; } = new();
    public List<EmailThreatUrl> Urls { get; set; } = new();
    public List<EmailThreatAttachment> Attachments { get; set; } = new();
    public List<EmailUrlClick> Clicks { get; set; } = new();
    public List<EmailPostDeliveryAction> PostDelivery { get; set; } = new();
}
