/*
 * Declares one asynchronous call that creates a subscription under an organization's Azure plan
 * from a friendly name and an alias, returning a NewCreatedSubscription.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzurePlanSubscriptionsController
    {
        Task<NewCreatedSubscription> CreateSubscriptionInAzurePlan(int orgItemId, string subscriptionFriendlyName, string aliasForNewSubscription);
    }
}
