namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// Unknown is 0, the default before any lookup.
    /// </summary>
    public enum DomainRegistrationSource
    {
        Unknown = 0,
        Hosted = 1,
        Rdap = 2,
        Whois = 3,
        // Looked up, and no source had a registration date.
        None = 4,
        // The WHOIS answer, read through the WhoisXmlApi service.
        WhoisXmlApi = Whois
    }
}
