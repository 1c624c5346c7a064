/*
 * Link objects from partner API responses. CrestLinks pairs an href with the HTTP method to use,
 * CrestBaseLinks holds the self, update and add links shared by the subclasses, and each subclass
 * adds the links of one entity type. Fetchers follow these links through ExecuteLink instead of
 * building paths, as UpdateAsync does with an order's patch link.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi.Links
{
    public class CrestBaseLinks
    {
        [JsonProperty("self")]
        public CrestLinks Self { get; set; }

        [JsonProperty("update")]
        public CrestLinks Update { get; set; }

        [JsonProperty("add")]
        public CrestLinks Add { get; set; }
    }

    public class CrestOrderlinks : CrestBaseLinks
    {
        [JsonProperty("payer")]
        public CrestLinks Payer { get; set; }

        /// <summary>
        /// CrestOrderFetcher.UpdateAsync sends the updated order through this link, so it must be
        /// present on an order before that order is updated.
        /// </summary>
        [JsonProperty("patch")]
        public CrestLinks Patch { get; set; }
    }

    public class CrestCustomerLinks : CrestBaseLinks
    {
        [JsonProperty("addresses")]
        public CrestLinks Addresses { get; set; }

        [JsonProperty("profiles")]
        public CrestLinks Profiles { get; set; }
    }

    public class CrestEntitlementLinks : CrestBaseLinks
    {
        [JsonProperty("subscription")]
        public CrestLinks Subscription { get; set; }

        [JsonProperty("product")]
        public CrestLinks Product { get; set; }

        [JsonProperty("consumption_history")]
        public CrestLinks ConsumptionHistory { get; set; }

        [JsonProperty("current_consumption")]
        public CrestLinks CurrentConsumption { get; set; }

        [JsonProperty("fulfillments")]
        public CrestLinks Fulfillments { get; set; }
    }

    public class CrestSubscriptionLinks : CrestBaseLinks
    {
        [JsonProperty("order")]
        public CrestLinks Order { get; set; }

        [JsonProperty("offer")]
        public CrestLinks Offer { get; set; }

        [JsonProperty("entitlement")]
        public CrestLinks Entitlement { get; set; }
    }

    /// <summary>
    /// The fetchers' GetByLink passes Href and Method together to ExecuteLink.
    /// </summary>
    public class CrestLinks
    {
        [JsonProperty("href")]
        public string Href { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }
    }
}
