/*
 * Maps the single JSON "name" member onto the Name property.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class AliasType
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
