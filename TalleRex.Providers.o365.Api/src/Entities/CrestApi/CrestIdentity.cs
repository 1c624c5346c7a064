/*
 * Identity block of a customer: provider and type strings, with the tenant ids nested under data.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestIdentity
    {
        [JsonProperty("provider")]
        public string Provider { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("data")]
        public CrestIdentityData IdentityData { get; set; }
    }
}
