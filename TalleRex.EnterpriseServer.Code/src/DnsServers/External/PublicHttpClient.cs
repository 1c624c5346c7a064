using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// The HTTP GET of the public lookups (RDAP bootstrap and registries, the Public Suffix List download): one shared
    /// HttpClient for the process (registered as a singleton); error statuses come back as they are, with their body.
    /// </summary>
    public sealed class PublicHttpClient : IPublicHttpClient
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public async Task<(int StatusCode, string Body)> GetAsync(string url, CancellationToken cancellationToken)
        {
            using var response = await Client.GetAsync(url, cancellationToken).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return ((int)response.StatusCode, body);
        }
    }
}
