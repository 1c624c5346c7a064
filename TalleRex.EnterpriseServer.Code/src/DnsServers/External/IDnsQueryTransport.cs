/*
 * Declares one asynchronous DNS query sent to a chosen resolver endpoint that returns the raw
 * DnsMessage; the caller sets the record type, the checking-disabled flag, a timeout in
 * milliseconds and cancellation.
 */
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IDnsQueryTransport
    {
        Task<DnsMessage> QueryAsync(
            ExternalDnsResolverEndpoint server,
            DomainName name,
            RecordType recordType,
            bool checkingDisabled,
            int timeoutMs,
            CancellationToken cancellationToken);
    }
}
