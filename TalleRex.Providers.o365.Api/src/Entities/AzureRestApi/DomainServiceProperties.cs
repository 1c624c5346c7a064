/*
 * Carries the properties block of a domain service: tenant, domain name, subnet, domain controller
 * addresses, and service and provisioning state strings.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class DomainServiceProperties
    {
        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("domainName")]
        public string DomainName { get; set; }

        [JsonProperty("subnetId")]
        public string SubnetId { get; set; }

        /// <summary>
        /// The JSON key is singular, but the property holds an array.
        /// </summary>
        [JsonProperty("domainControllerIpAddress")]
        public string[] DomainControllerIpAddresses { get; set; }

        [JsonProperty("serviceStatus")]
        public string ServiceStatus { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }
    }
}
