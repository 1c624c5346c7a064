/*
 * Sends authenticated GET, POST, PUT and DELETE calls to a remote JSON API and deserializes the
 * replies with Newtonsoft.Json. Each call builds an absolute URI from the API domain plus an
 * optional portal segment. It asks the injected token service for an access token for the
 * Authorization header and sends through one HttpClient shared by all instances. Any non-success
 * status becomes a ManageEngineSdpApiException carrying the HTTP code and the status code and
 * message parsed from the error body. Static helpers convert between dates and millisecond
 * timestamp objects, and wrap a request object as form content with one input_data field holding
 * its JSON.
 */
using System.Collections.Concurrent;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api;

public class ManageEngineSdpApiClientBase
{
    /// <summary>
    /// Scheme name written into the Authorization header ahead of the access token.
    /// </summary>
    private const string AuthorizationHeaderKey = "Zoho-oauthtoken";
    /// <summary>
    /// Format pattern for the portal segment: a portal name of "it" yields "/app/it", which
    /// BuildRequestUri places between the domain and the request path.
    /// </summary>
    private const string PortalUrlApiPath = "/app/{0}";

    /// <summary>
    /// Row limit offered to derived clients; nothing in this class reads it.
    /// </summary>
    protected const int MaxRowCount = 100;

    /// <summary>
    /// Consulted on every request; it decides whether a cached token is reused or a new one is
    /// fetched.
    /// </summary>
    private readonly IManageEngineSdpApiOAuthCachedService _manageEngineSdpApiOAuthCachedService;

    private readonly string _apiDomainUrl;
    private readonly string _accountsServerUrl;
    private readonly string _refreshToken;
    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly string _portalUrlName;

