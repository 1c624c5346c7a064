/*
 * Account transactions that record amount, time, balance before and after, type, comment,
 * transaction id, attachment ids and check number. A payment-profile transaction has the same
 * balance fields but its own type enum and a required profile id.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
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
        /// <summary>
        /// Nullable here, while PaymentProfileTransaction requires it; the string TransactionId is
        /// separate from the int Id.
        /// </summary>
        public int? PaymentProfileId { get; set; }
        public string TransactionId { get; set; }
        public int[] AttachmentId { get; set; }
        public string CheckNumber { get; set; }
    }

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
        public int? TransactionPaymentProfileId { get; set; }
        public int? SubscriptionId { get; set; }
    }
}
