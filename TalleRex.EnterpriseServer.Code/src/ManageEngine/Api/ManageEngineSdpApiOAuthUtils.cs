/*
 * Calls the OAuth token endpoint of an accounts server for two grants: exchanging an authorization
 * code for access and refresh tokens, and trading a refresh token for a new access token. Both
 * post form fields to the accounts server URL plus "/oauth/v2/token" through one static HttpClient
 * with a 30-second timeout. The JSON reply is parsed into ManageEngineSdpApiAccessToken and its
 * fields are copied into ManageEngineSdpAccessToken. The HTTP status is never checked; success or
 * failure is judged from the body alone, and a null body or a non-blank error field raises
 * ManageEngineSdpOAuthException.
 */
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api;

public static class ManageEngineSdpApiOAuthUtils
{
    /// <summary>
    /// Relative path, joined after trimming any trailing slash from the accounts server URL.
    /// </summary>
    private const string OAuthTokenApiPath = "oauth/v2/token";

    private const string OAuthGrantTypeAuthorizationCode = "authorization_code";
    /// <summary>
    /// Used both as the grant_type value and as the name of the form field carrying the refresh
    /// token.
    /// </summary>
    private const string OAuthGrantTypeRefreshToken = "refresh_token";

    /// <summary>
    /// Kept apart from the API client's HttpClient, with half its timeout.
    /// </summary>
    private static readonly HttpClient _httpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(30)
    };

    /* Public methods */

    public static async Task<ManageEngineSdpAccessToken?> GetAccessAndRefreshToken(string accountsServerUrl,
        string authorizationCode,
        string clientId, string clientSecret, string redirectUri)
    {
        // Standard OAuth code exchange; redirect_uri has to match the one used when the code was
        // issued.
        var response = await _httpClient.PostAsync(accountsServerUrl.TrimEnd('/') + "/" + OAuthTokenApiPath,
            new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("code", authorizationCode),
                new KeyValuePair<string, string>("grant_type", OAuthGrantTypeAuthorizationCode),
                new KeyValuePair<string, string>("client_id", clientId),
                new KeyValuePair<string, string>("client_secret", clientSecret),
                new KeyValuePair<string, string>("redirect_uri", redirectUri),
            }));

        // A body that is not JSON makes DeserializeObject throw a JsonReaderException instead of
        // the OAuth exception below.
        var content = await response.Content.ReadAsStringAsync();
        var accessTokenRes = JsonConvert.DeserializeObject<ManageEngineSdpApiAccessToken>(content);

        // A whitespace-only error counts as no error.
        if (accessTokenRes == null || !string.IsNullOrWhiteSpace(accessTokenRes.Error))
        {
            throw new ManageEngineSdpOAuthException("Error on retrieving access and refresh token: " +
                                                    accessTokenRes?.Error + ".");
        }

        // Scope, ApiDomain and TokenType from the reply are not copied.
        return new ManageEngineSdpAccessToken
        {
            AccessToken = accessTokenRes.AccessToken,
            RefreshToken = accessTokenRes.RefreshToken,
            ExpiresIn = accessTokenRes.ExpiresIn
        };
    }

    public static async Task<ManageEngineSdpAccessToken?> GetAccessToken(string accountsServerUrl, string refreshToken, string clientId,
        string clientSecret)
    {
        // Only the refresh token is sent; it is not returned again, so callers keep using the one
        // they hold.
        var response = await _httpClient.PostAsync(accountsServerUrl.TrimEnd('/') + "/" + OAuthTokenApiPath,
            new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>(OAuthGrantTypeRefreshToken, refreshToken),
                new KeyValuePair<string, string>("grant_type", OAuthGrantTypeRefreshToken),
                new KeyValuePair<string, string>("client_id", clientId),
                new KeyValuePair<string, string>("client_secret", clientSecret)
            }));

        var content = await response.Content.ReadAsStringAsync();
        var accessTokenRes = JsonConvert.DeserializeObject<ManageEngineSdpApiAccessToken>(content);

        if (accessTokenRes == null || !string.IsNullOrWhiteSpace(accessTokenRes.Error))
        {
            throw new ManageEngineSdpOAuthException("Error on retrieving access token: " + accessTokenRes?.Error + ".");
        }

        // RefreshToken is left null in this result.
        return new ManageEngineSdpAccessToken
        {
            AccessToken = accessTokenRes.AccessToken,
            ExpiresIn = accessTokenRes.ExpiresIn
        };
    }
}
