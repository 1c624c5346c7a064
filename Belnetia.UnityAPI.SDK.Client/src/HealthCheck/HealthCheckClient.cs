/*
 * Queries the API server's version and ping endpoints with GET requests to relative paths under
 * "api/health", sending no token, so no Authorization header is added. The HTTP client is built
 * lazily on the first call, from the stored base URI and the SDK client's user agent string. So a
 * HealthCheckClient that is never called never creates an HttpClient, and the user agent is read
 * at that first call rather than at construction. Both methods return whatever model the shared
 * GetAsync deserializes, or let its exceptions pass through.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.HealthCheck.Model;
using Belnetia.UnityAPI.SDK.Client.HttpClient;

namespace Belnetia.UnityAPI.SDK.Client.HealthCheck
{
    public class HealthCheckClient : IHealthCheckClient
    {
        #region Constants
        private const string EXTENSIONURI = "api/health";
        #endregion Constants

        #region Readonly properties
        private readonly UnityAPISDKClient _sdkClient;
        #endregion Readonly properties

        #region Properties
        private string _apiServerBaseUri;
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory alone is thread-safe, so concurrent first calls share
        /// one UnityAPIHttpClient; if the factory throws, for example on a malformed base URI, Lazy
        /// caches that exception and rethrows it on every later access.
        /// </summary>
        private Lazy<IUnityAPIHttpClient> _lazyUnityHttpClient;

        private IUnityAPIHttpClient UnityHttpClient => _lazyUnityHttpClient.Value;
        #endregion Properties

        internal HealthCheckClient(string apiServerBaseUri, UnityAPISDKClient sdkClient)
        {
            _apiServerBaseUri = apiServerBaseUri;
            _sdkClient = sdkClient;
            _lazyUnityHttpClient = new Lazy<IUnityAPIHttpClient>(() => InitializeUnityHttpClient());
        }

        #region Implementation of IHealthCheckClient
        /// <summary>
        /// Gets the version asynchronous.
        /// </summary>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Version response</returns>
        public async Task<GetVersionResponse> GetVersionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = new UnityAPIRequestUri();

            StringBuilder uriRequestBuilder = new StringBuilder();
            // Yields the path "api/health/version", which the HTTP client resolves against its
            // base address.
            uriRequestBuilder.Append(EXTENSIONURI)
                .Append("/version");

            uri.BaseUri = uriRequestBuilder.ToString();

            return
            await UnityHttpClient.GetAsync<GetVersionResponse>(
                uri: uri.ToString(),
                token: null,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Gets the ping asynchronous.
        /// </summary>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Ping response</returns>
        public async Task<PingResponse> PingAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = new UnityAPIRequestUri();

            StringBuilder uriRequestBuilder = new StringBuilder();
            // Yields "api/health/ping"; PingResponse adds no members, so the result carries only
            // what UnityAPIResponse holds, such as the ResponseMetadata status code.
            uriRequestBuilder.Append(EXTENSIONURI)
                .Append("/ping");

            uri.BaseUri = uriRequestBuilder.ToString();

            return
            await UnityHttpClient.GetAsync<PingResponse>(
                uri: uri.ToString(),
                token: null,
                cancellationToken: cancellationToken);
        }
        #endregion Implementation of IHealthCheckClient

        #region Utility methods

        private IUnityAPIHttpClient InitializeUnityHttpClient()
        {
            return new UnityAPIHttpClient(_apiServerBaseUri, _sdkClient.UserAgentString);
        }

        #endregion Utility methods
    }
}
