/*
 * Wraps the "items" array of Azure entitlements returned by Partner Center.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan
{
    public class AzureEntitlementResponse
    {
        [JsonProperty("items")]
        public AzureEntitlement[] Entitlements { get; set; }
    }
}
