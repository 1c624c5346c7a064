/*
 * Subscription as returned by the API: order id, quantity, state, offer URI, links, suspension
 * reason, and start and commitment end dates.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using TalleRex.Providers.MicrosoftOnlineServices;
using Newtonsoft.Json;
using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestSubscription : CrestBaseObject
    {
		/// <summary>
		/// OrderId and both dates are non-nullable, so a value missing from the JSON leaves the
		/// Guid or DateTime at its type default.
		/// </summary>
		[JsonProperty("order_id")]
		public Guid OrderId { get; set; }

		[JsonProperty("quantity")]
		public int Quantity { get; set; }

		/// <summary>
		/// Read into the MosSubscriptionState enum, so a state string with no matching enum member
		/// fails deserialization.
		/// </summary>
		[JsonProperty("state")]
		public MosSubscriptionState State { get; set; }

        [JsonProperty("offer_uri")]
        public string OfferUri { get; set; }

		[JsonProperty("links")]
		public CrestSubscriptionLinks Links { get; set; }
        /// <summary>
        /// requires State field to be suspended
        /// </summary>
		[JsonProperty("suspension_reason")]
		public string SuspensionReason { get; set; }

        [JsonProperty("effective_start_date")]
        public DateTime StartDate { get; set; }

        [JsonProperty("commitment_end_date")]
        public DateTime EndDate { get; set; }
    }
}
