/*
 * Declares an async lookup of a domain's email routing profile within one organization item.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IEmailRoutingProfileService
    {
        Task<EmailRoutingProfile> GetEmailRoutingProfileAsync(int orgItemId, string domain);
    }
}
