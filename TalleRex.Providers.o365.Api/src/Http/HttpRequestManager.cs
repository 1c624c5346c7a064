/*
 * A generic JSON HTTP client. Each PUT, POST or GET creates its own HttpClient and configures it
 * through InitRestClient. It then calls EnsureSuccessStatusCode, so any non-success status throws
 * HttpRequestException, and deserializes the reply body into T.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Http
{
    public class HttpRequestManager
    {
        private readonly Uri _baseUrl;

        public HttpRequestManager(Uri baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// The same type T serves as both the JSON request body and the expected reply.
        /// </summary>
        public async Task<T> Put<T>(string uriRequest, string contentType, HeaderParameters headerParameters, T bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PutAsJsonAsync(uriRequest, bodyObject);

                encodedContent.EnsureSuccessStatusCode();

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }
        public async Task<T> Post<T>(string uriRequest, string contentType, HeaderParameters headerParameters, T bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PostAsJsonAsync(uriRequest, bodyObject);

                encodedContent.EnsureSuccessStatusCode();

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }
        /// <summary>
        /// Here contentType only sets Accept; the request's own Content-Type comes from the
        /// FormUrlEncodedContent.
        /// </summary>
        public async Task<T> Post<T>(string uriRequest, string contentType, HeaderParameters headerParameters, FormUrlEncodedContent encodedContent)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var response = await client.PostAsync(uriRequest, encodedContent);

                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsAsync<T>();
            }
        }
        public async Task<T> Get<T>(string uriRequest, string contentType, HeaderParameters headerParameters)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.GetAsync(uriRequest);

                encodedContent.EnsureSuccessStatusCode();

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }

        /// <summary>
        /// Unlike the Azure manager's overload, headerParameters must not be null here, because the
        /// loop enumerates it without a check.
        /// </summary>
        private void InitRestClient(string contentType, HeaderParameters headerParameters, HttpClient client)
        {
            client.BaseAddress = _baseUrl;
            // contentType becomes the Accept header, naming the reply format, not the Content-Type
            // of the request.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
            foreach (var param in headerParameters)
            {
                client.DefaultRequestHeaders.Add(param.Key, param.Value);
            }
        }
    }
}
