/*
 * A newly created subscription's id, name and properties.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class NewCreatedSubscription
{
    public string Id { get; set; }
    public string Name { get; set; }
    public NewCreatedSubscriptionProperties Properties { get; set; }
}
