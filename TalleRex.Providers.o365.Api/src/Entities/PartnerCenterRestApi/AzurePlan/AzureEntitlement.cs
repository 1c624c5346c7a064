/*
 * An Azure plan entitlement with its id, display name, status string and subscription id, read
 * from the JSON names shown.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan
{
    public class AzureEntitlement
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("friendlyName")]
        public string FriendlyName { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("subscriptionId")]
        public string SubscriptionId { get; set; }
    }
}
