using System.Collections.Generic;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// Where the API classes send their requests (BasePath, the server's address) and the headers
    /// every request carries, such as "Authorization: Bearer ...".
    /// </summary>
    public class Configuration
    {
        private string _basePath;
        private ApiClient _apiClient;

        public Configuration()
        {
            DefaultHeader = new Dictionary<string, string>();
        }

        public string BasePath
        {
            get { return _basePath; }
            set
            {
                _basePath = value;
                // A new address needs a new client, which is made on the next use.
                _apiClient = null;
            }
        }

        public IDictionary<string, string> DefaultHeader { get; set; }

        /// <summary>
        /// A status of 400 or more is an ApiException with that code and the body sent; no
        /// answer at all (status 0) is one with code 0 and the transport's message.
        /// </summary>
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            int status = (int)response.StatusCode;
            if (status >= 400)
                return new ApiException(status, "Error calling " + methodName + ": " + response.Content, response.Content);
            if (status == 0)
                return new ApiException(status, "Error calling " + methodName + ": " + response.ErrorMessage, response.ErrorMessage);
            return null;
        };

        public ApiClient ApiClient
        {
            get { return _apiClient ?? (_apiClient = new ApiClient(this)); }
        }
    }
}
