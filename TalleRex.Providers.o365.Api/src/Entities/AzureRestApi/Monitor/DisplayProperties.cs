/*
 * Binds the provider, resource, operation and description strings that describe one provider
 * operation.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class DisplayProperties
    {
        [JsonProperty("provider")]
        public string Provider { get; set; }

        [JsonProperty("resource")]
        public string Resource { get; set; }

        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
