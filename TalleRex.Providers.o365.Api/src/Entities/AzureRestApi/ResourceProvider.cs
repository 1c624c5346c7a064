/*
 * Describes a resource provider with its namespace, resource types and registration state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ResourceProvider
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("namespace")]
        public string NameSpace { get; set; }

        [JsonProperty("resourceTypes")]
        public ResourceType[] ResourceTypes { get; set; }

        /// <summary>
        /// StringEnumConverter reads and writes the state as its member name rather than its
        /// number; text that matches no member makes deserialization throw.
        /// </summary>
        [JsonProperty("registrationState")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RegistrationState RegistrationState { get; set; }
    }
}
