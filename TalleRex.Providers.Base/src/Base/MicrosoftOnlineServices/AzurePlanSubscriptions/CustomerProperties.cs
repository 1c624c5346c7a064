/*
 * Holds a customer's display name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class CustomerProperties
{
    public string DisplayName { get; set; }
}
