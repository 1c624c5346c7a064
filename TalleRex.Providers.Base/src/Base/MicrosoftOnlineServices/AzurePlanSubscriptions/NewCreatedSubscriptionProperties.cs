/*
 * Holds the new subscription's id and provisioning state.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class NewCreatedSubscriptionProperties
{
    public string SubscriptionId { get; set; }
    public string ProvisioningState { get; set; }
}
