/*
 * Holds the array of address prefixes read from the "addressPrefixes" JSON member.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class AddressSpace
    {
        [JsonProperty("addressPrefixes")]
        public string[] AddressPrefixes { get; set; }
    }
}
