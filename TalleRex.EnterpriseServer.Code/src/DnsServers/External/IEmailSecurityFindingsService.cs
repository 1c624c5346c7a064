/*
 * Declares an async lookup of email security findings for a domain under one organization item.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IEmailSecurityFindingsService
    {
        Task<DomainEmailSecurityFindings> GetDomainEmailSecurityFindingsAsync(int orgItemId, string domain);
    }
}
