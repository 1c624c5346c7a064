/*
 * Newtonsoft.Json models for Azure public IP address lists wrapped in "value". IpConfigurationId
 * flattens the ipConfiguration reference to its Id, or null when the payload has none.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzurePublicIpAddresses
{
    [JsonProperty("value")]
    public AzurePublicIpAddressItem[] Items { get; set; }
}

public class AzurePublicIpAddressProperties
{
    [JsonProperty("ipAddress")]
    public string IpAddress { get; set; }

    [JsonProperty("publicIPAllocationMethod")]
    public string PublicIPAllocationMethod { get; set; }

    [JsonProperty("publicIPAddressVersion")]
    public string PublicIPAddressVersion { get; set; }

    [JsonProperty("ipConfiguration")]
    public AzureResourceReference IpConfiguration { get; set; }

    [JsonIgnore]
    public string IpConfigurationId => IpConfiguration?.Id;
}
