/*
 * Maps parts of an Azure VPN gateway JSON definition onto classes: the SKU, IP configurations
 * whose properties reference a public IP and a subnet, and the VPN client configuration with its
 * address pool. Each property is bound to a camelCase JSON key through JsonProperty.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network
{
    public class AzureVpnGatewaySku
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("tier")]
        public string Tier { get; set; }

        /// <summary>
        /// Nullable, so a SKU without a capacity value stays null instead of 0.
        /// </summary>
        [JsonProperty("capacity")]
        public int? Capacity { get; set; }
    }

    public class AzureVpnGatewayIpConfiguration
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureVpnGatewayIpConfigurationProperties Properties { get; set; }
    }

    public class AzureVpnGatewayIpConfigurationProperties
    {
        [JsonProperty("publicIPAddress")]
        public AzureResourceReference PublicIPAddress { get; set; }

        [JsonProperty("subnet")]
        public AzureResourceReference Subnet { get; set; }
    }

    public class AzureVpnClientConfiguration
    {
        [JsonProperty("vpnClientAddressPool")]
        public AzureVpnClientAddressPool VpnClientAddressPool { get; set; }

        /// <summary>
        /// Protocols, authentication types and address prefixes are plain string arrays that are
        /// null when the key is missing. No value checks happen here.
        /// </summary>
        [JsonProperty("vpnClientProtocols")]
        public string[] VpnClientProtocols { get; set; }

        [JsonProperty("vpnAuthenticationTypes")]
        public string[] VpnAuthenticationTypes { get; set; }
    }

    public class AzureVpnClientAddressPool
    {
        [JsonProperty("addressPrefixes")]
        public string[] AddressPrefixes { get; set; }
    }
}
