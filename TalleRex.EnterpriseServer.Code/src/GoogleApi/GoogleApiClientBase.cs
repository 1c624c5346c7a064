/*
 * Builds an OAuth user credential from a client id, client secret and stored refresh token, and
 * uses it to produce request settings for the GData client library. The credential is created once
 * in the constructor and reused. GetRequestSettings asks it for a current access token on every
 * call, so derived clients receive a fresh token per request. Both token lookups block the calling
 * thread until the async call finishes.
 */
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.GData.Client;

namespace TalleRex.EnterpriseServer.Code.GoogleApi
{
    public class GoogleApiClientBase
    {
        private const string RequestSettingsApplicationName = "GSuiteAdminApp";

        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _refreshToken;
        private readonly UserCredential _userCredential;

        public GoogleApiClientBase(string clientId, string clientSecret, string refreshToken)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _refreshToken = refreshToken;
            // The token response holds only the refresh token, so the first access-token request
            // must go through the flow to get one.
            _userCredential = GetUserCredential(clientId, clientSecret, refreshToken);
        }

        public bool VerifyRefreshToken()
        {
            // Any access token that is not blank counts as proof that the stored refresh token
            // still works.
            var accessToken = _userCredential.GetAccessTokenForRequestAsync(cancellationToken: CancellationToken.None).GetAwaiter().GetResult();
            return !string.IsNullOrWhiteSpace(accessToken);
        }

        protected RequestSettings GetRequestSettings()
        {
            // Runs again on every call rather than being cached, so a long task does not reuse an
            // expired token.
            var accessToken = _userCredential.GetAccessTokenForRequestAsync(cancellationToken: CancellationToken.None).GetAwaiter().GetResult();

            var oAuth2Parameters = new OAuth2Parameters
            {
                ClientId = _clientId,
                ClientSecret = _clientSecret,
                AccessToken = accessToken,
                RefreshToken = _refreshToken
            };

            return new RequestSettings(RequestSettingsApplicationName, oAuth2Parameters);
        }

        private static UserCredential GetUserCredential(string clientId, string clientSecret, string refreshToken)
        {
            var token = new TokenResponse
            {
                RefreshToken = refreshToken,
            };

            var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                }
            });

            // A fixed user id ties the credential to this flow. No token store is configured, so
            // refreshed tokens live only in this credential object.
            return new UserCredential(flow, "CYNEDEXGoogleAPIClient", token);
        }
    }
}
