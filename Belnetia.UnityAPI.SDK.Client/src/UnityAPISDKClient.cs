/*
 * Holds one copy of the SDK credentials and hands out access tokens, refreshing them against the
 * auth server's token endpoint when auto refresh is on. A one-slot SemaphoreSlim serializes reads
 * and refreshes of the credentials, so token, expiry and refresh token are never seen half
 * updated. Service clients are cached per string key through HasClient, AddClient and GetClient.
 * The auth HTTP client and the user agent string are built lazily on first use. Disconnect or
 * Dispose marks the instance unusable, after which token calls throw
 * UnityAPISDKDisconnectedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.HttpClient;
using Belnetia.UnityAPI.SDK.Client.Model;
using Belnetia.UnityAPI.SDK.ModelValidation;
using Belnetia.UnityAPI.SDK.Logging;


namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// The Belnetia UnityAPI SDK client.
    /// </summary>
    public class UnityAPISDKClient : IDisposable
    {
        // Environment
        private readonly UnityAPISDKCredentials _sdkCredentials;
        /// <summary>
        /// When false, GetAccessTokenAsync returns the stored token as is, whatever its expiry.
        /// </summary>
        private readonly bool _autoRefreshEnabled;
        private readonly ModelValidator _modelValidator;
        /// <summary>
        /// Initial and maximum count of one make this a non-reentrant lock, so RefreshAsync takes a
        /// flag instead of waiting again when its caller already holds it.
        /// </summary>
        private readonly SemaphoreSlim _requestSemaphore;
        /// <summary>
        /// Keyed service clients are stored as object and cast back in GetClient.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _serviceClients;
        private bool _disposedValue;
        /// <summary>
        /// Set by Disconnect and never cleared, and checked by the token methods while they hold
        /// the semaphore.
        /// </summary>
        private bool _disconnected;

        private Lazy<string> _lazyUserAgentString;
        /// <summary>
        /// The HTTP client factory reads UserAgentString, so the first use of UnityHttpClient also
        /// builds the user agent string.
        /// </summary>
        private Lazy<IUnityAPIHttpClient> _lazyUnityHttpClient;



        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.UnityAPISDKClient" /> class.
        /// </summary>
        /// <param name="sdkCredentials">The SDK credentials built using the <see cref="UnityAPISDKCredentials"/> class.</param>
        public UnityAPISDKClient(UnityAPISDKCredentials sdkCredentials)
            : this(sdkCredentials, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.UnityAPISDKClient" /> class.
        /// </summary>
        /// <param name="sdkCredentials">The SDK credentials built using the <see cref="UnityAPISDKCredentials"/> class.</param>
        /// <param name="autoRefreshEnabled">When true an SDK refreshes its access token automatically as needed.</param>
        public UnityAPISDKClient(
            UnityAPISDKCredentials sdkCredentials,
            bool autoRefreshEnabled
            )
        {
            // Environment
            _sdkCredentials = CopyCredentials(sdkCredentials);
            _autoRefreshEnabled = autoRefreshEnabled;
            _modelValidator = new ModelValidator();
            _requestSemaphore = new SemaphoreSlim(1, 1);
            _serviceClients = new ConcurrentDictionary<string, object>();

            // The user agent information comes from the copied credentials, which already
            // validated it when they were created.
            _lazyUserAgentString = new Lazy<string>(() => GetUserAgentString(_sdkCredentials.UserAgentInformation));
            _lazyUnityHttpClient = new Lazy<IUnityAPIHttpClient>(() => InitializeUnityHttpClient());
        }

        private IUnityAPIHttpClient UnityHttpClient => _lazyUnityHttpClient.Value;



        /// <summary>
        /// Gets a value indicating if this SDK instances automatically refreshes its access token.
        /// </summary>
        public bool AutoRefreshEnabled
        {
            get { return _autoRefreshEnabled; }
        }


        /// <summary>
        /// Gets a copy of the credentials used by this SDK instance.
        /// </summary>
        /// <returns>A copy of the credentials for this SDK instance.</returns>
        public UnityAPISDKCredentials GetSDKCredentials()
        {
            // The lock keeps the copy from interleaving with a refresh that is rewriting the token
            // fields.
            _requestSemaphore.Wait();

            var copiedCredentials = CopyCredentials(_sdkCredentials);

            _requestSemaphore.Release();

            return copiedCredentials;
        }

        /// <summary>
        /// Forces a refresh whether or not auto refresh is enabled or the token is near expiry, and
        /// takes the semaphore itself, unlike the call from GetAccessTokenAsync.
        /// </summary>
        public async Task RefreshAccessTokenAsync(
            CancellationToken cancellationToken = default(CancellationToken)
            )
        {
            await RefreshAsync(cancellationToken);
        }

        public void Disconnect()
        {
            // Only sets a flag, so later GetAccessTokenAsync and RefreshAsync calls throw
            // UnityAPISDKDisconnectedException.
            _disconnected = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }



        /// <summary>
        /// The body runs once: it disconnects, then disposes the semaphore. After Dispose, any call
        /// that waits on the semaphore throws ObjectDisposedException.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (!_disconnected)
                {
                    Disconnect();
                }

                if (disposing)
                {
                    _requestSemaphore.Dispose();
                }

                _disposedValue = true;
            }
        }



        /// <summary>
        /// Rebuilds the credentials through the Uri overload of CreateFromCredentials, which reruns
        /// user agent validation and creates new Uri objects, while the scopes array reference is
        /// shared with the source. The constructor uses this so that refreshes change only the
        /// SDK's own copy and not the caller's object.
        /// </summary>
        internal UnityAPISDKCredentials CopyCredentials(UnityAPISDKCredentials source)
        {
            return UnityAPISDKCredentials.CreateFromCredentials(
                source.AuthServerBaseUri,
                source.ApiServerBaseUri,
                source.ClientId,
                source.ClientSecret,
                source.AccessToken,
                source.AccessTokenExpiry,
                source.RefreshToken,
                source.Scopes,
                source.UserAgentInformation
            );
        }

        internal async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Waiting before the disconnected check keeps the check and any refresh inside the
            // same lock.
            await _requestSemaphore.WaitAsync(cancellationToken);

            try
            {
                if (_disconnected)
                {
                    throw new UnityAPISDKDisconnectedException();
                }

                if (!_autoRefreshEnabled)
                {
                    return _sdkCredentials.AccessToken;
                }

                // Refreshes one minute early: with an expiry of 12:00:00 UTC, any call at 11:59:00
                // or later refreshes first.
                var nearlyExpiredTokenDateTimeUTC = _sdkCredentials
                    .AccessTokenExpiry
                    .Subtract(new TimeSpan(0, 1, 0));

                if (DateTime.UtcNow >= nearlyExpiredTokenDateTimeUTC)
                {
                    try
                    {
                        // Passes true because this method already holds the semaphore, and waiting
                        // again on a one-slot SemaphoreSlim would never return.
                        await RefreshAsync(cancellationToken, true);
                    }
                    catch (Exception ex)
                    {
                        const string STRING_COULD_NOT_REFRESH_ACCESS_TOKEN = "UnityAPISDKClient: Could not refresh access token";
                        // Any refresh failure, including a disconnect or a validation error,
                        // reaches callers as UnityAPISDKRefreshFailedException with the cause as
                        // its inner exception.
                        throw new UnityAPISDKRefreshFailedException(STRING_COULD_NOT_REFRESH_ACCESS_TOKEN, ex);
                    }
                }

                return _sdkCredentials.AccessToken;
            }
            catch (Exception ex)
            {
                // Every failure, wrapped or not, is logged and then rethrown unchanged. The
                // finally block releases the lock on every path.
                UnityAPISDKEventSource.Log.UnityManagedAuthClient_GetAccessTokenError(
                    ex.ToString());
                throw;
            }
            finally
            {
                _requestSemaphore.Release();
            }
        }

        internal void AddClient(string key, object client)
        {
            // TryAdd keeps the first client stored under a key, and a later add with the same key
            // is ignored without error.
            _serviceClients.TryAdd(key, client);
        }

        internal TClient GetClient<TClient>(string key)
            where TClient : class
        {
            // A missing key and a stored client that is not a TClient both throw a plain Exception
            // naming the key.
            if (!_serviceClients.TryGetValue(key, out object client))
            {
                throw new Exception(string.Format(
                    "UnityAPISDKClient: Failed to retrieve client with the key '{0}'.",
                    key));
            }
            if (!(client is TClient valueTypedClient))
            {
                throw new Exception(string.Format(
                    "UnityAPISDKClient: The client with the key '{0}' is not of type '{1}'.",
                    key,
                    typeof(TClient).Name));
            }
            return valueTypedClient;
        }

        internal bool HasClient(string key)
        {
            return _serviceClients.ContainsKey(key);
        }

        internal static string GetUserAgentString(string userAgentInformation)
        {
            // Name, file version and target framework come from the assembly containing
            // UnityAPIHttpClient. First throws InvalidOperationException if either attribute is
            // absent.
            var thisAssembly = typeof(UnityAPIHttpClient).GetTypeInfo().Assembly;
            var sdkName      = thisAssembly.GetName().Name;
            var assemblyFileVersionAttribute = thisAssembly
                .GetCustomAttributes<AssemblyFileVersionAttribute>()
                .First();
            var sdkVersion   = assemblyFileVersionAttribute.Version.ToString();
            var targetFrameworkAttribute     = thisAssembly
                .GetCustomAttributes<TargetFrameworkAttribute>()
                .First();
            var frameworkName                = targetFrameworkAttribute.FrameworkName;
            // Turns a framework name such as .NETStandard,Version=v2.0 into .NETStandard/v2.0,
            // giving a result of the form name/version framework/version followed by the caller's
            // information.
            frameworkName = frameworkName
                .Replace(",", "/")
                .Replace("Version=", "")
                .Replace("=", "");

            return string.Format("{0}/{1} {2} {3}", sdkName, sdkVersion, frameworkName, userAgentInformation);
        }

        internal static string RedactToken(string token)
        {
            // Null and empty tokens pass through unchanged, so logs still show that no token was
            // present, and any other value becomes a fixed placeholder.
            return string.IsNullOrEmpty(token) ? token : "[redacted]";
        }

        internal string ApiServerBaseUri => _sdkCredentials.ApiServerBaseUri.ToString();

        internal string UserAgentString => _lazyUserAgentString.Value;




        /// <summary>
        /// Prefers the given scopes, then the credentials' scopes, and falls back to an empty array
        /// when both are null or empty.
        /// </summary>
        private string[] GetCurrentScopes(string[] scopes)
        {
            string[] currentScopes = new string[] { };

            if (HasScopes(scopes))
            {
                currentScopes = scopes;
            }
            else if (HasScopes(_sdkCredentials.Scopes))
            {
                currentScopes = _sdkCredentials.Scopes;
            }

            return currentScopes;
        }

        internal static DateTime GetExpiryTimestamp(int expiresIn)
        {
            // expiresIn counts seconds from now in UTC, so 3600 yields one hour after the response
            // is handled, not after the request was sent.
            return DateTime.UtcNow.AddSeconds(expiresIn);
        }

        private IUnityAPIHttpClient InitializeUnityHttpClient()
        {
            // Points at the auth server, not the API server, and RefreshAsync posts to its
            // relative token path.
            return new UnityAPIHttpClient(_sdkCredentials.AuthServerBaseUri.ToString(), UserAgentString);
        }

        private bool HasScopes(string[] scopes)
        {
            return scopes != null && scopes.Length > 0;
        }

        private async Task RefreshAsync(CancellationToken cancellationToken = default(CancellationToken), bool isSemaphoreLocked = false)
        {
            if (!isSemaphoreLocked)
            {
                // Skipped when the caller already holds the lock, and the finally block releases
                // the lock only under the same condition, which keeps acquire and release paired.
                await _requestSemaphore.WaitAsync(cancellationToken);
            }

            // Declared outside the try so the error log in the catch block can include the
            // redacted refresh token.
            var refreshToken = "";

            try
            {
                var clientSecret = _sdkCredentials.ClientSecret;
                refreshToken = _sdkCredentials.RefreshToken;

                if (_disconnected)
                {
                    throw new UnityAPISDKDisconnectedException();
                }

                // Only redacted tokens reach the log, while the client id is logged as is.
                UnityAPISDKEventSource.Log.UnityAuthClient_RefreshTokenRequestStarted(
                    RedactToken(refreshToken),
                    _sdkCredentials.ClientId);

                var refreshTokenRequest = new RefreshTokenRequest
                {
                    client_id = _sdkCredentials.ClientId,
                    client_secret = clientSecret,
                    grant_type = "refresh_token",
                    refresh_token = refreshToken,
                    scope = _sdkCredentials.Scopes
                };
                // Validation throws before any network call if the request model is rejected.
                _modelValidator.Validate(refreshTokenRequest);

                var response = await UnityHttpClient.PostAsync<RefreshTokenRequest, RefreshTokenResponse>(
                    "token",
                    refreshTokenRequest,
                    null,
                    true,
                    cancellationToken);

                UnityAPISDKEventSource.Log.UnityAuthClient_RefreshTokenRequestCompleted(
                    RedactToken(refreshToken),
                    _sdkCredentials.ClientId,
                    RedactToken(response.access_token),
                    RedactToken(response.refresh_token));

                // Tokens are replaced only after a successful response, so a failed refresh leaves
                // the previous access and refresh tokens in place for the next attempt.
                _sdkCredentials.UpdateTokenData(response);
            }
            catch (Exception ex)
            {
                UnityAPISDKEventSource.Log.UnityAuthClient_RefreshTokenRequestError(
                    RedactToken(refreshToken),
                    _sdkCredentials.ClientId,
                    ex.ToString());
                // Rethrows unchanged, so GetAccessTokenAsync wraps the error while
                // RefreshAccessTokenAsync passes it straight to its caller.
                throw;
            }
            finally
            {
                if (!isSemaphoreLocked)
                {
                    _requestSemaphore.Release();
                }
            }
        }
    }
}
