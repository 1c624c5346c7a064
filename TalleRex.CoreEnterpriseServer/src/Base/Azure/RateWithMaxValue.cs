/*
 * Extends Rate with an optional upper bound and a margin percentage for tiered pricing.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    [AutoDataContract]
    public class RateWithMaxValue : Rate
    {
        [DataMember]
        public override double? MaximumValue { get; set; }
        [DataMember]
        public double MarginPercent { get; set; }

        /// <summary>
        /// This is Price marked up by MarginPercent: price 2 with 15 gives 2 × 115 / 100 = 2.3.
        /// </summary>
        [DataMember]
        public double PriceWithMargin => base.Price * (100 + MarginPercent) / 100;

        public RateWithMaxValue()
        {
        }

        public RateWithMaxValue(double minimumValue, double? maximumValue, double price)
        {
            base.MinimumValue = minimumValue;
            // A null maximum leaves the tier open-ended when ConsumedReportItem bills it.
            MaximumValue = maximumValue;
            base.Price = price;
        }
    }
}
