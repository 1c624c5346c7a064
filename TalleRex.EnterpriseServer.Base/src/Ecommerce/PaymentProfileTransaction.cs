/*
 * Holds a transaction on a payment profile: amount, balance before and after, type, comment,
 * external id and attachment ids.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class PaymentProfileTransaction
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public decimal Amount { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal StartBalance { get; set; }
        public decimal EndBalance { get; set; }
        public PaymentProfileTransactionType TransactionType { get; set; }
        public string Comment { get; set; }
        public int PaymentProfileId { get; set; }
        public string TransactionId { get; set; }
        public int[] AttachmentId { get; set; }
        /// <summary>
        /// Unlike PaymentProfileId, both of these may be unset.
        /// </summary>
        public int? TransactionPaymentProfileId { get; set; }
        public int? SubscriptionId { get; set; }
    }
}
