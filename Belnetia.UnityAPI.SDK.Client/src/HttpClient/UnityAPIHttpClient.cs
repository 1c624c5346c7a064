/*
 * Sends requests through one HttpClient whose base address, JSON Accept header and user agent are
 * fixed at construction, and turns each reply into a typed response model or an exception. Every
 * verb method follows the same path: log the request, build an HttpRequestMessage, add a Bearer
 * Authorization header when a token is given, and send it. A 2xx reply then goes to
 * HandleSuccessResponseAsync and any other reply to HandleFailedResponseAsync, which throws on
 * both of its branches. Request bodies are written with LitJson or as form fields; reply bodies
 * are read with Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Logging;
using ThirdParty.Json.LitJson;
using System.Net;

namespace Belnetia.UnityAPI.SDK.Client.HttpClient
{
    internal class UnityAPIHttpClient : IUnityAPIHttpClient
    {
        private string _baseUri;
        private string _userAgentString;
        /// <summary>
        /// One HttpClient lives as long as this object and serves every request, so the headers set
        /// on its DefaultRequestHeaders apply to each call.
        /// </summary>
        private System.Net.Http.HttpClient _httpClient = null;

        internal UnityAPIHttpClient(string baseUri, string userAgentString)
        {
            _baseUri = baseUri;
            _userAgentString = userAgentString;
            // InitializeHttpClient reads _baseUri and _userAgentString, so both fields must be
            // assigned before this call; a null, relative or malformed base URI makes this
            // constructor throw.
            _httpClient = InitializeHttpClient();
        }

        
        #region DELETE
        public async Task<TResponse> DeleteAsync<TResponse>(string uri, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new()
        {
            // Only the uri is logged, since DELETE sends no body.
            UnityAPISDKEventSource.Log.UnityHttpClient_Request(uri);
            var request = new HttpRequestMessage(HttpMethod.Delete, uri);

            if (token != null)
            {
                // Produces a header of the form "Authorization: Bearer abc123"; a null token sends
                // the request without one.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer",token);
            }

            // The using disposes the response after the handlers have read its body, including
            // when HandleFailedResponseAsync throws.
            using (HttpResponseMessage response = await _httpClient.SendAsync(request, cancellationToken))
            { 
                if(response.IsSuccessStatusCode)
                {
                    return await HandleSuccessResponseAsync<TResponse>(uri, response);
                }
                else
                {
                    await HandleFailedResponseAsync(uri, response);
                }
            }
            
            // HandleFailedResponseAsync throws on both its branches, so callers see that handler's
            // exception rather than this one; the line ends the method's last path.
            throw new Exception("UnityHttpClientAsync: DeleteAsync: An unknown exception occured.");
        }
        #endregion DELETE

        #region GET
        public async Task<TResponse> GetAsync<TResponse>(string uri, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new()
        {
            UnityAPISDKEventSource.Log.UnityHttpClient_Request(uri);
            // A relative uri such as "api/health/ping" is resolved against the HttpClient's
            // BaseAddress; an absolute uri is sent as given.
            var request = new HttpRequestMessage(HttpMethod.Get, uri);

            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            // Cancellation, or the HttpClient's own timeout, surfaces from SendAsync as a
            // TaskCanceledException, and a network failure as an HttpRequestException; neither
            // reaches the handlers below.
            HttpResponseMessage response = await _httpClient.SendAsync(request, cancellationToken);
            // IsSuccessStatusCode is true only for 200 to 299, so 1xx and 3xx codes that arrive
            // here are handled as failures.
            if (response.IsSuccessStatusCode)
            {
                return await HandleSuccessResponseAsync<TResponse>(uri, response);
            }
            else
            {
                await HandleFailedResponseAsync(uri, response);
            }

            throw new Exception("UnityHttpClientAsync: GetAsync: An unknown exception occured.");
        }
        #endregion GET

        #region POST
        public async Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest request, string token = null, bool urlEncode = false, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new()
        {
            // The model is serialized with LitJson for the log separately from the body built
            // below, and it is logged as JSON even when urlEncode sends it as form fields.
            LogRequestWithModel(uri, request);
            var httpMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            if (token != null)
            {
                httpMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            if (urlEncode)
            {
                // Form encoding sends only the string and string[] properties declared on the
                // request's runtime type; properties of any other type are dropped.
                httpMessage.Content = new FormUrlEncodedContent(GetComplexType(request));
            }
            else
            {
                httpMessage.Content = GetJsonHttpContent(request);
            }

            HttpResponseMessage response = await _httpClient.SendAsync(httpMessage, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return await HandleSuccessResponseAsync<TResponse>(uri, response);
            }
            else
            {
                await HandleFailedResponseAsync(uri, response);
            }

            throw new Exception("UnityHttpClientAsync: PostAsync: An unknown exception occured.");
        }

        /// <summary>
        /// As with the other verbs, a non-null token is attached as a Bearer Authorization header.
        /// </summary>
        public async Task<TResponse> PostContentAsync<TResponse>(string uri, HttpContent content, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new()
        {
            UnityAPISDKEventSource.Log.UnityHttpClient_Request(uri);
            // The caller supplies a prepared HttpContent, so nothing is serialized or logged from
            // a model here; only the uri is logged.
            var httpMessage = new HttpRequestMessage(HttpMethod.Post, uri) { Content = content };
            if (token != null)
            {
                httpMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            var response = await _httpClient.SendAsync(httpMessage, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                return await HandleSuccessResponseAsync<TResponse>(uri, response);
            }
            else
            {
                await HandleFailedResponseAsync(uri, response);
            }
            
            throw new Exception("UnityHttpClientAsync: PostContentAsync: An unknown exception occured.");
        }
        #endregion POST

        #region PUT
        public async Task<TResponse> PutAsync<TRequest, TResponse>(string uri, TRequest request, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new()
        {
            LogRequestWithModel(uri, request);
            var httpMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            if (token != null)
            {
                httpMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            
            // PUT always sends a JSON body and has no form-encoding option.
            httpMessage.Content = GetJsonHttpContent(request);

            HttpResponseMessage response = await _httpClient.SendAsync(httpMessage, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return await HandleSuccessResponseAsync<TResponse>(uri, response);
            }
            else
            {
                await HandleFailedResponseAsync(uri, response);
            }

            throw new Exception("UnityHttpClientAsync: PutAsync: An unknown exception occured.");
        }
        #endregion PUT

        #region Utility Methods

        /// <summary>
        /// Gets complextype from the request.
        /// Common complex types are:
        /// 1. string[]
        /// 2. string
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>Form URL encoded complex Type</returns>
        private IEnumerable<KeyValuePair<string, string>> GetComplexType(object request)
        {
            // DeclaredProperties lists only the properties declared on the runtime type itself,
            // public or not, so inherited properties are not sent; a null request throws
            // NullReferenceException here.
            IEnumerable<PropertyInfo> properties = request.GetType().GetTypeInfo().DeclaredProperties;
            var formInput = new List<KeyValuePair<string, string>>();

            foreach (PropertyInfo pi in properties)
            {
                try
                {
                    if (pi.PropertyType == typeof(string[]))
                    {
                        // Joins the array with single spaces: {"read", "write"} builds " read",
                        // then " read write", and Trim gives "read write". A null array yields an
                        // empty string, and every element must be non-null because each is read
                        // through ToString.
                        string[] value = (string[])pi.GetValue(request);
                        string tempValue = string.Empty;

                        foreach (string v in value ?? new string[0])
                            tempValue = tempValue + " " + v.ToString();

                        formInput.Add(
                            new KeyValuePair<string, string>(
                                pi.Name,
                                tempValue.Trim()));
                    }
                    else if (pi.PropertyType == typeof(string))
                    {
                        // A null string property is added as a pair with a null value.
                        formInput.Add(
                            new KeyValuePair<string, string>(
                                pi.Name,
                                (string) pi.GetValue( request) ) );
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return formInput;
        }

        /// <summary>
        /// Initialize the http client.
        /// </summary>
        /// <returns>InitializeHttpClient.</returns>
        private System.Net.Http.HttpClient InitializeHttpClient()
        {
            var httpClient = new System.Net.Http.HttpClient()
            {
                BaseAddress = new Uri(_baseUri),
                DefaultRequestHeaders =
            {
                Accept = { new MediaTypeWithQualityHeaderValue("application/json") }
            }
            };

            // add agent string
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(_userAgentString);

            // Sets the connection lease time for the base address's service point to the DNS
            // refresh interval, so pooled connections to that host are closed after that period
            // and a new connection looks the host up again.
            System.Net.ServicePointManager.FindServicePoint(httpClient.BaseAddress).ConnectionLeaseTimeout = System.Net.ServicePointManager.DnsRefreshTimeout;

            return httpClient;
        }

        /// <summary>
        /// Serializes the model with LitJson and sends it with the content type "application/json;
        /// charset=utf-8".
        /// </summary>
        private HttpContent GetJsonHttpContent(object request) =>
            new StringContent(
                content: JsonMapper.ToJson(request), 
                encoding: Encoding.UTF8, 
                mediaType: "application/json");

        /// <summary>
        /// Decides whether an error body reports an expired token; a body that LitJson cannot parse
        /// counts as not expired, so the caller falls back to a general UnityAPIErrorException.
        /// </summary>
        private bool IsTokenExpiredException(string responseString)
        {
            UnityAPIErrorResponse errorResponse = null;

            try
            {
                errorResponse = JsonMapper.ToObject<UnityAPIErrorResponse>(responseString);
            }
            catch (Exception)
            {
                return false; // Don't want to throw an error here.
            }
            
            // Both tests must pass: Error equals "invalid_token" ignoring case, and
            // Error_Description contains "expired token" in any case. For example, Error
            // "INVALID_TOKEN" with the description "Expired token supplied" returns true; the same
            // Error with "token revoked" returns false.
            if( string.Compare(errorResponse.Error, "invalid_token", true) == 0 &&
                errorResponse.Error_Description.IndexOf("expired token", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return true;
            }

            return false;
        }

        private async Task HandleFailedResponseAsync(string uri, HttpResponseMessage response)
        {
            var statusCode = (int)response.StatusCode;
            var content = await response.Content.ReadAsStringAsync();

            // Codes below 500, such as 400 or 401, are logged as client errors and checked for an
            // expired token; 500 and above are logged as service errors and skip that check.
            if(statusCode < 500)
            {
                UnityAPISDKEventSource.Log.UnityHttpClient_ClientErrorResponse(uri, statusCode, content);
                if (IsTokenExpiredException(content))
                {
                    throw new UnityAPISDKTokenExpiredException();
                }
                // The body is passed twice, once as the message and once as the content, together
                // with the numeric status code.
                throw new UnityAPIErrorException(content, statusCode, content);
            }
            else
            {
                UnityAPISDKEventSource.Log.UnityHttpClient_ServiceErrorResponse(uri, statusCode, content);
                throw new UnityAPIErrorException(content, statusCode, content);
            }
        }

        private async Task<TResponse> HandleSuccessResponseAsync<TResponse>(string uri, HttpResponseMessage response)
            where TResponse : UnityAPIResponse, new()
        {
            var content = await response.Content.ReadAsStringAsync();

            UnityAPISDKEventSource.Log.UnityHttpClient_SuccessResponse(uri);
            UnityAPISDKEventSource.Log.HttpResponseSuccessVerbose(uri, content);
            // An empty, whitespace-only or literal "" body yields a default model rather than a
            // parse error, so bodiless replies such as a ping still return an object. Json.NET
            // reads the models' IEnumerable<T> lists, which LitJson cannot fill.
            TResponse responseModel = string.IsNullOrWhiteSpace(content) || content.Equals("\"\"")
                ? new TResponse()
                : Newtonsoft.Json.JsonConvert.DeserializeObject<TResponse>(content);

            // Replaces any ResponseMetadata that came from the body, so the status code always
            // reflects the actual HTTP reply.
            responseModel.ResponseMetadata = new UnityAPIResponseMetadata
            {
                StatusCode = (int)response.StatusCode
            };

            // Only the first X-WRRequestId value is kept; when the header is absent, this method
            // leaves RequestId unset.
            if (response.Headers.TryGetValues("X-WRRequestId", out IEnumerable<string> requestHeaders))
            {
                responseModel.ResponseMetadata.RequestId = requestHeaders?.FirstOrDefault() ?? string.Empty;
            }

            return responseModel;
        }

        private void LogRequestWithModel<TRequest>(string uri, TRequest model)
        {
            // The model is turned into JSON on every call, before the event source is reached, and
            // then shortened by the event source's TruncateString before it is logged.
            UnityAPISDKEventSource.Log.UnityHttpClient_RequestWithModel(uri, TruncateString(JsonMapper.ToJson(model)));
        }

        private string TruncateString(string value)
        {
            return UnityAPISDKEventSource.TruncateString(value);
        }

        #endregion
    }
}
