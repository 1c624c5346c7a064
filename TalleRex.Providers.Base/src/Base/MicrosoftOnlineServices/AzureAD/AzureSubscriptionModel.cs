using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Id is the fully qualified path. SubscriptionId is only the bare id, so the two are not
    /// interchangeable.
    /// </summary>
    public class AzureSubscriptionModel
    {
        /// <summary>
        /// Fully qualified ID for the subscription.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Kept as the service reports it.
        /// </summary>
        public string AuthorizationSource { get; set; }
        /// <summary>
        /// The subscription ID.
        /// </summary>
        public string SubscriptionId { get; set; }
        /// <summary>
        /// The tenant ID.
        /// </summary>
        public string TenantId { get; set; }
        /// <summary>
        /// The subscription display name.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// The subscription state. 
        /// </summary>
        public string State { get; set; }
    }
}
