/*
 * Reads the JSON "value" array of virtual networks for list responses.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class VirtualNetworkListResult
    {
        [JsonProperty("value")]
        public VirtualNetwork[] VirtualNetworks { get; set; }
    }
}
