/*
 * Hands out access tokens from an IMemoryCache keyed by client id, fetching a new token through
 * ManageEngineSdpApiOAuthUtils only when no non-empty cached value exists. A fetched token is
 * cached until shortly before its stated lifetime ends.
 */
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.ManageEngine;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api;

public class ManageEngineSdpApiOAuthCachedService : IManageEngineSdpApiOAuthCachedService
{
    /// <summary>
    /// One entry per client id, so configurations sharing a client id share one cached token.
    /// </summary>
    private const string AccessTokenCacheKeyPrefix = "ManageEngineSdpApi_AccessToken_";

    private readonly IMemoryCache _cache;

    /* Public methods */

    public ManageEngineSdpApiOAuthCachedService(IMemoryCache cache)
    {
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
    }

    /* Public methods */

    public string GetAccessToken(string accountsServerUrl, string refreshToken, string clientId,
        string clientSecret)
    {
        var accessTokenKey = BuildAccessTokenCacheKey(clientId);
        // An empty cached string counts as a miss.
        if (_cache.TryGetValue<string>(accessTokenKey, out var accessToken) && !string.IsNullOrEmpty(accessToken))
        {
            return accessToken;
        }

        // Runs the async fetch on the thread pool and blocks until it completes; concurrent misses
        // each fetch their own token.
        var apiAccessToken = Task.Run(async () =>
            await ManageEngineSdpApiOAuthUtils.GetAccessToken(accountsServerUrl, refreshToken, clientId, clientSecret)
        ).GetAwaiter().GetResult();
        // The entry expires 120 seconds early, e.g. ExpiresIn 3600 keeps the token for 3480
        // seconds.
        var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(
            TimeSpan.FromSeconds(apiAccessToken.ExpiresIn - 120));
        _cache.Set(accessTokenKey, apiAccessToken.AccessToken, cacheEntryOptions);

        return apiAccessToken.AccessToken;
    }

    /* Private methods */

    private static string BuildAccessTokenCacheKey(string clientId)
    {
        return AccessTokenCacheKeyPrefix + clientId;
    }
}
