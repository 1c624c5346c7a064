/*
 * Settable record of an Azure plan entitlement: id, friendly name, status text and subscription
 * id.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    public class AzurePlanEntitlement
    {
        public string Id { get; set; }

        public string FriendlyName { get; set; }

        public string Status { get; set; }

        public string SubscriptionId { get; set; }
    }
}
