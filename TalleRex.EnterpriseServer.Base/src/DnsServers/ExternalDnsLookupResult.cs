using System.Collections.Generic;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// The answer of a public DNS resolver to one lookup (name and record type).
    /// </summary>
    public class ExternalDnsLookupResult
    {
        /// <summary>
        /// The lookup got an answer; an empty answer (NxDomain, no records) is still a success.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The response code of the answer, e.g. "NoError" or "NxDomain".
        /// </summary>
        public string ReturnCode { get; set; }

        /// <summary>
        /// Why the lookup failed, when it did.
        /// </summary>
        public string Error { get; set; }

        public List<DnsRecord> Records { get; set; } = new List<DnsRecord>();

        /// <summary>
        /// The resolver that answered.
        /// </summary>
        public string Resolver { get; set; }

        public long ElapsedMs { get; set; }
    }
}
