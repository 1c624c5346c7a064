/*
 * Extends Rate with an optional upper bound and a margin percent; the three-argument constructor
 * sets the bounds and price but leaves MarginPercent at zero.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class ConsumedRate : Rate
    {
        public double? MaximumValue { get; set; }
        public double MarginPercent { get; set; }

        public ConsumedRate() {}

        public ConsumedRate(double minimumValue, double? maximumValue, double price)
        {
            this.MinimumValue = minimumValue;
            this.MaximumValue = maximumValue;
            this.Price = price;
        }
    }
}
