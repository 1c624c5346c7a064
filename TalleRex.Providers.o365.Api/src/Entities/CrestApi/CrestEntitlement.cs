using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Entitlement represents Customer's right to consume one or more units of resource. 
    /// Entitlement is associated with a Product, which defines the SKU of the entitlement and dictates which services the entitlement provides access to. 
    /// Products are identified by a Product URI, returned in the Entitlement representation.
    /// </summary>
    public class CrestEntitlement : CrestBaseObject
    {

        /// <summary>
        /// string
        /// not_nullable
        /// patchable
        /// </summary>
        [JsonProperty("billing_subscription_uri")]
        public string BillingSubscriptionUri { get; set; }


        /// <summary>
        /// string
        /// not_nullable
        /// not_patchable
        /// </summary>
        [JsonProperty("product_uri")]
        public string ProductUri { get; set; }


        /// <summary>
        /// integer
        /// not_nullable
        /// patchable
        /// </summary>
        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        
        /// <summary>
        /// Kept as raw text, unlike the subscription's enum state.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("friendly_name")]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Links are read from responses and used to follow related resources.
        /// </summary>
        [JsonProperty("links")]
        public CrestEntitlementLinks Links { get; set; }
    }
}
