using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Serialization;

namespace TalleRex.Base.BaseProxy.Base
{
    /// <summary>
    /// Base of the REST proxies: each call sends JSON to an address of <see cref="EnviromentHelper"/>
    /// with the configured credentials (Basic user:password) and, for a managed server, its settings,
    /// and reads back a JSON result. Failures come back as an unsuccessful <see cref="ApiResponse"/>;
    /// nothing is thrown for them.
    /// </summary>
    public class ServiceProxy
    {
        /// <summary>
        /// The header carrying <see cref="Settings"/>: the "Key=Value" lines as a JSON array, in Base64 (UTF-8).
        /// </summary>
        public const string SettingsHeader = "X-TalleRex-Settings";

        /// <summary>
        /// The enterprise server's JSON settings: tables as XML with schema, "$type" for values of a
        /// derived type, resolved among the project's own types only.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            Converters = { new DataTableJsonConverter() },
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new KnownTypesSerializationBinder()
        };

        private static readonly HttpClient SharedHttpClient = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public ApiEnviromentHelper EnviromentHelper { get; set; } = new ApiEnviromentHelper();

        /// <summary>
        /// A client from the host's factory; when null a shared client is used.
        /// </summary>
        public HttpClient ExternalHttpClient { get; set; }

        public IServiceProxyConfiguration Configuration { get; private set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public TimeSpan Timeout { get; set; } = ServerProxyConfigurator.DefaultTimeout;

        /// <summary>
        /// The managed server and provider settings sent with each call ("Key=Value" lines).
        /// </summary>
        public string[] Settings { get; set; }

        /// <summary>
        /// Takes the configuration and lets it configure this proxy; null leaves the proxy as it is.
        /// </summary>
        public void Configure(IServiceProxyConfiguration configuration)
        {
            Configuration = configuration;
            configuration?.Configure(this);
        }

        public static T New<T>(IServiceProxyConfiguration configuration) where T : ServiceProxy
        {
            var proxy = Activator.CreateInstance<T>();
            proxy.Configure(configuration);
            return proxy;
        }

        protected Task<ApiResponse> SendGetRequestAsync(Uri uri)
            => SendAsync(HttpMethod.Get, uri, null, false);

        protected Task<ApiResponse<T>> SendGetRequestAsync<T>(Uri uri)
            => SendAsync<T>(HttpMethod.Get, uri, null, false);

        protected Task<ApiResponse> SendDeleteRequestAsync(Uri uri)
            => SendAsync(HttpMethod.Delete, uri, null, false);

        protected Task<ApiResponse<T>> SendDeleteRequestAsync<T>(Uri uri)
            => SendAsync<T>(HttpMethod.Delete, uri, null, false);

        protected Task<ApiResponse> SendPostRequestAsync(Uri uri, object data, bool appendApiKey = false,
            CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Post, uri, data, true, cancellationToken);

        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult>(Uri uri, object body, bool appendApiKey = false,
            CancellationToken cancellationToken = default, bool withCredentials = false, bool needAuthentication = false,
            bool useJsonSerialization = true, bool throwIfFailed = false, bool RunTransaction = false)
            => PostAsync<TResult>(uri, body, useJsonSerialization, throwIfFailed, cancellationToken);

        /// <summary>
        /// Posts <paramref name="data"/> (as JSON unless <paramref name="useJsonSerialization"/> is
        /// false, then as text) and, with <paramref name="throwIfFailed"/>, throws
        /// <see cref="ApiResponse.GetException"/> for a failure instead of returning it. The
        /// configured credentials go with every request, so <paramref name="appendApiKey"/>,
        /// <paramref name="withCredentials"/> and <paramref name="needAuthentication"/>, by which the
        /// callers say so, change nothing; nor does <paramref name="RunTransaction"/>, which no
        /// server reads.
        /// </summary>
        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult, TBody>(Uri uri, TBody data, bool appendApiKey = false,
            CancellationToken cancellationToken = default, bool withCredentials = false, bool needAuthentication = false,
            bool useJsonSerialization = true, bool throwIfFailed = false, bool RunTransaction = false)
            => PostAsync<TResult>(uri, data, useJsonSerialization, throwIfFailed, cancellationToken);

        /// <summary>The same posts for callers that hold the address as text.</summary>
        protected Task<ApiResponse> SendPostRequestAsync(string uri, object data, bool appendApiKey = false,
            CancellationToken cancellationToken = default)
            => SendPostRequestAsync(new Uri(uri), data, appendApiKey, cancellationToken);

        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult>(string uri, object data, bool appendApiKey = false,
            CancellationToken cancellationToken = default)
            => PostAsync<TResult>(new Uri(uri), data, true, false, cancellationToken);

        protected Task<ApiResponse<TResult>> SendPostRequestAsync<TResult, TBody>(string uri, TBody data, bool appendApiKey = false,
            CancellationToken cancellationToken = default)
            => PostAsync<TResult>(new Uri(uri), data, true, false, cancellationToken);

        private async Task<ApiResponse<TResult>> PostAsync<TResult>(Uri uri, object body, bool json, bool throwIfFailed,
            CancellationToken cancellationToken)
        {
            var response = await SendAsync<TResult>(HttpMethod.Post, uri, body, true, cancellationToken, json).ConfigureAwait(false);
            if (throwIfFailed && !response.IsSuccess)
                throw response.GetException();
            return response;
        }

        protected Task<ApiResponse> SendPatchRequestAsync(Uri uri, object body)
            => SendAsync(new HttpMethod("PATCH"), uri, body, true);

        protected Task<ApiResponse<TResult>> SendPatchRequestAsync<TResult, TBody>(Uri uri, TBody body)
            => SendAsync<TResult>(new HttpMethod("PATCH"), uri, body, true);

        /// <summary>
        /// Posts <paramref name="body"/> and returns the answer's bytes: the raw content, or the
        /// bytes of a JSON (Base64) answer. With <paramref name="jsonBody"/> false the body is sent as
        /// plain text.
        /// </summary>
        protected async Task<ApiResponse<byte[]>> SendPostContentRequestAsync<TBody>(Uri uri, TBody body, bool jsonBody = true)
        {
            var response = new ApiResponse<byte[]>();
            using (var request = CreateRequest(HttpMethod.Post, uri, body, true, jsonBody))
            {
                await ExecuteAsync(request, response, async content =>
                {
                    var isJson = content.Headers.ContentType?.MediaType?.Contains("json") == true;
                    response.Data = isJson
                        ? JsonConvert.DeserializeObject<byte[]>(await content.ReadAsStringAsync().ConfigureAwait(false), SerializerSettings)
                        : await content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }, default).ConfigureAwait(false);
            }
            return response;
        }

        private async Task<ApiResponse> SendAsync(HttpMethod method, Uri uri, object body, bool hasBody,
            CancellationToken cancellationToken = default)
        {
            var response = new ApiResponse();
            using (var request = CreateRequest(method, uri, hasBody ? body : null, hasBody))
                await ExecuteAsync(request, response, content => Task.CompletedTask, cancellationToken).ConfigureAwait(false);
            return response;
        }

        private async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, Uri uri, object body, bool hasBody,
            CancellationToken cancellationToken = default, bool jsonBody = true)
        {
            var response = new ApiResponse<T>();
            using (var request = CreateRequest(method, uri, hasBody ? body : null, hasBody, jsonBody))
            {
                await ExecuteAsync(request, response, async content =>
                {
                    var text = await content.ReadAsStringAsync().ConfigureAwait(false);
                    // An empty answer (a void action, 204) leaves Data at its default.
                    if (!string.IsNullOrWhiteSpace(text))
                        response.Data = JsonConvert.DeserializeObject<T>(text, SerializerSettings);
                }, cancellationToken).ConfigureAwait(false);
            }
            return response;
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, Uri uri, object body, bool hasBody, bool jsonBody = true)
        {
            var request = new HttpRequestMessage(method, uri);
            if (hasBody)
            {
                request.Content = jsonBody
                    ? new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json")
                    : new StringContent(Convert.ToString(body), Encoding.UTF8, "text/plain");
            }
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(Username) || !string.IsNullOrEmpty(Password))
            {
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
            if (Settings != null)
            {
                request.Headers.Add(SettingsHeader, Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Settings))));
            }
            return request;
        }

        /// <summary>
        /// Sends the request within <see cref="Timeout"/>; a 2xx answer is read by
        /// <paramref name="readContent"/>, any other fills in the error.
        /// </summary>
        private async Task ExecuteAsync(HttpRequestMessage request, ApiResponse response, Func<HttpContent, Task> readContent,
            CancellationToken cancellationToken)
        {
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (Timeout > TimeSpan.Zero)
                    timeout.CancelAfter(Timeout);
                try
                {
                    using (var answer = await (ExternalHttpClient ?? SharedHttpClient).SendAsync(request, timeout.Token).ConfigureAwait(false))
                    {
                        response.StatusCode = answer.StatusCode;
                        response.IsSuccess = answer.IsSuccessStatusCode;
                        if (response.IsSuccess)
                        {
                            await readContent(answer.Content).ConfigureAwait(false);
                            return;
                        }
                        var text = answer.Content == null ? null : await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                        response.Failure = TryReadFailure(text);
                        response.Error = response.Failure?.ExceptionMessage ?? response.Failure?.Message
                            ?? (string.IsNullOrWhiteSpace(text) ? $"{(int)answer.StatusCode} {answer.ReasonPhrase}" : text);
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || (ex is OperationCanceledException && !cancellationToken.IsCancellationRequested))
                {
                    response.IsSuccess = false;
                    response.TransportException = ex;
                    response.Error = ex is OperationCanceledException
                        ? $"The request to {request.RequestUri} timed out after {Timeout}."
                        : ex.Message;
                }
            }
        }

        private static FailedApiResponse TryReadFailure(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("{"))
                return null;
            try
            {
                var failure = JsonConvert.DeserializeObject<FailedApiResponse>(text);
                return failure != null && (failure.Message != null || failure.ExceptionMessage != null || failure.ExceptionType != null)
                    ? failure
                    : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The server the proxy is configured for (as its configuration gives it); null before Configure.</summary>
        public string ServerUrl => Configuration?.ServerUrl;
    }
}
