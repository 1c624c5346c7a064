/*
 * Provides the shared id, location, type and name fields for monitor resources and derives the
 * resource group from the id.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public class BaseProperties
    {
        [JsonProperty("id")]
        public string ResourceId { get; set; }

        [JsonProperty("location")]
        public string LocationName { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public string ResourceGroup
        {
            get
            {
                // For "/subscriptions/s/resourceGroups/rg/..." index 4 is "rg"; a null id gives
                // null. This getter has no JsonIgnore, so serializing also writes it.
                return ResourceId?.Split('/')?[4];
            }
        }
    }
}
