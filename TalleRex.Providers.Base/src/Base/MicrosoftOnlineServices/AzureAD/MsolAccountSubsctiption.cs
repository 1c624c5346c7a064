using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// One row of Get-MsolSubscription. GetAssignedLicenses hands each licence the rows whose
    /// ObjectId is among its SubscriptionIds.
    /// </summary>
    public class MsolAccountSubsctiption : MosSubscriptionExtra
    {
        [PsObjectProperty()]
        public string ObjectId { get; set; }
    }
}
