/*
 * Holds one page of provider operations from the JSON "value" array, plus the "nextLink" string
 * for paging.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class OperationListResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("value")]
        public ProviderOperation[] OperationsList { get; set; }
    }
}
