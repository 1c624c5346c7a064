using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// An Azure offer and its portal link.
    /// </summary>
    public class AzureOffer
    {
        /// <summary>
        /// Azure Offer ID
        /// </summary>
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Azure Management Portal Offer URL (can be used hyperlink to Offer details.)
        /// </summary>
        public string OfferUrl { get; set; }
    }
}
