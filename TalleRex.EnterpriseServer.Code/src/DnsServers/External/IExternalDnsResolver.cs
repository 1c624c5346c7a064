/*
 * Declares lookups against external DNS resolvers, with the configured endpoints exposed through
 * Resolvers. A single-name lookup comes in both asynchronous and blocking forms that share
 * optional ExternalDnsLookupOptions. ResolveManyAsync queries several record types for one name
 * and returns a list of results. A reverse PTR lookup for an IP address and a DNSSEC status check
 * for a domain complete the set.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IExternalDnsResolver
    {
        IReadOnlyList<ExternalDnsResolverEndpoint> Resolvers { get; }

        Task<ExternalDnsLookupResult> ResolveAsync(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null, CancellationToken cancellationToken = default);
        ExternalDnsLookupResult Resolve(string name, DnsRecordType recordType, ExternalDnsLookupOptions options = null);
        Task<IReadOnlyList<ExternalDnsLookupResult>> ResolveManyAsync(string name, IEnumerable<DnsRecordType> recordTypes, CancellationToken cancellationToken = default);
        Task<ExternalDnsLookupResult> ResolvePtrAsync(IPAddress address, CancellationToken cancellationToken = default);
        Task<DnssecStatusResult> GetDnssecStatusAsync(string domain, CancellationToken cancellationToken = default);
    }
}
