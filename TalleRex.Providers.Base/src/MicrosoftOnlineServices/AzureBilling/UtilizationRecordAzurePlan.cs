using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class UtilizationRecordAzurePlan : UtilizationRecord
    {
        [DataMember]
        public double BillingTotal { get; set; }

        [DataMember]
        public string SubscriptionId { get; set; }

        /// <summary>
        /// Single precision, unlike BillingTotal, so expect rounding beyond about seven significant
        /// digits.
        /// </summary>
        [DataMember]
        public float EffectiveUnitPrice { get; set; }

        [DataMember]
        public string Currency { set; get; }

        [DataMember]
        public decimal RateOfPartnerEarnedCredit { get; set; }

        /// <summary>The customer (tenant) the record belongs to, when one call returns the records of all customers (V2).</summary>
        [DataMember]
        public string CustomerId { get; set; }
    }
}
