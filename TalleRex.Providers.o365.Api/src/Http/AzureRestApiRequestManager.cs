/*
 * A RestRequestManager for Azure management requests that turns failed replies into
 * AzureRestApiException. It also adds HEAD and status-only GET checks, a typed and an untyped PUT,
 * and DELETE. Each method creates its own HttpClient, points it at the stored base URI, copies in
 * the given headers, and calls HandleErrorResponse on non-success replies for PUT and DELETE.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;

namespace TalleRex.Providers.o365.Api.Http
{
    public class AzureRestApiRequestManager : RestRequestManager
    {
        /// <summary>
        /// The default root address, used by the parameterless constructor.
        /// </summary>
        public const string BaseUrl = "https://management.azure.com/";

        /// <summary>
        /// A copy of the base URI kept here, because InitRestClient below must set it on each new
        /// HttpClient.
        /// </summary>
        private readonly Uri _baseUri;

        public AzureRestApiRequestManager(Uri baseUrl) : base(baseUrl)
        {
            _baseUri = baseUrl;
        }

        /// <summary>
        /// Chains to the Uri constructor, which already sets _baseUri; this constructor then sets
        /// it again to an equal value.
        /// </summary>
        public AzureRestApiRequestManager() : this(new Uri(BaseUrl))
        {
            _baseUri = new Uri(BaseUrl);
        }

        /// <summary>
        /// Always throws. It first tries to read the typed error body, and any failure while
        /// reading is swallowed, leaving errorResult null.
        /// </summary>
        protected override void HandleErrorResponse(HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;

            AzureRestApiErrorResult errorResult = null;

            try
            {
                // Task.Run(...).Result blocks until the body is read, because this override is
                // synchronous.
                errorResult = Task.Run(async () => await response.Content.ReadAsAsync<AzureRestApiErrorResult>()).Result;
            }
            catch (Exception)
            {
            }

            if (errorResult == null)
            {
                // When the body is not a typed error, the raw text is used, for example "404
                // NotFound {body}".
                var content = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;

                throw new AzureRestApiException((int)statusCode, statusCode.ToString(),
                    $"{(int)statusCode} {statusCode} {content}");
            }

            // When the body has no Error part, the message falls back to the status, for example
            // "409 Conflict".
            throw new AzureRestApiException((int)statusCode, errorResult.Error?.Code,
                errorResult.Error?.Message ?? $"{(int)statusCode} {statusCode}");
        }

        /// <summary>
        /// Returns whatever status the server sends, without calling HandleErrorResponse, so
        /// callers must check success themselves.
        /// </summary>
        public async Task<HttpStatusCode> Head(string uriRequest, HeaderParameters headerParameters)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(headerParameters, client);
   
                var request = new HttpRequestMessage(HttpMethod.Head, uriRequest);

                var response = await client.SendAsync(request);

                return response.StatusCode;
            }
        }

        public async Task<HttpStatusCode> GetStatusCode(string uriRequest, HeaderParameters headerParameters)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(headerParameters, client);
                
                // ResponseHeadersRead lets the call return once the headers arrive; the body is
                // never read.
                var result = await client.GetAsync(uriRequest, HttpCompletionOption.ResponseHeadersRead);

                return result.StatusCode;
            }
        }

        public async Task<T> Put<T>(string uriRequest, string contentType, HeaderParameters headerParameters,
            object bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PutAsJsonAsync(uriRequest, bodyObject);

                // Since HandleErrorResponse always throws here, ReadAsAsync runs only for
                // successful replies.
                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }

        /// <summary>
        /// Returns the response itself, leaving callers to read its content.
        /// </summary>
        public async Task<HttpResponseMessage> Delete(string uriRequest, HeaderParameters headerParameters) 
        {
            using (var client = new HttpClient())
            {
                InitRestClient(headerParameters, client);

                var encodedContent = await client.DeleteAsync(uriRequest);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return encodedContent;
            }
        }

        public async Task<HttpResponseMessage> Put(string uriRequest, string contentType,
            HeaderParameters headerParameters, object bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PutAsJsonAsync(uriRequest, bodyObject);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return encodedContent;
            }
        }

        /// <summary>
        /// Headers are optional here, and a null collection just skips the loop. Because each call
        /// uses a new HttpClient, default headers never carry over between requests.
        /// </summary>
        private void InitRestClient(HeaderParameters headerParameters, HttpClient client)
        {
            client.BaseAddress = _baseUri;

            if (headerParameters != null)
            {
                foreach (var param in headerParameters)
                {
                    client.DefaultRequestHeaders.Add(param.Key, param.Value);
                }
            }
        }
    }
}
