/*
 * Declares one cancellable asynchronous lookup returning registration data for a domain name.
 */
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IDomainRegistrationService
    {
        Task<DomainRegistrationResult> GetDomainRegistrationAsync(string domain, CancellationToken cancellationToken = default);
    }
}
