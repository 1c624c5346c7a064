/*
 * Links an offer id to the id of its parent offer.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class Office365OfferReference
    {
        public string OfferId { get; set; }
        public string ParentOfferId { get; set; }
    }
}
