/*
 * Exchanges credentials with an OAuth 2.0 token endpoint on a fixed login host and returns the
 * access or refresh token from its JSON reply. Each public token method builds a form-encoded
 * body, posts it through one shared HttpClient to a tenant-specific URL, and reads one field from
 * the result. Three of them send the reply through ProcessResultAsync, which first rejects any
 * status other than 200, 201 or 204 with an HttpRequestException carrying the body, then
 * deserializes it. The authorization-code method parses the reply itself and reports the
 * endpoint's own error fields instead.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace TalleRex.EnterpriseServer.Code.Common;

public class OAuth2Utils
{
    private const string AuthBaseUrl = "https://login.microsoftonline.com";
    /// <summary>
    /// The v1 path is used with a resource parameter, while the v2.0 path below is used with
    /// space-separated scopes.
    /// </summary>
    private const string Oauth2TokenApiVersion = "oauth2/token";
    private const string Oauth2TokenApiVersion2 = "oauth2/v2.0/token";

    /// <summary>
    /// One client is shared by all requests, and the constructor adds an Accept header to its
    /// defaults, so every call asks for JSON.
    /// </summary>
    private readonly HttpClient _httpClient;

    public OAuth2Utils(IHttpClientFactory httpClientFactory)
    {
        // When the factory is null, a new HttpClient is created instead.
        _httpClient = httpClientFactory?.CreateClient() ?? new HttpClient();
        _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
    }

    public async Task<string> GetAccessTokenFromRefreshToken(string tenantId, string resource, string clientId, string clientSecret,
        string refreshToken)
    {
        var loginUrl = new Uri($"{AuthBaseUrl}/{tenantId}/{Oauth2TokenApiVersion}");

        // Each value is URL-encoded on its own, so an & or = inside a secret or token cannot split
        // the form fields.
        var requestContent =
            $"resource={HttpUtility.UrlEncode(resource)}"
            + $"&client_id={HttpUtility.UrlEncode(clientId)}"
            + $"&client_secret={HttpUtility.UrlEncode(clientSecret)}"
            + $"&grant_type=refresh_token&refresh_token={HttpUtility.UrlEncode(refreshToken)}&scope=openid";

        var httpResponseMessage = await _httpClient
            .PostAsync(loginUrl, new StringContent(requestContent, Encoding.UTF8, "application/x-www-form-urlencoded"))
            .ConfigureAwait(false);

        var response = await ProcessResultAsync<JObject>(loginUrl, httpResponseMessage, "POST").ConfigureAwait(false);

        // This is one of two checks: a missing field throws here, and an empty string gets past
        // the ?? but is caught by the next check.
        var accessToken = response["access_token"]?.Value<string>() ?? throw new InvalidOperationException("Access token is null or empty. Check your credentials.");
        
        if (string.IsNullOrEmpty(accessToken))
            throw new InvalidOperationException("Access token is null or empty. Check your credentials.");

        return accessToken;
    }

    public async Task<string> GetAccessTokenFromRefreshTokenV2(string tenantId, string[] scopes, string clientId, string clientSecret,
        string refreshToken)
    {
        var loginUrl = new Uri($"{AuthBaseUrl}/{tenantId}/{Oauth2TokenApiVersion2}");
        // The scopes are joined with spaces and the whole string is encoded once, so ["openid",
        // "offline_access"] becomes scope=openid+offline_access, because HttpUtility.UrlEncode
        // turns spaces into +.
        var scope = string.Join(" ", scopes);

        var requestContent =
            $"scope={HttpUtility.UrlEncode(scope)}"
            + $"&client_id={HttpUtility.UrlEncode(clientId)}"
            + $"&client_secret={HttpUtility.UrlEncode(clientSecret)}"
            + $"&client_info=1&grant_type=refresh_token&refresh_token={HttpUtility.UrlEncode(refreshToken)}";

        var httpResponseMessage = await _httpClient
            .PostAsync(loginUrl, new StringContent(requestContent, Encoding.UTF8, "application/x-www-form-urlencoded"));

        var response = await ProcessResultAsync<JObject>(loginUrl, httpResponseMessage, "POST");

        return response["access_token"]?.Value<string>()
            ?? throw new InvalidOperationException();
    }

    public async Task<string> GetRefreshTokenFromAuthorizationCode(string tenantId, string clientId, string clientSecret,
        string authorizationCode, string redirectUri, string scope)
    {
        // Only this method escapes the tenant with Uri.EscapeDataString before putting it into the
        // path.
        var urlTargetUri = new Uri($"{AuthBaseUrl}/{Uri.EscapeDataString(tenantId)}/{Oauth2TokenApiVersion2}");

        var requestContent =
            $"scope={HttpUtility.UrlEncode(scope)}"
            + $"&client_id={HttpUtility.UrlEncode(clientId)}"
            + $"&client_secret={HttpUtility.UrlEncode(clientSecret)}"
            + $"&grant_type=authorization_code&code={HttpUtility.UrlEncode(authorizationCode)}"
            + $"&redirect_uri={HttpUtility.UrlEncode(redirectUri)}";

        var response = await _httpClient
            .PostAsync(urlTargetUri, new StringContent(requestContent, Encoding.UTF8, "application/x-www-form-urlencoded"))
            .ConfigureAwait(false);

        // The body is read whatever the status is, so an error reply that contains JSON still
        // reaches the error check below instead of being rejected by its status.
        var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        JObject parsedResponse;
        try
        {
            parsedResponse = JObject.Parse(responseText);
        }
        catch (JsonException)
        {
            // A reply that is not JSON becomes an InvalidOperationException that reports only the
            // numeric status.
            throw new InvalidOperationException($"The Microsoft login service answered with an unexpected response (HTTP {(int)response.StatusCode}).");
        }

        string? errorCode = parsedResponse["error"]?.Value<string>();
        if (!string.IsNullOrEmpty(errorCode))
        {
            string? errorDescription = parsedResponse["error_description"]?.Value<string>();
            // Example: error "invalid_grant" with no description gives "invalid_grant: ", and
            // TrimEnd strips the trailing colon and space, leaving "invalid_grant".
            throw new InvalidOperationException((errorCode + ": " + errorDescription).TrimEnd(' ', ':'));
        }

        // When there is no error and no refresh_token field, the method returns null.
        return parsedResponse["refresh_token"]?.Value<string>()!;
    }

    public async Task<string> GetAccessTokenForApp(string tenantId, string[] scopes, string clientId, string clientSecret)
    {
        var loginUrl = new Uri($"{AuthBaseUrl}/{tenantId}/{Oauth2TokenApiVersion2}");
        var scop = string.Join(" ", scopes);

        // This is the client-credentials grant: only the app's own id and secret are sent, with no
        // user token or code.
        var requestContent =
            $"scope={HttpUtility.UrlEncode(scop)}"
            + $"&client_id={HttpUtility.UrlEncode(clientId)}"
            + $"&client_secret={HttpUtility.UrlEncode(clientSecret)}"
            + $"&grant_type=client_credentials";

        var httpResponseMessage = await _httpClient
            .PostAsync(loginUrl, new StringContent(requestContent, Encoding.UTF8, "application/x-www-form-urlencoded"));

        var response = await ProcessResultAsync<JObject>(loginUrl, httpResponseMessage, "POST");

        return response["access_token"]?.Value<string>()
            ?? throw new InvalidOperationException();
    }

    private async Task<T> ProcessResultAsync<T>(Uri url, HttpResponseMessage response, string operation)
    {
        // The status is checked before the body is read, so on failure the body is consumed as
        // error text and deserialization never runs.
        await ProcessStatusCode(url, response, operation);

        return await ProcessResponseAsync<T>(response).ConfigureAwait(false);
    }

    private async Task ProcessStatusCode(Uri url, HttpResponseMessage response, string operation)
    {
        bool isAcceptableResponse =
            response.StatusCode == HttpStatusCode.OK
            || response.StatusCode == HttpStatusCode.NoContent ||
            response.StatusCode ==  HttpStatusCode.Created;

        if (isAcceptableResponse)
            return;

        var additionalErrorInfo = await ProcessErrorResponseAsync(response);

        // BaseAddress is never set in this class, so unless the factory's client has one, the
        // prefix is empty and the message shows just the token URL.
        throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with " +
                                        $"StatusCode={response.StatusCode}. {additionalErrorInfo}");
    }

    public async Task<T> ProcessResponseAsync<T>(HttpResponseMessage response)
    {
        // The method is public, so it checks its argument itself.
        ArgumentNullException.ThrowIfNull(response, nameof(response));
        var data = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        // An empty body or a JSON null body deserializes to null, which is returned as is.
        return JsonConvert.DeserializeObject<T>(data)!;
    }

    private async Task<string> ProcessErrorResponseAsync(HttpResponseMessage response)
    {
        // The raw body text is returned unparsed, so the exception message carries whatever the
        // endpoint sent.
        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
    }
}
