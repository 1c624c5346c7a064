/*
 * One price tier starting at a minimum value, with an optional upper bound. The parameterless
 * constructor lets serializers create it, and Meter falls back to the lowest Price.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class Rate
    {
        public Rate(double minimumValue, double price)
        {
            MinimumValue = minimumValue;
            Price = price;
        }

        public Rate() {}

        [DataMember]
        public double MinimumValue { set; get; }

        [DataMember]
        public virtual double? MaximumValue { set; get; }

        [DataMember]
        public double Price { set; get; }
    }
}
