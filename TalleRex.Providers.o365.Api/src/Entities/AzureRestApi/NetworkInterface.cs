using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    /// <summary>
    /// A network interface and its IP configurations.
    /// </summary>
    public class NetworkInterface
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public NetworkInterfaceProperties Properties { get; set; }
    }
}
