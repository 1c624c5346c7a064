/*
 * Newtonsoft.Json models for Azure virtual network gateway lists wrapped in "value". They cover
 * the gateway's type, SKU, IP configurations and client configuration.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureVpnGateways
{
    [JsonProperty("value")]
    public AzureVpnGatewayItem[] Items { get; set; }
}

public class AzureVpnGatewayProperties
{
    [JsonProperty("gatewayType")]
    public string GatewayType { get; set; }

    [JsonProperty("vpnType")]
    public string VpnType { get; set; }

    [JsonProperty("provisioningState")]
    public string ProvisioningState { get; set; }

    [JsonProperty("activeActive")]
    public bool? ActiveActive { get; set; }

    [JsonProperty("enableBgp")]
    public bool? EnableBgp { get; set; }

    [JsonProperty("vpnGatewayGeneration")]
    public string VpnGatewayGeneration { get; set; }

    [JsonProperty("sku")]
    public AzureVpnGatewaySku Sku { get; set; }

    [JsonProperty("ipConfigurations")]
    public AzureVpnGatewayIpConfiguration[] IpConfigurations { get; set; }

    [JsonProperty("vpnClientConfiguration")]
    public AzureVpnClientConfiguration VpnClientConfiguration { get; set; }

    /// <summary>
    /// Tests only whether a vpnClientConfiguration object was present. Even an empty {} object
    /// yields true, and an absent field yields false.
    /// </summary>
    [JsonIgnore]
    public bool PointToSiteEnabled => VpnClientConfiguration != null;
}
