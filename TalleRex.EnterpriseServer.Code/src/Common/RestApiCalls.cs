/*
 * Sends JSON REST requests over one static HttpClient shared by all calls and returns the response
 * body as a JObject, or as T for one GET overload. Each request follows the same steps: send,
 * check the status in EnsureSuccessAsync, then deserialize. A non-success status becomes a
 * RestApiCallsException with ProtocolError, carrying the parsed error body and a summary built by
 * DescribeErrorResponse. A transport-level HttpRequestException is wrapped as a
 * RestApiCallsException with UnknownError and no body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Common
{
    public class RestApiCalls
    {
        /// <summary>
        /// Lives for the whole process. Headers are set on each HttpRequestMessage and not on the
        /// shared client, so concurrent calls with different credentials do not mix.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public static async Task<JObject> GetAsync(string authHeaderValue, string url)
        {
            // The value is sent as the Authorization header unchanged, so the caller must include
            // the scheme, for example "Bearer abc".
            var request = new HttpRequestMessage(HttpMethod.Get, url)
            {
                Headers = { { "Authorization", authHeaderValue } },
            };
            return await GetResponseAsync(request);
        }

        /// <summary>
        /// Each pair becomes its own request header, which suits APIs that need several headers or
        /// a key outside Authorization.
        /// </summary>
        public static async Task<JObject> GetAsync(List<KeyValuePair<string, string>> authHeaders, string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var pair in authHeaders)
            {
                request.Headers.Add(pair.Key, pair.Value);
            }

            return await GetResponseAsync(request);
        }

        /// <summary>
        /// Behaves like the list overload but deserializes the body straight into T instead of a
        /// JObject.
        /// </summary>
        public static async Task<T> GetAsync<T>(List<KeyValuePair<string, string>> authHeaders, string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var pair in authHeaders)
            {
                request.Headers.Add(pair.Key, pair.Value);
            }

            return await GetResponseAsync<T>(request);
        }

        private static async Task<JObject> GetResponseAsync(HttpRequestMessage request)
        {
            try
            {
                var response = await _httpClient.SendAsync(request);
                await EnsureSuccessAsync(response);
                return await ProcessResponse(response);
            }
            catch (HttpRequestException httpEx)
            {
                // Only HttpRequestException is translated here. The RestApiCallsException thrown
                // by EnsureSuccessAsync is a WebException, so it passes through this catch
                // unchanged, keeping its ProtocolError status and body.
                throw new RestApiCallsException(null, httpEx.Message, httpEx, WebExceptionStatus.UnknownError, null);
            }
        }

        private static async Task<T> GetResponseAsync<T>(HttpRequestMessage request)
        {
            try
            {
                var response = await _httpClient.SendAsync(request);
                await EnsureSuccessAsync(response);
                return await ProcessResponse<T>(response);
            }
            catch (HttpRequestException httpEx)
            {
                // Same translation as the JObject path; ErrorResponse is left null.
                throw new RestApiCallsException(null, httpEx.Message, httpEx, WebExceptionStatus.UnknownError, null);
            }
        }

        /// <summary>
        /// Throws <see cref="RestApiCallsException" /> with <see cref="WebExceptionStatus.ProtocolError" /> when the
        /// response status does not indicate success, including a readable summary of the error body.
        /// </summary>
        private static async Task EnsureSuccessAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            // The body is read as text once so it can serve both as JSON to parse and as the raw
            // fallback message.
            var content = response.Content == null
                ? null
                : await response.Content.ReadAsStringAsync();

            JObject body = null;
            try
            {
                // Blank bodies skip parsing. Plain text or a JSON array makes JObject.Parse throw
                // JsonReaderException, a JsonException subtype, which the catch swallows so body
                // stays null.
                body = string.IsNullOrWhiteSpace(content) ? null : JObject.Parse(content);
            }
            catch (JsonException)
            {
                // Error body is not JSON — keep the raw text in the message instead.
            }

            var message =
                $"Response status code does not indicate success: {(int)response.StatusCode} ({response.ReasonPhrase}).";
            // Uses the problem-details summary first and falls back to the trimmed raw text,
            // capped at 500 characters. Example: a 400 response with
            // {"title":"Invalid","errors":[{"field":"name","message":"required"}]} gives "Response
            // status code does not indicate success: 400 (Bad Request). Invalid (name: required)".
            var detail = DescribeErrorResponse(body) ?? Truncate(content?.Trim(), 500);
            if (!string.IsNullOrEmpty(detail))
            {
                message += $" {detail}";
            }

            // The parsed body, or null when it could not be parsed, is exposed as ErrorResponse so
            // callers can read fields beyond the message.
            throw new RestApiCallsException(body, message, null, WebExceptionStatus.ProtocolError, null);
        }

        /// <summary>
        /// Builds a readable summary from a RFC 7807 problem-details error body:
        /// "title: detail (field: message; field: message)". Returns null when the body
        /// carries nothing useful.
        /// </summary>
        public static string DescribeErrorResponse(JObject body)
        {
            if (body == null)
            {
                return null;
            }
            var title = body.Value<string>("title");
            var detail = body.Value<string>("detail");
            // Joins title and detail with ": " only when both are present; if only one is present
            // it is used alone, and if both are missing the summary is null.
            var summary = string.IsNullOrEmpty(title) ? detail : string.IsNullOrEmpty(detail) ? title : $"{title}: {detail}";

            // Each array item becomes one entry: an object gives "field: message", or just the
            // message when field is absent, and any other token gives its ToString text. With no
            // title or detail, the result is only the bracketed list, such as "(name: required;
            // age: too low)", because Trim removes the leading space.
            if (body["errors"] is JArray errors && errors.Count > 0)
            {
                var fieldErrors = new List<string>();
                foreach (var item in errors)
                {
                    if (item is JObject fieldError)
                    {
                        var field = fieldError.Value<string>("field");
                        var message = fieldError.Value<string>("message");
                        fieldErrors.Add(string.IsNullOrEmpty(field) ? message : $"{field}: {message}");
                    }
                    else
                    {
                        fieldErrors.Add(item.ToString());
                    }
                }
                summary = $"{summary} ({string.Join("; ", fieldErrors)})".Trim();
            }

            // Returns null rather than an empty string so the caller's ?? falls through to the raw
            // body text.
            return string.IsNullOrEmpty(summary) ? null : summary;
        }

        private static string Truncate(string text, int maxLength)
        {
            // Null, empty and short strings come back unchanged; a 600-character string becomes
            // its first 500 characters plus "...", 503 characters in all.
            return !string.IsNullOrEmpty(text) && text.Length > maxLength ? text.Substring(0, maxLength) + "..." : text;
        }

        private static async Task<JObject> ProcessResponse(HttpResponseMessage response)
        {
            // The body is parsed without checking its shape, and an empty body gives null rather
            // than an empty object.
            return JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync());
        }

        private static async Task<T> ProcessResponse<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Parses the body of a WebException's response as a JObject. If the response has no
        /// stream, the throw expression rethrows the original exception; if there is no response at
        /// all, the method returns null.
        /// </summary>
        private static JObject ProcessWebException(WebException webException)
        {
            if (webException.Response != null)
            {
                using var reader = new StreamReader(webException.Response.GetResponseStream() ?? throw webException);
                var content = reader.ReadToEnd();
                return JsonConvert.DeserializeObject<JObject>(content);
            }

            return null;
        }

        /// <summary>
        /// Makes a POST request to url
        /// </summary>
        /// <param name="authHeaderValue"></param>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<JObject> PostAsync(string authHeaderValue, string url, string content)
        {
            // POST and PUT both go through RequestWithMethodAsync and differ only in the HTTP
            // method name.
            return await RequestWithMethodAsync("POST", authHeaderValue, url, content);
        }

        /// <summary>
        /// Makes a PUT request to url
        /// </summary>
        /// <param name="authHeaderValue"></param>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<JObject> PutAsync(string authHeaderValue, string url, string content)
        {
            return await RequestWithMethodAsync("PUT", authHeaderValue, url, content);
        }

        private static async Task<JObject> RequestWithMethodAsync(string method, string authHeaderValue, string url,
            string content)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            request.Headers.Add("Authorization", authHeaderValue);
            // The body is always sent as UTF-8 application/json; StringContent throws
            // ArgumentNullException if content is null.
            request.Content = new StringContent(content, Encoding.UTF8, "application/json");
            try
            {
                var response = await _httpClient.SendAsync(request);
                await EnsureSuccessAsync(response);
                return await ProcessResponse(response);
            }
            catch (HttpRequestException httpEx)
            {
                throw new RestApiCallsException(null, httpEx.Message, httpEx, WebExceptionStatus.UnknownError, null);
            }
        }

        /// <summary>
        /// Makes a DELETE request to url
        /// </summary>
        /// <param name="authHeaderValue"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task<JObject> DeleteAsync(string authHeaderValue, string url)
        {
            // DELETE sends no body but still parses the response as JSON, so an empty response
            // body returns null.
            var request = new HttpRequestMessage(HttpMethod.Delete, url);
            request.Headers.Add("Authorization", authHeaderValue);
            try
            {
                var response = await _httpClient.SendAsync(request);
                await EnsureSuccessAsync(response);
                return await ProcessResponse(response);
            }
            catch (HttpRequestException httpEx)
            {
                throw new RestApiCallsException(null, httpEx.Message, httpEx, WebExceptionStatus.UnknownError, null);
            }
        }
    }
}
