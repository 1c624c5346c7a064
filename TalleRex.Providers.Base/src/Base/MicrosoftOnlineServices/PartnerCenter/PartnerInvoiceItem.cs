using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    /// <summary>
    /// One line of a partner invoice (reconciliation data); its members are
    /// the columns of the enterprise server's PartnerInvoiceItems table, which the invoice lines
    /// are stored into.
    /// </summary>
    [Serializable]
    public class PartnerInvoiceItem
    {
        public string PartnerId { get; set; }

        public string CustomerId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerDomainName { get; set; }

        public string CustomerCountry { get; set; }

        public string InvoiceNumber { get; set; }

        public string MpnId { get; set; }

        public string Tier2MpnId { get; set; }

        public string OrderId { get; set; }

        public DateTimeOffset? OrderDate { get; set; }

        public string ProductId { get; set; }

        public string SkuId { get; set; }

        public string AvailabilityId { get; set; }

        public string SkuName { get; set; }

        public string ProductName { get; set; }

        public string ChargeType { get; set; }

        public double? UnitPrice { get; set; }

        public double? Quantity { get; set; }

        public double? Subtotal { get; set; }

        public double? TaxTotal { get; set; }

        public double? Total { get; set; }

        public string Currency { get; set; }

        public string PriceAdjustmentDescription { get; set; }

        public string PublisherName { get; set; }

        public string PublisherId { get; set; }

        public string SubscriptionDescription { get; set; }

        public string SubscriptionId { get; set; }

        public DateTimeOffset? ChargeStartDate { get; set; }

        public DateTimeOffset? ChargeEndDate { get; set; }

        public string TermAndBillingCycle { get; set; }

        public double? EffectiveUnitPrice { get; set; }

        public string UnitType { get; set; }

        public string AlternateId { get; set; }

        public double? BillableQuantity { get; set; }

        public string BillingFrequency { get; set; }

        public string PricingCurrency { get; set; }

        public double? PCToBCExchangeRate { get; set; }

        public DateTimeOffset? PCToBCExchangeRateDate { get; set; }

        public string MeterDescription { get; set; }

        public string ReservationOrderId { get; set; }

        public string CreditReasonCode { get; set; }

        public DateTimeOffset? SubscriptionStartDate { get; set; }

        public DateTimeOffset? SubscriptionEndDate { get; set; }

        public string ReferenceId { get; set; }

        public string[] ProductQualifiers { get; set; }

        public string PromotionId { get; set; }

        public string ProductCategory { get; set; }

        public int? AzureEcInvoiceId { get; set; }
    }
}
