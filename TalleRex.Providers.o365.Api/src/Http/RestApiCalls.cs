/*
 * Sends JSON requests through the single shared HttpClient and turns the replies into typed
 * objects with Newtonsoft.Json. GetAsync, PostAsync, PatchAsync, PutAsync and the generic
 * DeleteAsync each send their verb and pass the response, the url and an operation label to
 * ProcessResultAsync. ProcessResultAsync first lets ProcessStatusCode check the status for that
 * label and then deserializes the body. The non-generic DeleteAsync runs only the status check.
 * Request bodies are built by GetContentStr as indented JSON in UTF-8 string content, and a
 * rejected status throws HttpRequestException carrying the verb, the url and the raw error body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Http
{
    /// <summary>
    /// Holds one HttpClient with bearer and Accept headers fixed at construction. A new token needs
    /// a new instance.
    /// </summary>
    public class RestApiCalls
    {
        /// <summary>
        /// These values are the labels that ProcessStatusCode switches on and the verb printed in
        /// error messages, and Patch also builds the HttpMethod for PATCH requests, so each must
        /// stay equal to its HTTP method name.
        /// </summary>
        private const string Put = "PUT";
        private const string Delete = "DELETE";
        private const string Patch = "PATCH";
        private const string Post = "POST";
        private const string Get = "GET";

        /// <summary>
        /// No BaseAddress is ever set on this client, so every url passed in must be absolute, and
        /// the BaseAddress part of each error message prints as empty.
        /// </summary>
        private readonly HttpClient _httpClient;

        public RestApiCalls(string authToken)
        {
            _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);
            _httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
        }

        public async Task<T> GetAsync<T>(string requestUri)
        {
            var response = await _httpClient.GetAsync(requestUri).ConfigureAwait(false);

            // GET falls to the 200-only check in ProcessStatusCode, so a 204 or 201 reply to a GET
            // throws instead of returning a value.
            return await ProcessResultAsync<T>(requestUri, response, Get).ConfigureAwait(false);
        }
        /// <summary>
        /// The status is checked before the body is read, so an error reply is never deserialized
        /// as T.
        /// </summary>
        private async Task<T> ProcessResultAsync<T>(string url, HttpResponseMessage response, string operation)
        {
            ProcessStatusCode(url, response, operation);

            return await ProcessResponseAsync<T>(response).ConfigureAwait(false);
        }
        public async Task<T> PostAsync<T>(string url, object content)
        {
            var contentStr = GetContentStr(content);

            // The body goes out as StringContent with an explicit UTF-8 encoding and the
            // application/json media type, built from the already serialized string.
            var response = await _httpClient.PostAsync(url, new StringContent(contentStr, Encoding.UTF8, "application/json")).ConfigureAwait(false);

            return await ProcessResultAsync<T>(url, response, Post).ConfigureAwait(false);
        }
        public async Task<T> PatchAsync<T>(string url, object content)
        {
            var contentStr = GetContentStr(content);
            // PATCH is sent through a hand-built HttpRequestMessage and SendAsync, with the same
            // kind of JSON string content that PostAsync and PutAsync use.
            var method = new HttpMethod(Patch);

            HttpRequestMessage request = new HttpRequestMessage(method, url)
            {
                Content = new StringContent(contentStr, Encoding.UTF8, "application/json")
            };

            var response = await _httpClient.SendAsync(request).ConfigureAwait(false);

            return await ProcessResultAsync<T>(url, response, Patch).ConfigureAwait(false);
        }

        public async Task<T> PutAsync<T>(string url, object content)
        {
            var contentStr = GetContentStr(content);
            var response = await _httpClient.PutAsync(url, new StringContent(contentStr, Encoding.UTF8, "application/json")).ConfigureAwait(false);

            return await ProcessResultAsync<T>(url, response, Put).ConfigureAwait(false);
        }
        private static string GetContentStr(object content)
        {
            // Null content is serialized as the JSON string "", not as an empty body.
            return JsonConvert.SerializeObject(content ?? "", Formatting.Indented);
        }

        /// <summary>
        /// Goes through ProcessResultAsync, so on an accepted 204 the empty body is still handed to
        /// the deserializer.
        /// </summary>
        public async Task<T> DeleteAsync<T>(string url) where T : class
        {
            var response = await _httpClient.DeleteAsync(url).ConfigureAwait(false);
            
            return await ProcessResultAsync<T>(url, response, Delete).ConfigureAwait(false);
        }

        /// <summary>
        /// Only checks the status and never reads the body, for callers that expect no result.
        /// </summary>
        public async Task DeleteAsync(string url)
        {
            var response = await _httpClient.DeleteAsync(url).ConfigureAwait(false);

            ProcessStatusCode(url, response, Delete);
        }

        /// <summary>
        /// Accepted statuses differ by method. PATCH accepts any 2xx. DELETE accepts 200, 202 and
        /// 204. PUT and POST accept 200, 201 and 204. GET and any other operation accept only 200.
        /// </summary>
        private void ProcessStatusCode(string url, HttpResponseMessage response, string operation)
        {
            // A null label skips the switch and falls through to the 200-only check below.
            if (operation != null)
                switch (operation)
                {
                    case Patch:
                        // Any code from 200 to 299 passes for PATCH, so 206 is accepted here
                        // although it would throw for PUT or POST.
                        if ((int)response.StatusCode < 200 || (int)response.StatusCode > 299)
                        {
                            // .Result blocks here. Inner awaits use ConfigureAwait(false), which
                            // avoids waiting on a captured context.
                            var errorContent = ProcessErrorResponseAsync(response).Result;
                            throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with " +
                                                           $"StatusCode={response.StatusCode}. {errorContent}");
                        }
                        return;
                    case Delete:
                        // For example, a DELETE that answers 404 reads the error body and throws
                        // with StatusCode=NotFound followed by that text.
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent && response.StatusCode != HttpStatusCode.Accepted)
                        {
                            var errorContent = ProcessErrorResponseAsync(response).Result;
                            throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with " +
                                                           $"StatusCode={response.StatusCode}. {errorContent}");
                        }
                        return;
                    case Put:
                    case Post:
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent && response.StatusCode != HttpStatusCode.Created)
                        {
                            var errorContent = ProcessErrorResponseAsync(response).Result;
                            throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with " +
                                                           $"StatusCode={response.StatusCode}. {errorContent}");
                        }
                        return;
                }

            // Reached for GET and for any label the switch does not match, since each matched case
            // returns or throws first.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                var errorContent = ProcessErrorResponseAsync(response).Result;
                throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with not OK(200) " +
                              $"StatusCode={response.StatusCode}. {errorContent}");
            }
        }

        /// <summary>
        /// The whole body is read as a string before JsonConvert.DeserializeObject turns it into T,
        /// so a body that does not fit T throws a JSON error here.
        /// </summary>
        private static async Task<T> ProcessResponseAsync<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(
                await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }
        /// <summary>
        /// The error body is returned as raw text without parsing, so the exception message shows
        /// exactly what the server sent.
        /// </summary>
        private static async Task<string> ProcessErrorResponseAsync(HttpResponseMessage response)
        {
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
