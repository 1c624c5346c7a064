/*
 * Maps a domain service resource from JSON and derives its resource group from the slash-separated
 * Id.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class DomainService
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("location")]
        public string LocationName { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public DomainServiceProperties Properties { get; set; }

        [JsonIgnore]
        public string ResourceGroup {
            get
            {
                // For "/subscriptions/s/resourceGroups/rg/..." the split gives "",
                // "subscriptions", "s", "resourceGroups", "rg", so index 4 is "rg"; a null Id
                // gives null, and an Id with fewer segments throws IndexOutOfRangeException.
                return Id?.Split('/')?[4];
            }
        }
    }
}
