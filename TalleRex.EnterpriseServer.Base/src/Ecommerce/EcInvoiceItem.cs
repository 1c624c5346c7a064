/*
 * Holds one invoice line: quantity, amount, name, description, optional service period and tax
 * code, tied to a transaction and, when set, an invoice.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcInvoiceItem
    {
        public int UserId { get; set; }
        public int? InvoiceId { get; set; }
        public int TransactionId { get; set; }
        public int Quantity { get; set; }
        public decimal Amount { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string TaxCode { get; set; }
    }
}
