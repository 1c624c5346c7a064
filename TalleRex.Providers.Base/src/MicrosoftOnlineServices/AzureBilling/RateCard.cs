/*
 * Rate card data contract: locale, currency, tax flag and region around a list of Meters. The
 * constructor starts Meters empty, so a new card can take meters without a null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class RateCard
    {
        [DataMember]
        public int Id { set; get; }

        [DataMember]
        public string Locale { set; get; }

        [DataMember]
        public string Currency { set; get; }

        [DataMember]
        public bool IsTaxIncluded { set; get; }

        [DataMember]
        public List<Meter> Meters { set; get; }

        [DataMember]
        public string Region { set; get; }

        public RateCard()
        {
            Meters = new List<Meter>();
        }
    }
}
