namespace TalleRex.EnterpriseServer.Base.EmailTriage;

public class MailAuditSearchResult : EmailTriageResultBase
{
    public string? QueryId { get; set; }
    public string? Status { get; set; }
    /// <summary>
    /// Status is the raw state text; Complete is the flag to check before treating Events as final.
    /// </summary>
    public bool Complete { get; set; }
    public string? Source { get; set; }
    public DateTime FromUtc { get; set; }
    public DateTime ToUtc { get; set; }
    /// <summary>
    /// True when more events matched than Events holds, so a missing event does not prove the
    /// operation never happened.
    /// </summary>
    public bool Truncated { get; set; }
    public List<MailAuditEvent> Events { get; set; } = new();
}

public class MailAuditEvent
{
    public DateTime TimeUtc { get; set; }
    public string? Operation { get; set; }
    public string? User { get; set; }
    public string? ClientIp { get; set; }

    /// <summary>Set for Exchange Online admin (RBAC) rows; null for Defender portal rows.</summary>
    public string? Mailbox { get; set; }

    /// <summary>Set for Exchange Online admin (RBAC) rows; null for Defender portal rows.</summary>
    public string? ResultStatus { get; set; }

    public Dictionary<string, string> Facts { get; set; } = new();
}
