using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PartnerInvoices (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PartnerInvoicesEntity
    {
        [Key]
        public string Id { get; set; }
        public DateTimeOffset InvoiceDate { get; set; }
        public string CurrencyCode { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public DateTimeOffset BillingPeriodStartDate { get; set; }
        public DateTimeOffset BillingPeriodEndDate { get; set; }
        public string PdfDownloadLink { get; set; }
        public bool AllowBilling { get; set; }
        public bool Billed { get; set; }
    }
}
