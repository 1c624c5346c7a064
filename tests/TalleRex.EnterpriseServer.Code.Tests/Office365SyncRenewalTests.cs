using System.Linq;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Xunit;
using MosSubscription = TalleRex.Providers.MicrosoftOnlineServices.MosSubscription;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The Office 365 sync's renewal report: which subscriptions renew although no quota is allocated to their offer.
    public class Office365SyncRenewalTests
    {
        private static MosSubscription Subscription(string offerId, bool autoRenew, MosSubscriptionState state = MosSubscriptionState.Active) =>
            new MosSubscription { OfferId = offerId, AutoRenewEnabled = autoRenew, State = state };

        [Fact]
        public void OnlyActiveAutoRenewingNewCommerceLicensesWithoutQuotaAreSelected()
        {
            var selected = Office365SyncController.SelectSubscriptionsWithoutQuota(new[]
                {
                    Subscription("P/S1/P1M/Monthly", true),
                    Subscription("P/S2/P1M/Monthly", false),
                    Subscription("P/S3/P1M/Monthly", true, MosSubscriptionState.Suspended),
                    Subscription("P/S4", true),
                    Subscription("P/S5/P1M/Monthly", true),
                },
                offerId => new QuotaValueInfo { QuotaAllocatedValue = offerId.Contains("S5") ? 10 : 0 },
                offerId => "Licenses");

            Assert.Equal(new[] { "P/S1/P1M/Monthly" }, selected.Select(s => s.OfferId));
        }

        [Fact]
        public void AnOfferWithoutUnitTypeCountsAsLicensesAndAnUnknownOfferHasNone()
        {
            var offers = new[] { new O365Offer("P/S1/P1M/Monthly"), new O365Offer("P/S2/P1M/Monthly") { UnitType = "Seats" } };

            Assert.Equal("Licenses", Office365SyncController.OfferUnitType(offers, "p/s1/p1m/monthly"));
            Assert.Equal("Seats", Office365SyncController.OfferUnitType(offers, "P/S2/P1M/Monthly"));
            Assert.Null(Office365SyncController.OfferUnitType(offers, "P/S9/P1M/Monthly"));
        }
    }
}
