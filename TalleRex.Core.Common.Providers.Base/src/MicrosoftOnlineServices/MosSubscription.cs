/*
 * Data contract for a subscription: order and payer ids, quantity, state, offer URI, start and end
 * dates, suspension reason, the subscription's own id, a friendly name, and chains of names and
 * offer ids each kept as one string.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices
{
    [AutoDataContract]
    public class MosSubscription
    {
        public Guid OrderId { get; set; }
        public int Quantity { get; set; }
        public MosSubscriptionState State { get; set; }
        public string OfferUri { get; set; }
        public Guid Payer { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string SuspensionReason { get; set; }
        public Guid Id { get; set; } //SubscriptionId
        public string NameChain { get; set; }
        public string OfferIdsChain { get; set; }

        public string FriendlyName { get; set; }
    }
}
