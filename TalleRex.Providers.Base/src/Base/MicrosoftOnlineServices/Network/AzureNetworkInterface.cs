/*
 * Newtonsoft.Json models for an Azure network interface and its IP configurations. JsonIgnore
 * helpers flatten each nested resource reference to its Id string, giving null when the reference
 * is absent.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureNetworkInterfaceProperties
{
    [JsonProperty("networkSecurityGroup")]
    public AzureResourceReference NetworkSecurityGroup { get; set; }

    [JsonProperty("ipConfigurations")]
    public AzureNicIpConfiguration[] IpConfigurations { get; set; }

    [JsonProperty("primary")]
    public bool? Primary { get; set; }

    [JsonProperty("macAddress")]
    public string MacAddress { get; set; }

    /// <summary>
    /// Null when the payload has no networkSecurityGroup object or that object lacks an id.
    /// </summary>
    [JsonIgnore]
    public string NetworkSecurityGroupId => NetworkSecurityGroup?.Id;
}

public class AzureNicIpConfigurationProperties
{
    [JsonProperty("privateIPAddress")]
    public string PrivateIPAddress { get; set; }

    [JsonProperty("privateIPAllocationMethod")]
    public string PrivateIPAllocationMethod { get; set; }

    [JsonProperty("subnet")]
    public AzureResourceReference Subnet { get; set; }

    [JsonProperty("publicIPAddress")]
    public AzureResourceReference PublicIPAddress { get; set; }

    /// <summary>
    /// The payload has a primary flag both here and on the interface, and the two are mapped
    /// independently.
    /// </summary>
    [JsonProperty("primary")]
    public bool? Primary { get; set; }

    [JsonIgnore]
    public string SubnetId => Subnet?.Id;

    [JsonIgnore]
    public string PublicIpAddressId => PublicIPAddress?.Id;
}
