using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PartnerInvoiceItems (TalleRex.EnterpriseServer.DataBase's migrations 4404 and 4411): a line of a Partner Center invoice;
    /// ProductQualifiers holds the qualifiers comma-joined (EsMapper).
    /// </summary>
    public partial class PartnerInvoiceItemsEntity
    {
        [Key]
        public int Id { get; set; }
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
        public decimal? UnitPrice { get; set; }
        public double? Quantity { get; set; }
        public decimal? Subtotal { get; set; }
        public decimal? TaxTotal { get; set; }
        public decimal? Total { get; set; }
        public string Currency { get; set; }
        public string PriceAdjustmentDescription { get; set; }
        public string PublisherName { get; set; }
        public string PublisherId { get; set; }
        public string SubscriptionDescription { get; set; }
        public string SubscriptionId { get; set; }
        public DateTimeOffset? ChargeStartDate { get; set; }
        public DateTimeOffset? ChargeEndDate { get; set; }
        public string TermAndBillingCycle { get; set; }
        public decimal? EffectiveUnitPrice { get; set; }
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
        public string ProductQualifiers { get; set; }
        public string PromotionId { get; set; }
        public string ProductCategory { get; set; }
        public int? AzureEcInvoiceId { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(InvoiceNumber))] public PartnerInvoicesEntity InvoiceNumberNavigation { get; set; }
    }
}
