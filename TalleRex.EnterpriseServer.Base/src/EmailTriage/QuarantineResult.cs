/*
 * Result shapes for quarantine work: a search result with message summaries, a header result
 * pairing the raw header text with separate sender, Message-ID, authentication and DKIM fields,
 * and a preview result with body text, URLs and attachment names. The three results inherit
 * OrgItemId, Available, Reason and Notes from EmailTriageResultBase, and their lists start empty.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;

public class QuarantineMessageSummary
{
    public string? Identity { get; set; }
    public DateTime ReceivedUtc { get; set; }
    /// <summary>
    /// ExpiresUtc is nullable while ReceivedUtc is not, so a missing receive time reads as
    /// DateTime.MinValue.
    /// </summary>
    public DateTime? ExpiresUtc { get; set; }
    public string? MessageId { get; set; }
    public string? Sender { get; set; }
    public string? Subject { get; set; }
    public string? Type { get; set; }
    public string? PolicyName { get; set; }
    public string? PolicyType { get; set; }
    public string? QuarantinePolicyName { get; set; }
    /// <summary>
    /// Nullable so an unknown permission stays distinct from a denied one.
    /// </summary>
    public bool? RecipientMayRelease { get; set; }
    public bool? RecipientMayRequestRelease { get; set; }
    public string? ReleaseStatus { get; set; }
    public bool Released { get; set; }
    public bool Reported { get; set; }
    public string? Direction { get; set; }
    public int SizeBytes { get; set; }
    /// <summary>
    /// Stored separately from Recipients, so the count need not equal the number of listed
    /// addresses.
    /// </summary>
    public int RecipientCount { get; set; }
    public List<string> Recipients { get; set; } = new();
    public List<string> ReleasedUsers { get; set; } = new();
}

public class QuarantineSearchResult : EmailTriageResultBase
{
    public bool Truncated { get; set; }
    public List<QuarantineMessageSummary> Messages { get; set; } = new();
}

public class DkimSignatureFact
{
    public string? Domain { get; set; }
    public string? Selector { get; set; }
}

public class QuarantineHeaderResult : EmailTriageResultBase
{
    public string? Identity { get; set; }
    public string? Header { get; set; }
    public bool Truncated { get; set; }

    public string? HeaderFrom { get; set; }
    public string? MailFrom { get; set; }
    public string? MessageIdHeader { get; set; }
    public string? AuthenticationResults { get; set; }
    public List<DkimSignatureFact> DkimSignatures { get; set; } = new();
}

public class QuarantinePreviewResult : EmailTriageResultBase
{
    public string? Identity { get; set; }
    public string? Subject { get; set; }
    public string? Body { get; set; }
    public bool BodyTruncated { get; set; }
    public bool BodyConvertedFromHtml { get; set; }
    public List<string> Urls { get; set; } = new();
    public List<string> AttachmentNames { get; set; } = new();
}
