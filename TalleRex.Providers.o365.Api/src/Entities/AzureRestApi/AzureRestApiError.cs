using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// Error envelope whose details sit under "error".
    /// </summary>
    public class AzureRestApiErrorResult
    {
        [JsonProperty("error")]
        public AzureRestApiError Error { get; set; }
    }

    public class AzureRestApiError
    {
        /// <summary>
        /// Bound to the JSON key "code", so Code is filled only when the payload
        /// has a member with that name.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