    /// <summary>
    /// Static, so every instance and thread reuses one client and its connections; the 60-second
    /// timeout applies to every call made through it.
    /// </summary>
    private static readonly HttpClient _apiHttpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(60)
    };

    /* Public methods */

    public ManageEngineSdpApiClientBase(
        IManageEngineSdpApiOAuthCachedService manageEngineSdpApiOAuthCachedService,
        string apiDomainUrl, string accountsServerUrl, string refreshToken, string clientId,
        string clientSecret, string portalUrlName)
    {
        _manageEngineSdpApiOAuthCachedService = manageEngineSdpApiOAuthCachedService;
        _apiDomainUrl = apiDomainUrl;
        _accountsServerUrl = accountsServerUrl;
        _refreshToken = refreshToken;
        _clientId = clientId;
        _clientSecret = clientSecret;
        _portalUrlName = portalUrlName;
    }

    /// <summary>
    /// Form content, when given, becomes the query string, so "/requests" plus input_data content
    /// is sent as "/requests?input_data=...".
    /// </summary>
    public async Task<T?> GetAsync<T>(string requestUri, FormUrlEncodedContent? formUrlEncodedContent) where T : class
    {
        if (formUrlEncodedContent != null)
        {
            // Assumes requestUri carries no query of its own, since a plain "?" is appended.
            requestUri += "?" + await formUrlEncodedContent.ReadAsStringAsync();
        }

        using var request = new HttpRequestMessage(HttpMethod.Get, BuildRequestUri(requestUri));
        PopulateAuthHeader(request);

        var response = await _apiHttpClient.SendAsync(request);
        // Throws before deserializing, so an error body never reaches the caller's type.
        await EnsureSuccessStatusCodeAsync(response);

        return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
    }

    public async Task<T?> GetAsync<T>(string requestUri) where T : class
    {
        // Passing null content sends the path with no query string.
        return await GetAsync<T?>(requestUri, null);
    }

    public async Task<T?> PostAsync<T>(string requestUri, FormUrlEncodedContent formUrlEncodedContent) where T : class
    {
        return await PostOrPutAsync<T?>(requestUri, formUrlEncodedContent, false);
    }

    public async Task<T?> PutAsync<T>(string requestUri, FormUrlEncodedContent formUrlEncodedContent) where T : class
    {
        return await PostOrPutAsync<T?>(requestUri, formUrlEncodedContent, true);
    }

    /// <summary>
    /// Shared by PostAsync and PutAsync; the flag only picks the HTTP method.
    /// </summary>
    private async Task<T?> PostOrPutAsync<T>(string requestUri, FormUrlEncodedContent formUrlEncodedContent, bool isPut)
        where T : class
    {
        using var request = new HttpRequestMessage(isPut ? HttpMethod.Put : HttpMethod.Post,
            BuildRequestUri(requestUri));
        PopulateAuthHeader(request);
        // Disposing the request at the end of this method also disposes this content, so callers
        // cannot reuse the same FormUrlEncodedContent for a second call.
        request.Content = formUrlEncodedContent;

        var response = await _apiHttpClient.SendAsync(request);
        await EnsureSuccessStatusCodeAsync(response);

        return JsonConvert.DeserializeObject<T?>(await response.Content.ReadAsStringAsync());
    }

    public async Task<T?> DeleteAsync<T>(string requestUri) where T : class
    {
        using var request = new HttpRequestMessage(HttpMethod.Delete, BuildRequestUri(requestUri));
        PopulateAuthHeader(request);

        var response = await _apiHttpClient.SendAsync(request);
        await EnsureSuccessStatusCodeAsync(response);

        return JsonConvert.DeserializeObject<T?>(await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Missing or non-positive values give null; otherwise milliseconds since the Unix epoch become
    /// a DateTime holding the UTC time, e.g. 86,400,000 gives midnight one day after the epoch.
    /// </summary>
    public static DateTime? ConvertTimestamp(ManageEngineSdpApiRequestTime? time)
    {
        if (time == null || time.Value <= 0)
        {
            return null;
        }

        return DateTimeOffset.FromUnixTimeMilliseconds(time.Value).DateTime;
    }

    /// <summary>
    /// Inverse of ConvertTimestamp; only Value is set and DisplayValue stays null.
    /// </summary>
    public static ManageEngineSdpApiRequestTime? ConvertDateTimeToTimestamp(DateTimeOffset? time)
    {
        if (time == null)
        {
            return null;
        }

        return new ManageEngineSdpApiRequestTime
        {
            Value = time.Value.ToUnixTimeMilliseconds()
        };
    }

    /// <summary>
    /// Defaults to leaving null properties out of the JSON.
    /// </summary>
    public static FormUrlEncodedContent? BuildEncodedRequestContent<T>(T request)
        where T : class
    {
        return BuildEncodedRequestContent(request, true);
    }

    /// <summary>
    /// A null request gives null content, which GetAsync treats as no query; otherwise the whole
    /// object is serialized as JSON under the single key input_data, with null properties written
    /// as explicit nulls when nullValueIgnore is false.
    /// </summary>
    public static FormUrlEncodedContent? BuildEncodedRequestContent<T>(T request, bool nullValueIgnore)
        where T : class
    {
        if (request == null)
        {
            return null;
        }

        var inputData = JsonConvert.SerializeObject(request, new JsonSerializerSettings
        {
            NullValueHandling = nullValueIgnore ? NullValueHandling.Ignore : NullValueHandling.Include,
        });

        return new FormUrlEncodedContent(new Dictionary<string, string>
        {
            { "input_data", inputData }
        });
    }

    /* Private methods */

    private string BuildRequestUri(string requestUri)
    {
        // A null, empty or whitespace portal name skips the portal segment. Trimming the domain's
        // trailing slash keeps one slash when requestUri starts with '/'.
        if (string.IsNullOrWhiteSpace(_portalUrlName))
        {
            return _apiDomainUrl.TrimEnd('/') + requestUri;
        }

        return _apiDomainUrl.TrimEnd('/') +
               string.Format(CultureInfo.InvariantCulture, PortalUrlApiPath, _portalUrlName) + requestUri;
    }

    private void PopulateAuthHeader(HttpRequestMessage request)
    {
        // Called once per request, so a cache miss in the token service blocks here while a new
        // token is fetched.
        var accessToken = _manageEngineSdpApiOAuthCachedService.GetAccessToken(_accountsServerUrl, _refreshToken,
            _clientId, _clientSecret);
        request.Headers.Authorization = new global::System.Net.Http.Headers.AuthenticationHeaderValue(AuthorizationHeaderKey,
            accessToken);
    }

    private static async Task EnsureSuccessStatusCodeAsync(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode) return;

        // A missing body is reported as the text "NoContent" in the exception message.
        var content = response.Content == null
            ? "NoContent"
            : await response.Content.ReadAsStringAsync();

        // Both stay null when the body is not JSON of the expected shape.
        long? meStatusCode = null;
        string? meMessage = null;
        try
        {
            var errorResponse = JsonConvert.DeserializeObject<ManageEngineSdpApiErrorResponse>(content);
            if (errorResponse?.ResponseStatus != null)
            {
                meStatusCode = errorResponse.ResponseStatus.StatusCode;
                // The first message's code overrides the top-level code, so a top-level 4000 with
                // a first message of 4007 ends as 4007, which is what IsNotFound compares against.
                var firstMessage = errorResponse.ResponseStatus.Messages?.FirstOrDefault();
                if (firstMessage != null)
                {
                    meStatusCode = firstMessage.StatusCode;
                    meMessage = firstMessage.MessageMessage;
                }
            }
        }
        catch
        {
            // Content may not be JSON; fall back to the raw-content exception below.
        }

        // Reached on every non-success response; the message carries the HTTP code, reason phrase
        // and raw body whether or not parsing worked.
        throw new ManageEngineSdpApiException((int)response.StatusCode, meStatusCode, meMessage,
            $"{(int)response.StatusCode} (ReasonPhrase: {response.ReasonPhrase}, Content: {content}).");
    }
}
