/*
 * Defines EmailTriageResultBase, the shared base of the triage results, along with message-trace
 * results and tenant allow/block list results. The base sets Available to true and Notes to an
 * empty list, so each derived result reports availability unless a caller sets it false, and notes
 * can be appended without a null check. MessageTraceResult holds the queried time range and a list
 * of MessageTraceItem rows, each carrying verdict facts, transport rules and its own list of
 * MessageTraceEvent entries.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;

public class TenantAllowBlockListResult : EmailTriageResultBase
{
    public string? ListType { get; set; }
    public List<TenantAllowBlockListEntry> Entries { get; set; } = new();
}

public class TenantAllowBlockListEntry
{
    public string? Value { get; set; }
    public string? Action { get; set; }
    public DateTime? ExpiresUtc { get; set; }
    /// <summary>
    /// A separate flag, not derived from ExpiresUtc, so the flag and the nullable date must be read
    /// together.
    /// </summary>
    public bool NeverExpires { get; set; }
    public bool RemovedAfterLastUse { get; set; }
    /// <summary>
    /// Nullable dates let an entry with no recorded use or modification stay distinct from one with
    /// a real timestamp.
    /// </summary>
    public DateTime? LastUsedUtc { get; set; }
    public DateTime? LastModifiedUtc { get; set; }
    public string? Notes { get; set; }
    public bool CreatedByEmailTriage { get; set; }
}

public abstract class EmailTriageResultBase
{
    public int OrgItemId { get; set; }
    public bool Available { get; set; } = true;
    public string? Reason { get; set; }
    public List<string> Notes { get; set; } = new();
}

public class MessageTraceEvent
{
    public DateTime DateUtc { get; set; }

    /// <summary>The raw Event column value, for traceability back to the original trace.</summary>
    public string? Event { get; set; }
    public string? Action { get; set; }
    public string? Detail { get; set; }
    /// <summary>
    /// Extra key/value facts for the event, empty by default.
    /// </summary>
    public Dictionary<string, string> Facts { get; set; } = new();
}

public class MessageTraceItem
{
    public string? MessageTraceId { get; set; }
    public string? MessageId { get; set; }
    /// <summary>
    /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime ReceivedUtc { get; set; }
    public string? Sender { get; set; }
    public string? Recipient { get; set; }
    public string? Subject { get; set; }
    public string? Status { get; set; }
    public string? FromIp { get; set; }
    public string? ToIp { get; set; }
    /// <summary>
    /// Non-nullable, so an unset size reads as 0.
    /// </summary>
    public int SizeBytes { get; set; }
    public bool DetailsRead { get; set; }
    public string? HeldBy { get; set; }

    /// <summary>Raw FilterResultExpanded value (e.g. BULK, SPAM, SPOOF, PHISH, FORWARD) — shortest anchor for equal-specificity trace selection.</summary>
    public string? Verdict { get; set; }

    /// <summary>Coarse data source: Gateway, SafeAttachments, Exchange, NdrEnrichment.</summary>
    public string? VerdictSource { get; set; }

    /// <summary>Full filter verdict sentence when available (e.g. Exchange's ExpandedFilterResult). Often null for tenant-routed messages.</summary>
    public string? FilterVerdict { get; set; }

    /// <summary>Narrative/contextual line (banner, quarantine attribution, impersonation-domain detail).</summary>
    public string? VerdictNote { get; set; }
    public string? QuarantineType { get; set; }
    public string? QuarantineIdentity { get; set; }
    public bool ZapApplied { get; set; }
    public string? NdrReason { get; set; }
    public bool IsUserSubmission { get; set; }
    public string? SubmissionNote { get; set; }
    public List<string> TransportRules { get; set; } = new();
    public List<MessageTraceEvent> Events { get; set; } = new();
}

public class MessageTraceResult : EmailTriageResultBase
{
    public DateTime StartUtc { get; set; }
    public DateTime EndUtc { get; set; }
    /// <summary>
    /// A count kept alongside StartUtc and EndUtc; it is not derived from them, so whoever fills
    /// the result must set it.
    /// </summary>
    public int WindowsQueried { get; set; }
    public bool Truncated { get; set; }
    public List<MessageTraceItem> Messages { get; set; } = new();
}
