/*
 * Newtonsoft.Json models for Azure network security group lists. Each group's properties hold its
 * rules and the subnets and network interfaces it references. AzureResourceReference, declared
 * here, is the Id-only reference type that the gateway, bastion, interface and public IP models
 * also use.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureNetworkSecurityGroups
{
    [JsonProperty("value")]
    public AzureNetworkSecurityGroupItem[] Items { get; set; }
}

public class AzureNsgProperties
{
    [JsonProperty("securityRules")]
    public AzureNsgSecurityRule[] SecurityRules { get; set; }

    [JsonProperty("subnets")]
    public AzureResourceReference[] Subnets { get; set; }

    [JsonProperty("networkInterfaces")]
    public AzureResourceReference[] NetworkInterfaces { get; set; }
}

public class AzureResourceReference
{
    [JsonProperty("id")]
    public string Id { get; set; }
}

public class AzureNsgSecurityRuleProperties
{
    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("protocol")]
    public string Protocol { get; set; }

    [JsonProperty("access")]
    public string Access { get; set; }

    [JsonProperty("direction")]
    public string Direction { get; set; }

    /// <summary>
    /// Nullable, so a missing priority reads as null, not 0.
    /// </summary>
    [JsonProperty("priority")]
    public int? Priority { get; set; }

    /// <summary>
    /// Each address and port field exists in a single and a plural form, and the two are mapped
    /// independently. Code that reads only the single value misses entries given only in the array.
    /// </summary>
    [JsonProperty("sourceAddressPrefix")]
    public string SourceAddressPrefix { get; set; }

    [JsonProperty("sourceAddressPrefixes")]
    public string[] SourceAddressPrefixes { get; set; }

    [JsonProperty("sourcePortRange")]
    public string SourcePortRange { get; set; }

    [JsonProperty("sourcePortRanges")]
    public string[] SourcePortRanges { get; set; }

    [JsonProperty("destinationAddressPrefix")]
    public string DestinationAddressPrefix { get; set; }

    [JsonProperty("destinationAddressPrefixes")]
    public string[] DestinationAddressPrefixes { get; set; }

    [JsonProperty("destinationPortRange")]
    public string DestinationPortRange { get; set; }

    [JsonProperty("destinationPortRanges")]
    public string[] DestinationPortRanges { get; set; }
}
