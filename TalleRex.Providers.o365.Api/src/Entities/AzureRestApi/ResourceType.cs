/*
 * Lists a resource type's locations and API versions and exposes one of those versions as
 * LastApiVersion.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class ResourceType
    {
        [JsonProperty("resourceType")]
        public string Type { get; set; }

        [JsonProperty("locations")]
        public string[] Locations { get; set; }

        [JsonProperty("apiVersions")]
        public string[] ApiVersions { get; set; }

        [JsonIgnore]
        public string LastApiVersion {
            get
            {
                // Takes the first entry in listed order, with no sorting; a null or empty
                // ApiVersions gives null.
                return ApiVersions?.FirstOrDefault();
            }
        }
    }
}
