/*
 * Holds client id, secret, tokens, expiry, scopes, server URIs and user agent text for the SDK
 * client, exposed through getters and created through static factories.
 * CreateFromPasswordAuthenticationAsync posts a password grant to the auth server's token endpoint
 * and feeds the response into CreateFromCredentials. The Uri overload of CreateFromCredentials
 * converts its URIs to strings and delegates to the string overload, which builds the object.
 * Every factory path validates the user agent information string. Only UpdateTokenData, called by
 * UnityAPISDKClient during a refresh, changes an instance after creation.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.HttpClient;
using Belnetia.UnityAPI.SDK.Client.Model;
using Belnetia.UnityAPI.SDK.ModelValidation;
using Belnetia.UnityAPI.SDK.Logging;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// Class used to build the UnityAPI SDK credentials object.
    /// </summary>
    public class UnityAPISDKCredentials
    {
        private string _clientId;
        private string _clientSecret;
        private string _accessToken;
        private DateTime _accessTokenExpiry;
        private string _refreshToken;
        private string[] _scopes;
        private Uri _authServerBaseUri;
        private Uri _apiServerBaseUri;
        private string _userAgentInformation;

        /// <summary>
        /// Private, so instances come only from the factories, which set the fields in an object
        /// initializer.
        /// </summary>
        private UnityAPISDKCredentials()
        {
        }

        public string ClientId => _clientId;
        public string ClientSecret => _clientSecret;
        public string AccessToken => _accessToken;
        public DateTime AccessTokenExpiry => _accessTokenExpiry;
        public string RefreshToken => _refreshToken;
        public string[] Scopes => _scopes;
        public Uri AuthServerBaseUri => _authServerBaseUri;
        public Uri ApiServerBaseUri => _apiServerBaseUri;
        public string UserAgentInformation => _userAgentInformation;

        public static async Task<UnityAPISDKCredentials> CreateFromPasswordAuthenticationAsync(
            string authServerBaseUri,
            string apiServerBaseUri,
            string clientId,
            string clientSecret,
            string username,
            string password,
            string[] scopes,
            string userAgentInformation,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            // Assigned inside the try and read after it; because the catch block rethrows, it is
            // always set when CreateFromCredentials runs.
            AuthenticateResponse response;

            try
            {
                // Logs the username and client id, while only the tokens in the completion log are
                // redacted.
                UnityAPISDKEventSource.Log.UnityAuthClient_AuthenticateRequestStarted(username, clientId);
                
                var authenticateRequest = new AuthenticateRequest
                {
                    username      = username,
                    password      = password,
                    grant_type    = "password",
                    client_id     = clientId,
                    client_secret = clientSecret,
                    scope         = scopes
                };
                // Uses the shared static validator before any request is sent.
                _modelValidator.Validate(authenticateRequest);

                // Builds a one-off HTTP client for the auth server. The user agent is validated
                // here, before the request, and again in CreateFromCredentials.
                response = await ((IUnityAPIHttpClient)new UnityAPIHttpClient(authServerBaseUri, UnityAPISDKClient.GetUserAgentString(ValidateAgentInformationString(userAgentInformation))))
                    .PostAsync<AuthenticateRequest, AuthenticateResponse>(
                        "token",
                        authenticateRequest,
                        null,
                        true,
                        cancellationToken);

                UnityAPISDKEventSource.Log.UnityAuthClient_AuthenticateRequestCompleted(username, clientId, UnityAPISDKClient.RedactToken(response.access_token), UnityAPISDKClient.RedactToken(response.refresh_token));
            }
            catch (Exception ex)
            {
                UnityAPISDKEventSource.Log.UnityAuthClient_AuthenticateRequestError(username, clientId, ex.ToString());
                throw;
            }

            // Expiry is computed from expires_in after the response arrives, and the caller's
            // scopes are stored rather than anything from the response.
            return CreateFromCredentials(
                authServerBaseUri,
                apiServerBaseUri,
                clientId,
                clientSecret,
                response.access_token,
                UnityAPISDKClient.GetExpiryTimestamp(response.expires_in),
                response.refresh_token,
                scopes,
                userAgentInformation);
        }

        public static UnityAPISDKCredentials CreateFromCredentials(
            Uri authServerBaseUri,
            Uri apiServerBaseUri,
            string clientId,
            string clientSecret,
            string accessToken,
            DateTime accessTokenExpiry,
            string refreshToken,
            string[] scopes,
            string userAgentInformation)
        {
            // The Uris are turned back into strings, which the string overload parses again, and
            // the user agent is validated in both overloads. A null Uri throws
            // NullReferenceException here.
            return CreateFromCredentials(
                authServerBaseUri.ToString(),
                apiServerBaseUri.ToString(),
                clientId, 
                clientSecret,
                accessToken,
                accessTokenExpiry,
                refreshToken,
                scopes,
                ValidateAgentInformationString(userAgentInformation));
        }

        public static UnityAPISDKCredentials CreateFromCredentials(
            string authServerBaseUri,
            string apiServerBaseUri,
            string clientId,
            string clientSecret,
            string accessToken,
            DateTime accessTokenExpiry,
            string refreshToken,
            string[] scopes,
            string userAgentInformation)
        {
            
            // new Uri throws on null or relative strings, and the user agent check throws
            // UnityAPIErrorException, so no partly built credentials are returned.
            return new UnityAPISDKCredentials()
            {
                _clientId = clientId,
                _clientSecret = clientSecret,
                _accessToken = accessToken,
                _accessTokenExpiry = accessTokenExpiry,
                _refreshToken = refreshToken,
                _scopes = scopes,
                _authServerBaseUri = new Uri(authServerBaseUri),
                _apiServerBaseUri = new Uri(apiServerBaseUri),
                _userAgentInformation = ValidateAgentInformationString(userAgentInformation)
            };
        }

        /// <summary>
        /// Overwrites all three token fields with the response values as received. RefreshAsync
        /// calls this while holding the SDK client's semaphore.
        /// </summary>
        internal void UpdateTokenData(RefreshTokenResponse tokenData)
        {
            _accessToken = tokenData.access_token;
            _accessTokenExpiry = UnityAPISDKClient.GetExpiryTimestamp(tokenData.expires_in);
            _refreshToken = tokenData.refresh_token;
        }

        private static string ValidateAgentInformationString(string userAgentInformation)
        {
            // Null and empty strings are rejected before the regex runs.
            if (string.IsNullOrEmpty(userAgentInformation))
            {
                throw new UnityAPIErrorException("Invalid userAgentInformation string. Cannot be null or empty.");
            }

            // Space-separated name/version pairs, 2 to 65 characters including the appended space,
            // without the characters (),:;<=>?@\/{}[] in names or versions.
            Regex regex = new Regex(@"^(?=.{2,65}$)(((([^(),:;<=>?@\\\/{}\[\]]+)\/([^(),:;<=>?@\\\/{}\[\]]+))\s)+)");
            // A space is appended after trimming so the last name/version pair also meets the
            // pattern's required trailing whitespace. The lookahead limits that padded string to 2
            // to 65 characters, which allows at most 64 characters of trimmed input. For example,
            // MyApp/1.0 Tool/2 becomes MyApp/1.0 Tool/2 with a trailing space and matches.
            if(!regex.IsMatch(userAgentInformation?.Trim() + " "))
            {
                throw new UnityAPIErrorException("Invalid userAgentInformation string. Check format (e.g. \"MyCustomApplication/1.2.759 ThirdpartyPlatform/1.0.r3\"), length (max 64 characters), and disallowed characters (),:;<=>?@\\/{}[]");
            }

            // Names are the text before the first slash in each space-separated token of the
            // untrimmed input, so MyApp/1.0 Tool/2 gives MyApp and Tool.
            var customAgentNames = userAgentInformation
                .Split(' ')
                .Select((x) => x.Split('/')[0]);

            // Check for Unity App Name
            if (customAgentNames.Contains(Assembly.GetAssembly(typeof(UnityAPISDKCredentials)).GetName().Name))
            {
                // The comparison against this assembly's name is case-sensitive, unlike the
                // duplicate check below.
                throw new UnityAPIErrorException(string.Format("Invalid userAgentInformation string. Custom application name cannot include {0}.", Assembly.GetAssembly(typeof(UnityAPISDKCredentials)).GetName().Name));
            }

            // Check for unique app name values
            if (customAgentNames.Distinct(StringComparer.OrdinalIgnoreCase).Count() != customAgentNames.Count())
            {
                // Duplicates are found ignoring case, so App/1 app/2 is rejected because App and
                // app count as one name.
                throw new UnityAPIErrorException($"Invalid userAgentInformation string. Custom application names must be unique.");
            }

            return userAgentInformation;
        }
        /// <summary>
        /// Shared by every password authentication call, and static initialization has run before
        /// the factory first uses it.
        /// </summary>
        private static ModelValidator _modelValidator = new ModelValidator();
    }
}
