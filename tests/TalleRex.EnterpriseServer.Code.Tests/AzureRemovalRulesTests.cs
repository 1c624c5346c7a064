using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class AzureRemovalRulesTests
    {
        private static LiveAzureEntitlement Entitlement(string name, string error = null) =>
            new LiveAzureEntitlement { FriendlyName = name, EntitlementId = name + "-id", OrganizationName = "Contoso", Error = error };

        [Fact]
        public void OnlySuspendedAndDeactivatedSubscriptionsAreNotLive()
        {
            Assert.False(AzureRemovalRules.IsLive(SubscriptionStatus.Suspended));
            Assert.False(AzureRemovalRules.IsLive(SubscriptionStatus.Deactivated));
            Assert.True(AzureRemovalRules.IsLive(SubscriptionStatus.Active));
        }

        [Fact]
        public void TheSubscriptionIsClosedOnlyWhenNoCancellationFailed()
        {
            var accepted = new AzureEntitlementsCancelResult();
            accepted.Accepted.Add(Entitlement("plan-a"));
            var failed = new AzureEntitlementsCancelResult();
            failed.Failed.Add(Entitlement("plan-b", "denied"));

            Assert.True(AzureRemovalRules.MayCancelEcSubscription(new[] { accepted }));
            Assert.False(AzureRemovalRules.MayCancelEcSubscription(new[] { accepted, failed }));

            var message = AzureRemovalRules.BuildFailureMessage(new[] { accepted, failed });
            Assert.Contains("'plan-b' (plan-b-id) of 'Contoso': denied", message);
            Assert.Contains("Already cancelled: 'plan-a' (plan-a-id) of 'Contoso'.", message);
        }
    }
}
