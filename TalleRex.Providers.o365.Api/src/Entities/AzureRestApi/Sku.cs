/*
 * Binds a SKU's family, model and name strings from the JSON members of the same names.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class Sku
    {
        [JsonProperty("family")]
        public string Family { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
