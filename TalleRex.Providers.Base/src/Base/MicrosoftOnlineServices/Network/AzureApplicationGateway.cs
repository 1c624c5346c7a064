/*
 * Models for deserializing an Azure Resource Manager list of application gateways with
 * Newtonsoft.Json. The root class takes its items from the "value" array. The properties class
 * adds read-only helpers that reduce the raw fields to exposure, WAF and TLS facts. Those helpers
 * are marked JsonIgnore, so they are computed when read and are never written to or read from
 * JSON.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Network;

public class AzureApplicationGateways
{
    [JsonProperty("value")]
    public AzureApplicationGatewayItem[] Items { get; set; }
}

public class AzureApplicationGatewayProperties
{
    [JsonProperty("operationalState")]
    public string OperationalState { get; set; }

    [JsonProperty("provisioningState")]
    public string ProvisioningState { get; set; }

    [JsonProperty("enableHttp2")]
    public bool? EnableHttp2 { get; set; }

    [JsonProperty("sku")]
    public AzureApplicationGatewaySku Sku { get; set; }

    [JsonProperty("frontendIPConfigurations")]
    public AzureApplicationGatewayFrontendIp[] FrontendIPConfigurations { get; set; }

    [JsonProperty("httpListeners")]
    public AzureApplicationGatewayListener[] HttpListeners { get; set; }

    [JsonProperty("sslPolicy")]
    public AzureApplicationGatewaySslPolicy SslPolicy { get; set; }

    [JsonProperty("webApplicationFirewallConfiguration")]
    public AzureApplicationGatewayWafConfig WebApplicationFirewallConfiguration { get; set; }

    [JsonProperty("firewallPolicy")]
    public AzureResourceReference FirewallPolicy { get; set; }

    /// <summary>
    /// True as soon as any frontend IP configuration has a public IP reference with a non-null Id.
    /// A null array, null entries and private-only frontends give false. For example, a first
    /// frontend with only a privateIPAddress and a second with a publicIPAddress id returns true on
    /// the second iteration.
    /// </summary>
    [JsonIgnore]
    public bool IsInternetFacing
    {
        get
        {
            if (FrontendIPConfigurations == null) return false;

            foreach (var fe in FrontendIPConfigurations)
            {
                if (fe?.Properties?.PublicIPAddress?.Id != null)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Counts as enabled if the inline WAF configuration has enabled set to exactly true, or if a
    /// linked firewall policy has an Id. Enabled null or false with no policy gives false.
    /// </summary>
    [JsonIgnore]
    public bool WafEnabled
    {
        get
        {
            if (WebApplicationFirewallConfiguration?.Enabled == true)
                return true;

            if (FirewallPolicy?.Id != null)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Reads only the inline configuration. A gateway with just a firewall policy therefore reports
    /// WafEnabled true but WafMode null.
    /// </summary>
    [JsonIgnore]
    public string WafMode => WebApplicationFirewallConfiguration?.FirewallMode;

    [JsonIgnore]
    public string MinTlsVersion => SslPolicy?.MinProtocolVersion;
}

public class AzureApplicationGatewayFrontendIpProperties
{
    [JsonProperty("privateIPAddress")]
    public string PrivateIPAddress { get; set; }

    [JsonProperty("publicIPAddress")]
    public AzureResourceReference PublicIPAddress { get; set; }
}

public class AzureApplicationGatewayListenerProperties
{
    [JsonProperty("protocol")]
    public string Protocol { get; set; }
}

public class AzureApplicationGatewaySslPolicy
{
    [JsonProperty("policyType")]
    public string PolicyType { get; set; }

    [JsonProperty("policyName")]
    public string PolicyName { get; set; }

    [JsonProperty("minProtocolVersion")]
    public string MinProtocolVersion { get; set; }
}

public class AzureApplicationGatewayWafConfig
{
    [JsonProperty("enabled")]
    public bool? Enabled { get; set; }

    [JsonProperty("firewallMode")]
    public string FirewallMode { get; set; }

    [JsonProperty("ruleSetType")]
    public string RuleSetType { get; set; }

    [JsonProperty("ruleSetVersion")]
    public string RuleSetVersion { get; set; }
}
