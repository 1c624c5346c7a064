/*
 * Exchanges an OAuth authorization code for a token response that carries the access and refresh
 * tokens. Following the OAuth standard, redirectUri must match the one used to obtain the code.
 * The call blocks until the exchange completes.
 */
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;

namespace TalleRex.EnterpriseServer.Code.GoogleApi
{
    public class GoogleApiOAuthUtils
    {
        public static TokenResponse GetAccessToken(string clientId, string clientSecret, string[] scopes, string authCode, string redirectUri)
        {
            var initializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                },
                Scopes = scopes
            };

            var flow = new GoogleAuthorizationCodeFlow(initializer);

            return flow.ExchangeCodeForTokenAsync("CYNEDEXGoogleAPIClient", authCode, redirectUri, CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
