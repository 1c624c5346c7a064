using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A subnet of a virtual network, matched by name when subnets are merged.
    /// </summary>
    public class Subnet
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public SubnetProperties Properties { get; set; }
    }
}
