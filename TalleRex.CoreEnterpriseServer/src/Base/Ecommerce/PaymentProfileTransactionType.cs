/*
 * Transaction kinds for payment profiles, numbered implicitly from Credit at 0.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public enum PaymentProfileTransactionType
    {
        Credit,
        Payment,
        OfflinePayment,
        AdjustmentDebit,
        AdjustmentCredit
    }
}
