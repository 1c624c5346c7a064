/*
 * Extends a billing rate with a serializable upper bound and a margin percentage, and exposes the
 * price with that margin applied as a computed data member.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    [DataContract]
    [AutoDataContract]
    public class RateWithMaxValue : Rate
    {
        [DataMember]
        public override double? MaximumValue { get; set; }

        [DataMember]
        public double MarginPercent { get; set; }

        [DataMember]
        public double PriceWithMargin
        {
            // Example: Price 10 and MarginPercent 15 give 10 * 115 / 100 = 11.5. The empty setter
            // discards any value arriving on deserialization, so reads always recompute the price.
            get => Price * (100 + MarginPercent) / 100;
            private set { }
        }

        public RateWithMaxValue()
        {
        }

        public RateWithMaxValue(double minimumValue, double? maximumValue, double price)
        {
            this.MinimumValue = minimumValue;
            this.MaximumValue = maximumValue;
            this.Price = price;
        }
    }
}
