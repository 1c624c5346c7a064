/*
 * Calls the Cloudflare v4 REST API with a bearer token and unwraps the JSON envelope that wraps
 * every response. GetZoneAsync builds a query path and passes it to SendAsync. SendAsync sends the
 * request through the shared static HttpClient, reads the whole body as text and deserializes it
 * into the envelope type. It then either returns the envelope's result or throws with the
 * envelope's errors, or with the HTTP status when there are none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Cloudflare
{
    /// <summary>
    /// Intentionally tiny Cloudflare API v4 client. One HttpClient lives for the
    /// process lifetime; authentication is a bearer token (an API token).
    /// </summary>
    internal sealed class CloudflareApiClientLite
    {
        private const string BaseUrl = "https://api.cloudflare.com/client/v4/";

        private static readonly HttpClient HttpClient = new HttpClient();

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        private readonly string _apiToken;

        public CloudflareApiClientLite(string apiToken)
        {
            _apiToken = apiToken;
        }

        /// <summary>
        /// Looks up the zone with the given name.
        /// </summary>
        /// <returns>
        /// The first matching zone, or <c>null</c> when Cloudflare returns no
        /// zone for <paramref name="zoneName"/>.
        /// </returns>
        public async Task<CloudflareZoneLite> GetZoneAsync(string zoneName, CancellationToken cancellationToken = default)
        {
            // The zone name is escaped so characters such as spaces or ampersands cannot break the
            // query string, and the null body means no request content is attached.
            var matches = await SendAsync<List<CloudflareZoneLite>>(
                HttpMethod.Get, "zones?per_page=200&name=" + Uri.EscapeDataString(zoneName),
                null, cancellationToken);
            // A null result or an empty list both give null, and when several zones match only the
            // first is returned.
            return matches != null && matches.Count > 0 ? matches[0] : null;
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string path, string jsonBody, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, BaseUrl + path))
            {
                // The token goes on each request rather than on the shared client's default
                // headers, so instances holding different tokens do not overwrite each other.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _apiToken);
                if (jsonBody != null)
                    request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

                using (var response = await HttpClient.SendAsync(request, cancellationToken))
                {
                    // The body is parsed whatever the status code, so failure is judged by the
                    // envelope's success flag.
                    string body = await response.Content.ReadAsStringAsync(cancellationToken);
                    var envelope = JsonSerializer.Deserialize<CloudflareApiResponseLite<T>>(body, JsonOptions);
                    if (envelope == null || !envelope.Success)
                    {
                        // Errors [{1003, "Invalid zone"}] become "1003: Invalid zone", and with no
                        // errors a 403 gives "HTTP 403 Forbidden".
                        string error = envelope?.Errors?.Count > 0
                            ? string.Join("; ", envelope.Errors.Select(e => $"{e.Code}: {e.Message}"))
                            : $"HTTP {(int)response.StatusCode} {response.ReasonPhrase}";
                        throw new Exception($"Cloudflare API error: {error}");
                    }
                    return envelope.Result;
                }
            }
        }

        private sealed class CloudflareApiResponseLite<T>
        {
            [JsonPropertyName("success")]
            public bool Success { get; set; }

            [JsonPropertyName("result")]
            public T Result { get; set; }

            [JsonPropertyName("errors")]
            public List<CloudflareApiErrorLite> Errors { get; set; }
        }

        private sealed class CloudflareApiErrorLite
        {
            [JsonPropertyName("code")]
            public int Code { get; set; }

            [JsonPropertyName("message")]
            public string Message { get; set; }
        }
    }
}
