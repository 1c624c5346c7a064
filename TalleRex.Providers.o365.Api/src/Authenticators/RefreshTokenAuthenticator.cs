/*
 * Base class that turns a long-lived refresh token into access tokens for one resource through
 * OAuth2Utils, and gives derived classes an Authorization header carrying that token. The token is
 * cached per instance and exchanged again only when its ExpirationDateTime is at or before now.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using TalleRex.Providers.o365.Api.Http;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public abstract class RefreshTokenAuthenticator
    {
        private readonly string _resourceUrl;
        private AuthorizationToken _token;

        private readonly string _tenantId;
        private readonly string _cspApplicationId;
        private readonly string _cspApplicationSecret;
        private readonly string _refreshToken;

        protected RefreshTokenAuthenticator(string resourceUrl, string tenantId, string cspApplicationId, string cspApplicationSecret, string refreshToken)
        {
            _resourceUrl = resourceUrl;
            _tenantId = tenantId;
            _cspApplicationId = cspApplicationId;
            _cspApplicationSecret = cspApplicationSecret;
            _refreshToken = refreshToken;
        }

        protected AuthorizationToken RestToken
        {
            get
            {
                if ((_token == null) || (_token.ExpirationDateTime <= DateTimeOffset.Now))
                {
                   // Runs the async exchange on the thread pool and blocks on Result, so
                   // exceptions from OAuth2Utils arrive wrapped in AggregateException.
                   JObject response = Task.Run(async () => await OAuth2Utils.GetAADTokenFromRefreshToken(_tenantId, _resourceUrl,
                       _cspApplicationId, _cspApplicationSecret,
                       _refreshToken)).Result;

                   _token = AuthorizationToken.FromExpiresOn(response);
                }

                return _token;
            }
        }

        protected HeaderParameters GetRequiredHeaders()
        {
            // Each call reads RestToken, which may refresh the token first.
            return new HeaderParameters() { { "Authorization", "Bearer " + RestToken.Token } };
        }
    }
}
