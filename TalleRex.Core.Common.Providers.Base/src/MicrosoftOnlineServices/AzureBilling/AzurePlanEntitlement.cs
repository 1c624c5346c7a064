/*
 * Plain data holder for an entitlement: id, friendly name, status and subscription id, all
 * strings.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    public class AzurePlanEntitlement
    {
        public string Id { get; set; }
        public string FriendlyName { get; set; }
        public string Status { get; set; }
        public string SubscriptionId { get; set; }
    }
}
