/*
 * Declares an async GET returning the HTTP status code and the body as text.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IPublicHttpClient
    {
        Task<(int StatusCode, string Body)> GetAsync(string url, CancellationToken cancellationToken);
    }
}
