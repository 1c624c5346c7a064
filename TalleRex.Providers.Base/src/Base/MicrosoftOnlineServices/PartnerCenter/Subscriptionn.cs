using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    /// <summary>
    /// Id and OrderId are strings here, unlike the Guid ids in MosSubscription.
    /// </summary>
    public class Subscriptionn
    {
        public string Id { get; set; }

        public string OfferId { get; set; }

        public string OfferName { get; set; }

        public string FriendlyName { get; set; }

        public int Quantity { get; set; }

        public string UnitType { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime EffectiveStartDate { get; set; }

        public DateTime CommitmentEndDate { get; set; }

        public SubscriptionStatus Status { get; set; }

        public bool AutoRenewEnabled { get; set; }

        public BillingType BillingType { get; set; }

        public string OrderId { get; set; }

        /// <summary>
        /// No initialiser, so SecurityEmails is null until assigned.
        /// </summary>
        public List<string> SecurityEmails { get; set; }
    }
}
