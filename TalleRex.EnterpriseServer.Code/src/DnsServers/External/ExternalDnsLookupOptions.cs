using System.Net.Sockets;
using TalleRex.EnterpriseServer.Base.DnsServers;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// Configuration for one read against an existing external DNS zone.
    /// </summary>
    public sealed class ExternalDnsLookupOptions
    {
        /// <summary>
        /// The resolver to use.
        /// </summary>
        public ExternalDnsResolverEndpoint Server { get; set; }

        /// <summary>
        /// Whether to also compare the answers of the first two resolvers.
        /// </summary>
        public bool CompareFirstTwo { get; set; }

        /// <summary>
        /// Whether to set the DNS Checking Disabled (CD) bit on the query.
        /// </summary>
        public bool CheckingDisabled { get; set; }
    }
}
