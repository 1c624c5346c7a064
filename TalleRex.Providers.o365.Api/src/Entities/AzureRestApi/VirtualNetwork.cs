using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A virtual network; sent as the body when it is created or updated.
    /// </summary>
    public class VirtualNetwork
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("location")]
        public string LocationName { get; set; }

        [JsonProperty("properties")]
        public VirtualNetworkProperties Properties { get; set; }
    }
}
