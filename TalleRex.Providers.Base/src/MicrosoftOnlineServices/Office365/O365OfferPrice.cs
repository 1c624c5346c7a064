/*
 * Serialized price row for one offer in one currency, with an integer Id and both a list price and
 * an ErpPrice as doubles.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365OfferPrice
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string OfferId { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public double ListPrice { get; set; }

        [DataMember]
        public double ErpPrice { get; set; }
    }
}
