using System;

// Result types that the provider interfaces name.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class NewCommercePrice
    {
        // Office365LicensesController groups price rows by these (offer id "ProductId/SkuId[/TermDuration/BillingPlan]").
        public string ProductId { get; set; }

        public string SkuId { get; set; }

        public string TermDuration { get; set; }

        public string BillingPlan { get; set; }

        public bool IsTrial { get; set; }

        public DateTime EffectiveStartDate { get; set; }

        public DateTime EffectiveEndDate { get; set; }

        // MicrosoftOnlineServicesController.ImportNewCommerceOffers copies these onto the offer's prices.
        public string Currency { get; set; }

        public decimal ErpPrice { get; set; }

        public decimal UnitPrice { get; set; }
    }
}
