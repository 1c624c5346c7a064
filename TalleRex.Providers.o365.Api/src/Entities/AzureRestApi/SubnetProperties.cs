/*
 * Binds a subnet's single address prefix string and its provisioning state from JSON.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class SubnetProperties
    {
        [JsonProperty("addressPrefix")]
        public string AddressPrefix { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }
    }
}
