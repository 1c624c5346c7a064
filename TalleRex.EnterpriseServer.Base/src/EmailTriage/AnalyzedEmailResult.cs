/*
 * Carries one analysed message's findings, grouped by the headings below into what the email
 * appears to be, why it was classified that way, how it was delivered and campaign notes.
 * OrgItemId and NetworkMessageId identify the message looked up, while Available,
 * PermissionMissing, DataFound and Reason describe whether and why data could be produced. It
 * declares OrgItemId, Available, Reason and Notes itself instead of deriving from
 * EmailTriageResultBase, so Available starts false here, unlike the base default of true.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;

public class AnalyzedEmailResult
{
    public int OrgItemId { get; set; }
    public string? NetworkMessageId { get; set; }
    public bool Available { get; set; }
    public bool PermissionMissing { get; set; }
    public bool DataFound { get; set; }
    public string? Reason { get; set; }

    //What This Email Appears To Be
    public string? Subject { get; set; }
    public string? InternetMessageId { get; set; }
    public string? SenderAddress { get; set; }
    public string? EnvelopeSender { get; set; }
    public string? SenderIp { get; set; }
    public string? SenderDomain { get; set; }
    public string? SenderDisplayName { get; set; }
    public DateTime? SenderDomainCreatedUtc { get; set; }
    public string? SenderDomainOwner { get; set; }
    public string? SenderLocation { get; set; }
    public string? ReturnPath { get; set; }
    public string? ClientType { get; set; }
    /// <summary>
    /// Nullable so an unknown size stays distinct from a size of zero.
    /// </summary>
    public int? SizeInBytes { get; set; }
    public string? Language { get; set; }

    public string? EmailClusterId { get; set; }
    public string? ForwardingDetail { get; set; }
    public string? DistributionList { get; set; }

    public string? InboundConnector { get; set; }

    public AnalyzedEmailAuthenticationFact? Authentication { get; set; }
    /// <summary>
    /// Collection properties start as empty lists, so readers can enumerate them without null
    /// checks unless a caller assigns null.
    /// </summary>
    public List<AnalyzedEmailUrlFact> Urls { get; set; } = new();
    public List<AnalyzedEmailAttachmentFact> Attachments { get; set; } = new();
    /// <summary>
    /// Plain settable counts, not computed from Urls or Attachments, so they need not equal those
    /// lists' lengths.
    /// </summary>
    public int UrlCount { get; set; }
    public int AttachmentCount { get; set; }

    //Why It Was Classified The Way It Was
    public string? Directionality { get; set; }
    public string? PrimaryOverrideSource { get; set; }
    public string? Policy { get; set; }
    public string? PolicyAction { get; set; }
    public string? PolicyType { get; set; }
    public string? PhishConfidenceLevel { get; set; }
    public string? SpamConfidenceLevel { get; set; }
    /// <summary>
    /// Held as a string here, whereas EmailThreatContextResult stores BulkComplaintLevel as an int
    /// that defaults to 0.
    /// </summary>
    public string? BulkComplaintLevel { get; set; }
    public List<AnalyzedEmailThreatDetectionFact> ThreatDetections { get; set; } = new();
    public List<string> ExchangeTransportRules { get; set; } = new();
    public List<string> ThreatTypes { get; set; } = new();
    public List<string> DetectionMethods { get; set; } = new();
    public List<string> OverrideSources { get; set; } = new();

    //Delivery Outcome
    public List<AnalyzedEmailRecipientInfo> Recipients { get; set; } = new();

    //Campaign / Broader Context
    public List<string> Notes { get; set; } = new();
}
