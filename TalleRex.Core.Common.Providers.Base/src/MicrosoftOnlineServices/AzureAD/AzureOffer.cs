/*
 * Plain data holder for an offer's identifier, display name and URL string.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AzureOffer
    {
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public string OfferUrl { get; set; }
    }
}
