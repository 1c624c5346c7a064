/*
 * Newtonsoft.Json models for Azure bastion host lists, with the root mapping the "value" array.
 * The properties class holds the host's settings and its IP configurations, whose public IP and
 * subnet are plain Id references.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureBastionHosts
{
    [JsonProperty("value")]
    public AzureBastionHostItem[] Items { get; set; }
}

public class AzureBastionHostSku
{
    [JsonProperty("name")]
    public string Name { get; set; }
}

public class AzureBastionHostProperties
{
    [JsonProperty("provisioningState")]
    public string ProvisioningState { get; set; }

    [JsonProperty("dnsName")]
    public string DnsName { get; set; }

    /// <summary>
    /// This count and the toggles below are nullable. A field missing from the payload stays null
    /// instead of reading as zero or false.
    /// </summary>
    [JsonProperty("scaleUnits")]
    public int? ScaleUnits { get; set; }

    [JsonProperty("enableTunneling")]
    public bool? EnableTunneling { get; set; }

    [JsonProperty("enableIpConnect")]
    public bool? EnableIpConnect { get; set; }

    [JsonProperty("enableShareableLink")]
    public bool? EnableShareableLink { get; set; }

    [JsonProperty("enableKerberos")]
    public bool? EnableKerberos { get; set; }

    [JsonProperty("disableCopyPaste")]
    public bool? DisableCopyPaste { get; set; }

    [JsonProperty("ipConfigurations")]
    public AzureBastionIpConfiguration[] IpConfigurations { get; set; }
}

public class AzureBastionIpConfigurationProperties
{
    [JsonProperty("publicIPAddress")]
    public AzureResourceReference PublicIPAddress { get; set; }

    [JsonProperty("subnet")]
    public AzureResourceReference Subnet { get; set; }
}
