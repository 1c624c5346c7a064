using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// The production transport: one query to one resolver, over UDP with TCP as the second transport.
    /// </summary>
    ///
    /// <remarks>
    /// The per-try timeout is passed through to the client.
    /// </remarks>
    public sealed class ArSoftDnsQueryTransport : IDnsQueryTransport
    {
        public async Task<DnsMessage> QueryAsync(
            ExternalDnsResolverEndpoint server,
            DomainName name,
            RecordType recordType,
            bool checkingDisabled,
            int timeoutMs,
            CancellationToken cancellationToken)
        {
            // Throws if Address is not an IP literal; no host-name lookup is attempted.
            var address = IPAddress.Parse(server.Address);

            // The DNS client tries UDP first and TCP second on the same port; the timeout applies
            // per try.
            using var client = new DnsClient(
                new[] { address },
                new IClientTransport[] { new UdpClientTransport(server.Port), new TcpClientTransport(server.Port) },
                true,
                timeoutMs);

            // Recursion is requested since the resolver must answer for any domain, and DNSSEC OK
            // asks for signatures alongside the records.
            var options = new DnsQueryOptions
            {
                IsRecursionDesired = true,
                IsCheckingDisabled = checkingDisabled,
                IsEDnsEnabled = true,
                IsDnsSecOk = true,
            };

            return await client.ResolveAsync(name, recordType, RecordClass.INet, options, cancellationToken).ConfigureAwait(false);
        }
    }
}
