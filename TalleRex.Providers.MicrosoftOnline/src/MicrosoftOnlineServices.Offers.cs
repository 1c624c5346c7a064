using System;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices
    {
        // The offer catalogue and the change of a subscription by its id are Partner Center calls;
        // this provider reaches subscriptions through the CREST collections, which hold neither.
        // MicrosoftOnlineServicesV2, the Partner Center provider, overrides all three.

        public virtual void UpdateSubscriptionQuantity(OrganizationO365Settings settings, string subscriptionId, int quantity, SubscriptionStateAction subscriptionAction, int maxAllowedValue)
        {
            throw new NotSupportedException("UpdateSubscriptionQuantity needs the Partner Center provider (MicrosoftOnlineServicesV2).");
        }

        public virtual O365Offer GetO365OfferDetail(string offerId)
        {
            throw new NotSupportedException("GetO365OfferDetail needs the Partner Center provider (MicrosoftOnlineServicesV2).");
        }

        public virtual O365Offer[] GetO365OffersDetail()
        {
            throw new NotSupportedException("GetO365OffersDetail needs the Partner Center provider (MicrosoftOnlineServicesV2).");
        }
    }
}
