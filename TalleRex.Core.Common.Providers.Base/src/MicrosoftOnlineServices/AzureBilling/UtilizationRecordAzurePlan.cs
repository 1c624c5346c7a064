/*
 * Usage record extended with billing total, unit price, currency, subscription id and a decimal
 * partner earned credit rate.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    public class UtilizationRecordAzurePlan : UtilizationRecord
    {
        public double BillingTotal { get; set; }
        public string SubscriptionId { get; set; }
        public float EffectiveUnitPrice { get; set; }
        public string Currency { get; set; }
        public decimal RateOfPartnerEarnedCredit { get; set; }
    }
}
