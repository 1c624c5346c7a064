namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// The kind of finding observed for an SPF or DKIM record when resolving a
    /// mailbox service's domain. Drives both customer signaling and the suppression
    /// of the noisy compliance alarm for desired records that cannot resolve.
    /// </summary>
    public enum MailAuthRecordState
    {
        /// <summary>The required record is not published at all.</summary>
        Missing = 0,

        /// <summary>The record is published but does not resolve on connectivity tests.</summary>
        PublishedNotResolving = 1,

        /// <summary>The record exists in the database and resolves on connectivity tests.</summary>
        Resolving = 2,

        /// <summary>
        /// The record does not exist in the database but connectivity tests confirm it is
        /// resolving. Points to a synchronization gap rather than missing DNS.
        /// </summary>
        ResolvingNotPublished = 3,

        /// <summary>
        /// The record is published and resolving at the DNS level, but the domain's
        /// ownership TXT record is missing — the service provider has not been able to
        /// confirm ownership of this domain for the service.
        /// </summary>
        PublishedNotVerified = 4
    }
}
