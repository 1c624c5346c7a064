/*
 * One order line: an offer URI and quantity, optional subscription and entitlement references, and
 * a friendly name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{   
    public class CrestOrderItem
    {
        /// <summary>
        /// CrestOrder.AddOrderItem overwrites this with the item's zero-based position in the
        /// order.
        /// </summary>
        [JsonProperty("line_item_number")]
        public int Index { get; set; }

        [JsonProperty("offer_uri")]
        public string OfferUri { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }
        /// <summary>
        /// Subscription URI must be set when resulting subscription is updated
        /// </summary>
        [JsonProperty("resulting_subscription_uri")]
        public string ResultingSubscriptionUri { get; set; }


        /// <summary>
        /// Stays null unless the caller sets it; nothing here creates the list.
        /// </summary>
        [JsonProperty("reference_entitlement_uris")]
        public List<string> ReferenceEntitlementUris { get; set; }

        [JsonProperty("friendly_name")]
        public string FriendlyName { get; set; }
    }
}
