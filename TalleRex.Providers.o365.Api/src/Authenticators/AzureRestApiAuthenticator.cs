using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using TalleRex.Providers.o365.Api.Http;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public class AzureRestApiAuthenticator
    {
        private const string AuthBaseUrl = "https://login.microsoftonline.com/";
        private const string ResourceUrl = "https://management.core.windows.net/";
        private const string Oauth2TokenApiVersion = "oauth2/token?api-version=1.0";
        private const string GrantType = "password";

        private AuthorizationToken _token;

        private readonly string _partnerUserName;
        private readonly string _partnerPassword;

        protected AzureRestApiRequestManager RequestManager { get; }
        private readonly string _clientSecret;
        private readonly string _clientId;
        private readonly string _tenantId;
        private readonly string _cspApplicationId;
        private readonly string _cspApplicationSecret;
        private readonly string _refreshToken;
        private readonly bool _useRefreshToken;

        public AzureRestApiAuthenticator(string clientId, string clientSecret, string partnerUserName,
            string partnerPassword, string tenantId, string cspApplicationId, string cspApplicationSecret,
            string refreshToken, bool useRefreshToken)
        {
            _partnerUserName = partnerUserName;
            _partnerPassword = partnerPassword;
            _tenantId = tenantId;
            _cspApplicationId = cspApplicationId;
            _cspApplicationSecret = cspApplicationSecret;
            _refreshToken = refreshToken;
            _useRefreshToken = useRefreshToken;
            _clientId = clientId;
            _clientSecret = clientSecret;
            RequestManager = new AzureRestApiRequestManager();
        }

        /// <summary>
        /// Blocks the caller while a token is requested. The password flow uses only _clientId,
        /// _clientSecret and the partner user's credentials, and the refresh flow uses only the CSP
        /// application values and _refreshToken.
        /// </summary>
        protected AuthorizationToken RestToken
        {
            get
            {
                if ((_token == null) || (_token.ExpirationDateTime <= DateTimeOffset.Now))
                {
                    if (!_useRefreshToken)
                    {
                        var uri = new Uri(AuthBaseUrl);
                        var tokenRestManager = new AzureRestApiRequestManager(uri);
                        var content = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("grant_type", GrantType),
                            new KeyValuePair<string, string>("client_secret", _clientSecret),
                            new KeyValuePair<string, string>("client_id", _clientId),
                            new KeyValuePair<string, string>("resource", ResourceUrl),
                            new KeyValuePair<string, string>("username", _partnerUserName),
                            new KeyValuePair<string, string>(GrantType, _partnerPassword)
                        });

                        _token = Task.Run(async () => await tokenRestManager.Post<AuthorizationToken>(_tenantId + "/" + Oauth2TokenApiVersion,
                            "application/x-www-form-urlencoded", new HeaderParameters(), content)).Result;
                    }
                    else
                    {
                        JObject response = Task.Run(async () => await OAuth2Utils.GetAADTokenFromRefreshToken(_tenantId, ResourceUrl,
                            _cspApplicationId, _cspApplicationSecret,
                            _refreshToken)).Result;

                        _token = AuthorizationToken.FromExpiresOn(response);
                    }
                }

                return _token;
            }
        }

        protected HeaderParameters GetRequiredHeaders()
        {
            // Reading RestToken may fetch a token first, so building the headers can block on the
            // network.
            return new HeaderParameters() { { "Authorization", "Bearer " + RestToken.Token } };
        }
    }
}
