/*
 * Creates a subscription under an organization's Azure plan inside a tracked task. It resolves the
 * Microsoft online service and O365 settings for the organization and passes both to the service's
 * create call with the friendly name and alias. The returned subscription id and provisioning
 * state are logged before the result is returned. Failures are logged on the task and rethrown.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public class AzurePlanSubscriptionsController : IAzurePlanSubscriptionsController
    {
        private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils;
        private readonly ITaskManager _taskManager;

        public AzurePlanSubscriptionsController(IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils,
            ITaskManager taskManager)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
        }

        /// <summary>
        /// The friendly name and organization id also label the task. A null result or null
        /// properties are logged as empty values and returned as they are.
        /// </summary>
        public async Task<NewCreatedSubscription> CreateSubscriptionInAzurePlan(int orgItemId, string subscriptionFriendlyName,
            string aliasForNewSubscription)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_PLAN_SUBSCRIPTION", subscriptionFriendlyName, orgItemId))
            {
                try
                {
                    _taskManager.Write($"Creating Azure subscription '{subscriptionFriendlyName}', " +
                                       $"request alias: {aliasForNewSubscription}");

                    // The settings come back through the out parameter and must be passed to the
                    // create call on the same service.
                    var service = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings msSettings, orgItemId);

                    var created = await service.CreateSubscriptionInAzurePlanAsync(
                        msSettings, subscriptionFriendlyName, aliasForNewSubscription);

                    _taskManager.Write($"Azure accepted the request: subscription id {created?.Properties?.SubscriptionId}, " +
                                       $"state {created?.Properties?.ProvisioningState}");

                    return created;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Creating the Azure subscription failed");
                    // Rethrown after logging, so the caller gets the original exception while the
                    // task records the failure.
                    throw;
                }
            }
        }
    }
}
