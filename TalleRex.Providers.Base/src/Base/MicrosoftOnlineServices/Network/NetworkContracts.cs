using System;
using Newtonsoft.Json;

// Azure Resource Manager items named by the provider contract. Those whose ...Properties class
// stands beside them have the shape of the other ARM items here (id, name, type, location,
// properties; a sub-resource: name, properties); the rest carry no members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network
{
    [Serializable]
    public class AzureApplicationGatewayItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureApplicationGatewayProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureBastionHostItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureBastionHostProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureDnsRecordSetItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureDnsRecordSetProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureDnsZoneItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureDnsZoneProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureNetworkSecurityGroupItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureNsgProperties Properties { get; set; }
    }

    [Serializable]
    public class AzurePublicIpAddressItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzurePublicIpAddressProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureVpnGatewayItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("properties")]
        public AzureVpnGatewayProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureApplicationGatewayFrontendIp
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureApplicationGatewayFrontendIpProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureApplicationGatewayListener
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureApplicationGatewayListenerProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureApplicationGatewaySku
    {
    }

    [Serializable]
    public class AzureBastionIpConfiguration
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureBastionIpConfigurationProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureNicIpConfiguration
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureNicIpConfigurationProperties Properties { get; set; }
    }

    [Serializable]
    public class AzureNsgSecurityRule
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureNsgSecurityRuleProperties Properties { get; set; }
    }
}
