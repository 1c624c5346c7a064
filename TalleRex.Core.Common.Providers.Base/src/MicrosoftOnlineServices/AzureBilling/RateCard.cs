/*
 * Price list with locale, currency, region, a tax-included flag and meters; the constructor starts
 * Meters as an empty list, so new cards accept Add without a null check.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class RateCard
    {
        public int Id { get; set; }
        public string Locale { get; set; }
        public string Currency { get; set; }
        public bool IsTaxIncluded { get; set; }
        public List<Meter> Meters { get; set; }
        public string Region { get; set; }

        public RateCard()
        {
            Meters = new List<Meter>();
        }
    }
}
