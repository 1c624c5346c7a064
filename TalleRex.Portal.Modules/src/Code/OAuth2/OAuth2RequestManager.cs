/*
 * Sends form-encoded POST requests to an OAuth2 server and turns the JSON reply into a typed
 * object or an OAuth2Exception. Post builds a fresh HttpClient through InitRestClient and blocks
 * until the response arrives. On a non-success status it passes the response to
 * HandleErrorResponse, which always throws, so T is deserialized only from successful replies.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;

namespace TalleRex.Portal.Code.OAuth2
{
    public class OAuth2RequestManager
    {
        private readonly Uri _baseUrl;

        public OAuth2RequestManager(Uri baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Relative request URIs resolve against _baseUrl. The Accept header comes from
        /// contentType, and each entry in headerParameters becomes a default header; null means no
        /// extra headers.
        /// </summary>
        protected void InitRestClient(string contentType, RequestParameters headerParameters, HttpClient client)
        {           
            client.BaseAddress = _baseUrl;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
            if (headerParameters != null)
            {
                foreach (var parameter in headerParameters)
                {
                    client.DefaultRequestHeaders.Add(parameter.Key, parameter.Value);
                }
            }
        }

        public T Post<T>(string uriRequest, string contentType, RequestParameters headerParameters, FormUrlEncodedContent encodedContent)
        {
            using (var client = new HttpClient())
            {
                InitRestClient(contentType, headerParameters, client);
                // Blocks on Result, so the request runs synchronously on the caller's thread.
                var response = client.PostAsync(uriRequest, encodedContent).Result;

                if (!response.IsSuccessStatusCode)
                {
                    HandleErrorResponse(response);
                }

                return response.Content.ReadAsAsync<T>().Result;
            }
        }

        protected void HandleErrorResponse(HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;
            OAuth2ErrorResult errorResult = null;
            try
            {
                // A body that cannot be read as OAuth2ErrorResult is ignored here and handled by
                // the fallback below.
                errorResult = response.Content.ReadAsAsync<OAuth2ErrorResult>().Result;
            }
            catch (Exception)
            {
            }

            if (errorResult == null)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                // Example: a 400 reply with the plain body "x" throws with code 400, error
                // "BadRequest" and description "400 BadRequest x".
                throw new OAuth2Exception((int)statusCode, $"{statusCode}", $"{(int)statusCode} {statusCode} {content}");
            }

            throw new OAuth2Exception((int)statusCode, errorResult?.Error, errorResult?.ErrorDescription);
        }
    }
}
