/*
 * Result shapes for the shared spam filtering service: one domain's four sender and recipient
 * allow/block lists, and a mail log search over a time range. Each log message carries its
 * classification and status plus a list of delivery attempts, each with the remote host and
 * response. Both results inherit the triage base, so Available starts true and every list starts
 * empty.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;

/// <summary>Shared spam filtering domain lists read result.</summary>
public class SpamExpertsListsResult : EmailTriageResultBase
{
    public string? Domain { get; set; }
    public List<string> SenderAllow { get; set; } = new();
    public List<string> SenderBlock { get; set; } = new();
    public List<string> RecipientAllow { get; set; } = new();
    public List<string> RecipientBlock { get; set; } = new();
}

/// <summary>Shared spam filtering mail log search result.</summary>
public class SpamExpertsMailLogResult : EmailTriageResultBase
{
    public DateTime StartUtc { get; set; }
    public DateTime EndUtc { get; set; }
    public bool Truncated { get; set; }
    /// <summary>
    /// A list of domains, unlike the single Domain on the lists result, so one log search can cover
    /// several.
    /// </summary>
    public List<string> Domains { get; set; } = new();
    public List<SpamExpertsMailLogMessage> Messages { get; set; } = new();
}

public class SpamExpertsMailLogMessage
{
    public string? MessageId { get; set; }
    public DateTime TimeUtc { get; set; }
    public string? Node { get; set; }
    public string? Direction { get; set; }
    public string? Sender { get; set; }
    public string? Recipient { get; set; }
    public string? HeaderFrom { get; set; }
    public string? HeaderTo { get; set; }
    public string? Subject { get; set; }
    public string? SenderIp { get; set; }
    public string? SenderHost { get; set; }
    public string? SenderCountry { get; set; }
    public string? Class { get; set; }
    public string? SubClass { get; set; }
    public string? Status { get; set; }
    public string? Meaning { get; set; }
    public List<SpamExpertsDeliveryAttempt> Deliveries { get; set; } = new();
}

public class SpamExpertsDeliveryAttempt
{
    public DateTime TimeUtc { get; set; }
    public string? Status { get; set; }
    public string? Host { get; set; }
    public string? Response { get; set; }
}
