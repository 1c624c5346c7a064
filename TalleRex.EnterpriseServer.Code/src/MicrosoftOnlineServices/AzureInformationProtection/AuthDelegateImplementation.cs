/*
 * Supplies access tokens to the Information Protection SDK through its IAuthDelegate callback.
 * Tenant, client id, secret and refresh token are fixed at construction. Each request combines
 * them with the resource the SDK asks for and hands the call to an OAuth2Utils instance built on
 * the injected HTTP client factory.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.InformationProtection;
using System.Net.Http;
using TalleRex.Base;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureInformationProtection
{
    public class AuthDelegateImplementation : IAuthDelegate
    {
        /// <summary>
        /// Assigned only in the constructor and read on every AcquireToken call.
        /// </summary>
        private string _tenantId;
        private string _clientId;
        private string _clientSecret;
        private string _refreshToken;
        private IHttpClientFactory _httpClientFactory;

        public AuthDelegateImplementation(string tenantId, string clientId, string clientSecret, string refreshToken, IHttpClientFactory httpClientFactory)
        {
            _tenantId = tenantId;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _refreshToken = refreshToken;
            _httpClientFactory = httpClientFactory;
        }

        public string AcquireToken(Identity identity, string authority, string resource, string claims)
        {        
            var auth2Utils = new OAuth2Utils(_httpClientFactory);
            // The interface method is synchronous, so Task.Run starts the async call on a pool
            // thread and .Result blocks until the token string arrives. A failure there surfaces
            // wrapped in an AggregateException.
            return Task.Run(async () => await auth2Utils.GetAccessTokenFromRefreshToken(_tenantId, resource, _clientId, _clientSecret, _refreshToken)).Result;
        }
    }
}
