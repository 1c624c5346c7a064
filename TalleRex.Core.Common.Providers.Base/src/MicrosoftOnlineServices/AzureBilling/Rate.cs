/*
 * One price tier: a minimum value, a price and an optional maximum, which is virtual; the
 * two-argument constructor sets only minimum and price.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class Rate
    {
        public Rate(double minimumValue, double price)
        {
            MinimumValue = minimumValue;
            Price = price;
        }

        public Rate()
        {
        }
        public double MinimumValue { get; set; }
        public virtual double? MaximumValue { get; set; }
        public double Price { get; set; }
    }
}
