using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// What the API classes share: the configuration they send with, and one call that sends a
    /// request, checks its answer and reads its body.
    /// </summary>
    public abstract class ApiBase : IApiAccessor
    {
        protected ApiBase(string basePath)
        {
            Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Client.Configuration.DefaultExceptionFactory;
        }

        protected ApiBase(Configuration configuration)
        {
            Configuration = configuration ?? new Configuration();
            ExceptionFactory = Client.Configuration.DefaultExceptionFactory;
        }

        public Configuration Configuration { get; set; }

        public string GetBasePath()
        {
            return Configuration.BasePath;
        }

        public ExceptionFactory ExceptionFactory { get; set; }

        /// <summary>
        /// Path parameters from name and value pairs; a missing (null) one is an error, as the
        /// server has no path without it.
        /// </summary>
        protected static Dictionary<string, string> PathParams(string operation, params object[] nameValues)
        {
            var result = new Dictionary<string, string>();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                if (nameValues[i + 1] == null)
                    throw new ApiException(400, "Missing required parameter '" + nameValues[i] + "' when calling " + operation);
                result[(string)nameValues[i]] = ApiClient.ParameterToString(nameValues[i + 1]);
            }
            return result;
        }

        /// <summary>
        /// Query or form parameters from name and value pairs; null values are left out later.
        /// </summary>
        protected static List<KeyValuePair<string, string>> Params(params object[] nameValues)
        {
            var result = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < nameValues.Length; i += 2)
                result.Add(new KeyValuePair<string, string>((string)nameValues[i], ApiClient.ParameterToString(nameValues[i + 1])));
            return result;
        }

        protected ApiResponse<T> Invoke<T>(string operation, Method method, string path,
            Dictionary<string, string> pathParams = null, List<KeyValuePair<string, string>> queryParams = null,
            object body = null, List<KeyValuePair<string, string>> formParams = null)
        {
            var apiClient = Configuration.ApiClient;
            var request = apiClient.PrepareRequest(path, method, pathParams, queryParams, body, ToDictionary(formParams));
            var response = apiClient.CallApi(request);
            return ToApiResponse<T>(operation, response);
        }

        protected async Task<ApiResponse<T>> InvokeAsync<T>(string operation, Method method, string path,
            Dictionary<string, string> pathParams = null, List<KeyValuePair<string, string>> queryParams = null,
            object body = null, List<KeyValuePair<string, string>> formParams = null)
        {
            var apiClient = Configuration.ApiClient;
            var request = apiClient.PrepareRequest(path, method, pathParams, queryParams, body, ToDictionary(formParams));
            var response = await apiClient.CallApiAsync(request).ConfigureAwait(false);
            return ToApiResponse<T>(operation, response);
        }

        private ApiResponse<T> ToApiResponse<T>(string operation, RestResponse response)
        {
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory(operation, response);
                if (exception != null) throw exception;
            }

            var headers = (response.Headers ?? Enumerable.Empty<HeaderParameter>())
                .GroupBy(h => h.Name)
                .ToDictionary(g => g.Key, g => string.Join(", ", g.Select(h => h.Value?.ToString())));
            return new ApiResponse<T>((int)response.StatusCode, headers,
                (T)Configuration.ApiClient.Deserialize(response, typeof(T)));
        }

        private static Dictionary<string, string> ToDictionary(List<KeyValuePair<string, string>> pairs)
        {
            return pairs?.ToDictionary(p => p.Key, p => p.Value);
        }
    }
}
