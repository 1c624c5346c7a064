/*
 * Price row for an offer in one currency, with a list price and an ERP price as doubles.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365OfferPrice
    {
        public int Id { get; set; }
        public string OfferId { get; set; }
        public string Currency { get; set; }
        public double ListPrice { get; set; }
        public double ErpPrice { get; set; }
    }
}
