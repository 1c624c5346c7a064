/*
 * Holds a balance transaction for a user and subscription: amount, balance before and after, type
 * and state, optional payment profile, external transaction id, check number and invoice date.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EsTransaction
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }
        public decimal Amount { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal StartBalance { get; set; }
        public decimal EndBalance { get; set; }
        public EsTransactionType TransactionType { get; set; }
        public string Comment { get; set; }
        public int? PaymentProfileId { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// An array, so one transaction can carry several attachments.
        /// </summary>
        public int[] AttachmentId { get; set; }
        public string CheckNumber { get; set; }
        public EsTransactionState TransactionState { get; set; }
        public DateTimeOffset? InvoiceDate { get; set; }
    }
}
