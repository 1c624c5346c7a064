/*
 * Wraps the JSON "value" array of locations as AzureLocation objects.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class LocationListResult
    {
        [JsonProperty("value")]
        public AzureLocation[] AzureLocations { get; set; }
    }
}
