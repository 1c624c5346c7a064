/*
 * Describes one transaction request: the payment profile to use, the amount, a purchase-order
 * number and the transaction type.
 */
namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    public class Transaction
    {
        public string PaymentProfileId { get; set; }
        public decimal Amount { get; set; }
        public string PoNumber { get; set; }
        public TransactionType TransactionType { get; set; }
    }
}
