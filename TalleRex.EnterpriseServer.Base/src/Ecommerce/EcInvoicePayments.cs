/*
 * Records the amount of one transaction applied to one invoice for a user.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcInvoicePayments
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int InvoiceId { get; set; }
        public int TransactionId { get; set; }
        public decimal Amount { get; set; }
    }
}
