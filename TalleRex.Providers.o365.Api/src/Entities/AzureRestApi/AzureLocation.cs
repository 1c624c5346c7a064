/*
 * Deserializes one location entry by JSON key name; latitude and longitude stay strings, so no
 * numeric parsing happens here.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class AzureLocation
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        /// <summary>
        /// The JSON key is "longitude"; only the C# property name is spelled differently.
        /// </summary>
        [JsonProperty("longitude")]
        public string Longtitude { get; set; }
    }
}
