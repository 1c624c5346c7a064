/*
 * Declares asynchronous mail authentication checks for a domain: a combined lookup with an
 * optional DKIM selector and sender IP, an SPF and MX lookup, and an SPF evaluation for one sender
 * IP.
 */
using TalleRex.EnterpriseServer.Base.DnsServers;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IDomainMailAuthService
    {
        Task<DomainMailAuthResult> GetDomainMailAuthAsync(string domain, string dkimSelector = null, string senderIp = null, CancellationToken cancellationToken = default);
        Task<DomainMailAuthResult> GetSpfAndMxAsync(string domain, CancellationToken cancellationToken = default);
        Task<SpfCheckResult> CheckSpfResultAsync(string domain, string senderIp, CancellationToken cancellationToken = default);
        /// <summary>
        /// The DMARC alignment check works on values already taken from a message: header From,
        /// mail From, DKIM domain, and the SPF and DKIM results as strings.
        /// </summary>
        Task<DmarcAlignmentResult> CheckDmarcAlignmentAsync(string headerFrom, string mailFrom, string dkimDomain, string spfResult, string dkimResult, CancellationToken cancellationToken = default);
    }
}
