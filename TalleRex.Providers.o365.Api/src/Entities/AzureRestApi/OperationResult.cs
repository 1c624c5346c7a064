/*
 * Reads an async operation's status and, when one is present, the error object with its code and
 * message.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class OperationResult
    {
        [JsonProperty("status")]
        public AsyncOperationStatus Status { get; set; }

        [JsonProperty("error")]
        public AzureRestApiError Error { get; set; }
    }
}
