using System;

namespace TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan
{
    /// <summary>
    /// One daily rated usage line of an unbilled invoice, read back from the JSON of the partner
    /// service's line item. No JsonProperty here, so the fields bind by name.
    /// </summary>
    public class InvoiceLineItem
    {
        public string CustomerId { get; set; }
        public string EntitlementId { get; set; }
        public DateTime UsageDate { get; set; }
        public string MeterId { get; set; }
        public string MeterName { get; set; }
        public string MeterCategory { get; set; }
        public string MeterSubCategory { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string ResourceUri { get; set; }
        public string ResourceLocation { get; set; }
        public decimal BillingPreTaxTotal { get; set; }
        public string BillingCurrency { get; set; }
        public float EffectiveUnitPrice { get; set; }
        public decimal RateOfPartnerEarnedCredit { get; set; }
        public Attributes Attributes { get; set; }
    }
}
