/*
 * Holds one page of domain services from the "value" array, plus the "nextLink" string used for
 * paging.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class DomainServiceResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("value")]
        public DomainService[] DomainServices { get; set; }
    }
}
