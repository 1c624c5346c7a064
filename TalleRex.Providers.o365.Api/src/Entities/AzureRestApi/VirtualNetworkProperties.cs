/*
 * Binds a virtual network's provisioning state, its address space prefixes and the array of
 * subnets it contains.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class VirtualNetworkProperties
    {
        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("addressSpace")]
        public AddressSpace AddressSpace { get; set; }

        [JsonProperty("subnets")]
        public Subnet[] Subnets { get; set; }

    }
}
