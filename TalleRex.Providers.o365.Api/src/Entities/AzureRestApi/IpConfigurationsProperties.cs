/*
 * Binds an IP configuration's provisioning state and its nested subnet object from JSON.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class IpConfigurationsProperties
    {
        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("subnet")]
        public Subnet Subnet { get; set; }
    }
}
