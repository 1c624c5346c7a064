/*
 * Maps the JSON of an Azure Monitor data collection endpoint listing onto typed objects through
 * Newtonsoft.Json: the ARM list's "value" array, and for each endpoint its provisioning state,
 * logs and metrics ingestion addresses and network ACLs.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules
{
    /// <summary>Azure Monitor data collection endpoint inventory for one resource group.</summary>
    public class AzureDataCollectionEndpoints
    {
        [JsonProperty("value")]
        public AzureDataCollectionEndpointItem[] Items { get; set; }
    }

    public class AzureDataCollectionEndpointProperties
    {
        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }

        [JsonProperty("logsIngestion")]
        public AzureDceEndpointAddress LogsIngestion { get; set; }

        [JsonProperty("metricsIngestion")]
        public AzureDceEndpointAddress MetricsIngestion { get; set; }

        [JsonProperty("networkAcls")]
        public AzureDceNetworkAcls NetworkAcls { get; set; }

        /// <summary>
        /// Read-only shortcut into the nested ACL object that yields null when networkAcls was
        /// absent; JsonIgnore keeps it out of serialized output, so the value appears only inside
        /// networkAcls.
        /// </summary>
        [JsonIgnore]
        public string PublicNetworkAccess => NetworkAcls?.PublicNetworkAccess;
    }

    public class AzureDceEndpointAddress
    {
        [JsonProperty("endpoint")]
        public string Endpoint { get; set; }
    }

    public class AzureDceNetworkAcls
    {
        [JsonProperty("publicNetworkAccess")]
        public string PublicNetworkAccess { get; set; }
    }
}
