/*
 * Obtains bearer tokens in two stages. AzureAuthenticator gets an Azure AD app-only access token
 * with client credentials through ADAL and caches it until it expires. CrestAuthenticator then
 * posts that token to the REST endpoint at authBaseUri to get its own tokens, either for the
 * partner itself or for a given customer. Each cache belongs to one instance and is refreshed on
 * the first call after expiry. The synchronous methods run the async calls through Task.Run and
 * block on Result, so failures come out wrapped in AggregateException.
 */
using System;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using TalleRex.Providers.o365.Api.Http;
using TalleRex.Providers.o365.Api.Interfaces.Authenticator;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public class AzureAuthenticator : IAzureAuthenticator
    {
        protected readonly string _authString;
        protected readonly Guid _clientId;
        protected readonly string _clientSecret;
        protected readonly string _resourceUrl;
        protected readonly Guid _accountId;
        private AuthenticationResult _authenticationResult;

        /// <summary>
        /// clientId and accountId must be GUID strings; Guid.Parse throws here, before any network
        /// call, on a malformed or null value.
        /// </summary>
        public AzureAuthenticator(string authString, string clientId, string clientSecret, string resourceUrl, string accountId)
        {
            _authString = authString;
            _clientId = Guid.Parse(clientId);
            _clientSecret = clientSecret;
            _resourceUrl = resourceUrl;
            _accountId = Guid.Parse(accountId);
        }

        public async Task<string> GetAuthenticationTokenAsync()
        {
            // A null result means no token has been fetched yet, and a token whose ExpiresOn is
            // now or earlier is fetched again.
            if ((_authenticationResult == null) || (_authenticationResult.ExpiresOn <= DateTimeOffset.Now))
            {
                // The false argument turns off authority validation, so authString is used as
                // given.
                var auth = new AuthenticationContext(_authString, false);
                // Format "D" writes the GUID as 32 hex digits with hyphens, the string form
                // ClientCredential takes.
                var credential = new ClientCredential(_clientId.ToString("D"), _clientSecret);
                _authenticationResult = await auth.AcquireTokenAsync(_resourceUrl, credential);
                return _authenticationResult.AccessToken;
            }
            return _authenticationResult.AccessToken;
        }

        public string GetAuthenticationToken()
        {
            return Task.Run(async () => await GetAuthenticationTokenAsync()).Result;
        }
    }

    public class CrestAuthenticator : AzureAuthenticator
    {
        private AuthorizationToken _saToken;
        protected readonly RestRequestManager _requestManager;

        public CrestAuthenticator(Uri authBaseUri, string azureAuthString, string clientId, string clientSecret,
            string resourceUrl, string accountId)
            : base(azureAuthString, clientId, clientSecret, resourceUrl, accountId)
        {
            _requestManager = new CrestRequestManager(authBaseUri);
        }

        protected AuthorizationToken GetSaToken()
        {
            // The partner token is cached in _saToken and reused until its ExpirationDateTime
            // passes. Getting a new one first goes through GetAuthenticationToken, which itself
            // may fetch or reuse the Azure AD token.
            if ((_saToken == null) || (_saToken.ExpirationDateTime <= DateTimeOffset.Now))
            {
                var authToken = GetAuthenticationToken();
                var headers = GetRequiredHeaders(authToken);

                var content = new System.Net.Http.FormUrlEncodedContent(new[]
                {new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "client_credentials")});

                _saToken = Task.Run(async () => await _requestManager.Post<AuthorizationToken>("my-org/tokens",
                    "application/x-www-form-urlencoded", headers, content)).Result;
            }
            return _saToken;
        }

        /// <summary>
        /// Unlike GetSaToken, nothing is cached here: each call posts to "{customerId}/tokens",
        /// relative to the base URI, and gets a new token.
        /// </summary>
        protected AuthorizationToken GetCustomerToken(Guid customerId)
        {
            var authToken = GetAuthenticationToken();
            var headers = GetRequiredHeaders(authToken);

            string url = $"{customerId.ToString("D")}/tokens";
            var content = new System.Net.Http.FormUrlEncodedContent(new[]
            {new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "client_credentials")});
            return Task.Run(async () => await _requestManager.Post<AuthorizationToken>(url,
                "application/x-www-form-urlencoded", headers, content)).Result;
        }

        protected HeaderParameters GetRequiredHeaders(string authToken)
        {
            // Each call creates fresh random correlation and tracking IDs, so no two requests
            // share them.
            return new HeaderParameters()
            {
                {"api-version", "2015-03-31"},
                {"Authorization", $"Bearer {authToken}"},
                {"x-ms-correlation-id", Guid.NewGuid().ToString("D")},
                {"x-ms-tracking-id", Guid.NewGuid().ToString("D")}
            };
        }
    }
}
