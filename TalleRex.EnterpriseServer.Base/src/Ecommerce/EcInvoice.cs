/*
 * Holds the header of an invoice: owner, optional subscription, amount, unpaid amount, taxes and
 * comment.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcInvoice
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int? SubscriptionId { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsAzure { get; set; }

        /// <summary>
        /// Uses InvoiceDate's clock time as written, dropping its offset, when set; otherwise
        /// CreatedAt.
        /// </summary>
        public DateTime Date => (InvoiceDate?.DateTime) ?? CreatedAt;
        public decimal? Amount { get; set; }
        public decimal? UnpaidAmount { get; set; }
        public string Comment { get; set; }

        public decimal? TaxesAmount { get; set; }
        public DateTimeOffset? InvoiceDate { get; set; }
    }
}
