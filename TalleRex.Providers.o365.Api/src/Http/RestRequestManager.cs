/*
 * Gives service clients a shared set of typed HTTP verbs. Each verb creates its own HttpClient,
 * lets InitRestClient set the base address, the Accept header and any extra headers, and sends the
 * request. A non-success reply goes to the subclass's HandleErrorResponse before the body is read
 * as T. Most replies are read with ReadAsAsync, while one Post overload reads them through
 * DataContractJsonSerializer. InitRestClient is protected so subclasses can build their own verbs
 * on the same setup.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Microsoft.Exchange.ServiceStatus.TenantCommunications.Data;
using TalleRex.Providers.o365.Api.Extensions;

namespace TalleRex.Providers.o365.Api.Http
{
    /// <summary>
    /// Base for service clients. Each call uses its own HttpClient, and non-success replies go to
    /// HandleErrorResponse, which subclasses implement.
    /// </summary>
    public abstract class RestRequestManager
    {
        /// <summary>
        /// Set once by the constructor and applied to every new client, which lets uriRequest be
        /// relative to it.
        /// </summary>
        private readonly Uri _baseUrl;

        /// <summary>
        /// Implementations are expected to throw. If one returns, the caller goes on to read the
        /// error body as T.
        /// </summary>
        protected abstract void HandleErrorResponse(HttpResponseMessage response);

        protected RestRequestManager(Uri baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// The body and the reply share the type T, so this fits endpoints that echo back the
        /// resource they were sent.
        /// </summary>
        public async Task<T> Put<T>(string uriRequest, string contentType, HeaderParameters headerParameters, T bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PutAsJsonAsync(uriRequest, bodyObject);

                // The status is checked before the body is read, so an error reply reaches
                // HandleErrorResponse while its content is still unread, and the using block
                // disposes the client if that method throws.
                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }
        /// <summary>
        /// Follows the same send, check and read steps as Put, with PatchAsJsonAsync sending the
        /// JSON body.
        /// </summary>
        public async Task<T> Patch<T>(string uriRequest, string contentType, HeaderParameters headerParameters, T bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PatchAsJsonAsync(uriRequest, bodyObject);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }

        /// <summary>
        /// The reply is read as the same type T as the body that was sent.
        /// </summary>
        public async Task<T> Post<T>(string uriRequest, string contentType, HeaderParameters headerParameters, T bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PostAsJsonAsync(uriRequest, bodyObject);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }

        /// <summary>
        /// The parameter order differs from the other Post overloads so the two can coexist. The
        /// reply is read with DataContractJsonSerializer, with Incident registered as a known type
        /// for polymorphic members.
        /// </summary>
        public async Task<T> Post<T>(string uriRequest, HeaderParameters headerParameters, string contentType, object bodyObject)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.PostAsJsonAsync(uriRequest, bodyObject);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                // A new serializer is built on every call, with typeof(T) as the root type.
                var jsonSer = new DataContractJsonSerializer(typeof(T), new []{typeof(Incident)});

                // The response stream is passed straight to ReadObject, without going through
                // ReadAsAsync, and its result is cast back to T.
                return (T)jsonSer.ReadObject(await encodedContent.Content.ReadAsStreamAsync());
            }
        }

        /// <summary>
        /// The form body's own content type is sent, while contentType only sets Accept.
        /// </summary>
        public async Task<T> Post<T>(string uriRequest, string contentType, HeaderParameters headerParameters, FormUrlEncodedContent encodedContent)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var response = await client.PostAsync(uriRequest, encodedContent);

                if (!response.IsSuccessStatusCode)
                {
                    HandleErrorResponse(response);
                }

                return await response.Content.ReadAsAsync<T>();
            }
        }
        /// <summary>
        /// No body is sent, and a success reply is read as T with ReadAsAsync.
        /// </summary>
        public async Task<T> Get<T>(string uriRequest, string contentType, HeaderParameters headerParameters)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);

                var encodedContent = await client.GetAsync(uriRequest);

                if (!encodedContent.IsSuccessStatusCode)
                {
                    HandleErrorResponse(encodedContent);
                }

                return await encodedContent.Content.ReadAsAsync<T>();
            }
        }

        protected void InitRestClient(string contentType, HeaderParameters headerParameters, HttpClient client)
        {
            client.BaseAddress = _baseUrl;
            // The MediaTypeWithQualityHeaderValue constructor rejects a null, empty or malformed
            // contentType by throwing, so such a value fails before any request is sent.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));

            // Null headers are allowed, and only the base address and Accept header are set.
            if (headerParameters == null)
            {
                return;
            }

            foreach (var param in headerParameters)
            {
                // Headers are added to the client's defaults without validation, so a name that
                // .NET keeps for content, such as Content-Type, throws here.
                client.DefaultRequestHeaders.Add(param.Key, param.Value);
            }
        }
    }
}
