using System.Collections.Generic;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// The status code, headers and deserialized body of a successful API call.
    /// </summary>
    public class ApiResponse<T>
    {
        public int StatusCode { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public T Data { get; private set; }

        public ApiResponse(int statusCode, IDictionary<string, string> headers, T data)
        {
            this.StatusCode = statusCode;
            this.Headers = headers;
            this.Data = data;
        }
    }
}
