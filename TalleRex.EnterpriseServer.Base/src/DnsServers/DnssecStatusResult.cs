namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// A domain's DNSSEC state as the platform's resolvers see it, and the resolver that answered.
    /// </summary>
    public class DnssecStatusResult
    {
        public string Domain { get; set; }
        public DnssecState State { get; set; }
        public string Resolver { get; set; }
    }
}
