using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// Sends the requests of the API classes to the configured base path and reads their answers
    /// as JSON.
    /// </summary>
    public class ApiClient
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        public Configuration Configuration { get; private set; }

        public RestClient RestClient { get; private set; }

        public ApiClient(Configuration configuration)
        {
            Configuration = configuration;
            RestClient = new RestClient(configuration.BasePath);
        }

        /// <summary>
        /// Builds the request: path parameters are put into the path, null query and form values
        /// are left out, a body is sent as JSON.
        /// </summary>
        public RestRequest PrepareRequest(string path, Method method, IDictionary<string, string> pathParams,
            IEnumerable<KeyValuePair<string, string>> queryParams, object body, IDictionary<string, string> formParams)
        {
            foreach (var param in pathParams ?? new Dictionary<string, string>())
                path = path.Replace("{" + param.Key + "}", Uri.EscapeDataString(param.Value ?? ""));

            var request = new RestRequest(path, method);
            foreach (var header in Configuration.DefaultHeader ?? new Dictionary<string, string>())
                request.AddHeader(header.Key, header.Value);
            request.AddHeader("Accept", "application/json");

            foreach (var param in queryParams ?? Enumerable.Empty<KeyValuePair<string, string>>())
                if (param.Value != null)
                    request.AddQueryParameter(param.Key, param.Value);

            if (formParams != null)
                foreach (var param in formParams)
                    if (param.Value != null)
                        request.AddParameter(param.Key, param.Value, ParameterType.GetOrPost);

            if (body != null)
                request.AddStringBody(Serialize(body), ContentType.Json);

            return request;
        }

        public RestResponse CallApi(RestRequest request)
        {
            return RestClient.Execute(request);
        }

        public Task<RestResponse> CallApiAsync(RestRequest request)
        {
            return RestClient.ExecuteAsync(request);
        }

        public object Deserialize(RestResponse response, Type type)
        {
            if (type == typeof(object) || string.IsNullOrEmpty(response.Content))
                return null;
            return JsonConvert.DeserializeObject(response.Content, type, SerializerSettings);
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, SerializerSettings);
        }

        /// <summary>
        /// The text of a path or query value: dates in ISO 8601, Guids and numbers invariant,
        /// booleans in lower case.
        /// </summary>
        public static string ParameterToString(object obj)
        {
            if (obj == null)
                return null;
            if (obj is DateTime dateTime)
                return dateTime.ToString("o", CultureInfo.InvariantCulture);
            if (obj is DateTimeOffset dateTimeOffset)
                return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
            if (obj is bool boolean)
                return boolean ? "true" : "false";
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }
    }
}
