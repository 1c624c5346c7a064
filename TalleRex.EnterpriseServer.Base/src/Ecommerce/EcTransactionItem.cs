/*
 * Holds one row of a transaction list: invoice number, date, type, amount, unpaid amount,
 * subscription products, payment profile, comment, and transaction id or check number text.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcTransactionItem
    {
        public int Id { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public decimal Amount { get; set; }
        public decimal Unpaid { get; set; }
        public string SubscriptionProducts { get; set; }
        public string PaymentProfile { get; set; }
        public string Comment { get; set; }
        public string TransactionIdCheckNumber { get; set; }
    }
}
