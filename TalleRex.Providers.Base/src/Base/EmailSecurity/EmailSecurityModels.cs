using System;
using System.Collections.Generic;

// What the email security gateway (a SpamExperts-like service) answers and is asked.
namespace TalleRex.Providers.Base.EmailSecurity
{
    /// <summary>A gateway user (a domain or a mailbox); the names are the gateway's own.</summary>
    [Serializable]
    public class EmailSecurityUser
    {
        public string username { get; set; }

        public string email { get; set; }
    }

    /// <summary>A domain's allow and block lists.</summary>
    [Serializable]
    public class EmailSecurityDomainLists
    {
        public EmailSecurityStatus Status { get; set; }

        public string Message { get; set; }

        public string[] SenderAllow { get; set; }

        public string[] SenderBlock { get; set; }

        public string[] RecipientAllow { get; set; }

        public string[] RecipientBlock { get; set; }
    }

    /// <summary>An alias address and the mailbox it delivers to.</summary>
    [Serializable]
    public class EmailSecurityEmailAlias
    {
        public string Email { get; set; }

        public string Alias { get; set; }
    }

    /// <summary>A search of the gateway's mail log.</summary>
    [Serializable]
    public class EmailSecurityMailLogQuery
    {
        public string[] Domains { get; set; }

        public string Sender { get; set; }

        public string Recipient { get; set; }

        public string MessageId { get; set; }

        public string SubjectContains { get; set; }

        public DateTime StartUtc { get; set; }

        public DateTime EndUtc { get; set; }

        public bool OnlyHeld { get; set; }

        public int MaxMessages { get; set; }
    }

    /// <summary>The raw log lines found; Partial when the log store stopped early.</summary>
    [Serializable]
    public class EmailSecurityMailLogResult
    {
        public EmailSecurityStatus Status { get; set; }

        public string Message { get; set; }

        public EmailSecurityMailLogLine[] Lines { get; set; }

        public bool Partial { get; set; }
    }

    /// <summary>One raw line of the gateway's mail log, with the time the log store gave it.</summary>
    [Serializable]
    public class EmailSecurityMailLogLine
    {
        public string Text { get; set; }

        public DateTime TimeUtc { get; set; }
    }
}
