/*
 * Plain record of one subscription: offer, quantity and unit, lifecycle dates, status, renewal and
 * billing type, order id and security emails.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter
{
    public class Subscription
    {
        public string Id { get; set; }

        public string OfferId { get; set; }

        public string OfferName { get; set; }

        public string FriendlyName { get; set; }

        public int Quantity { get; set; }

        public string UnitType { get; set; }

        /// <summary>
        /// Non-nullable dates default to DateTime.MinValue when never set.
        /// </summary>
        public DateTime CreationDate { get; set; }

        public DateTime EffectiveStartDate { get; set; }

        public DateTime CommitmentEndDate { get; set; }

        public SubscriptionStatus Status { get; set; }

        public bool AutoRenewEnabled { get; set; }

        public BillingType BillingType { get; set; }

        public string OrderId { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public List<string> SecurityEmails { get; set; }
    }
}
