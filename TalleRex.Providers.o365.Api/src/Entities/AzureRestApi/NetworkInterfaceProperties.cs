/*
 * Binds a network interface's provisioning state and its array of IP configurations from the
 * "ipConfigurations" member.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class NetworkInterfaceProperties
    {
        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("ipConfigurations")]
        public IpConfigurations[] IpConfigurations { get; set; }

    }
}
