/*
 * Gateway transaction kind: AuthCaptureTransaction 0 by default, RefundTransaction 1.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public enum TransactionType
    {
        AuthCaptureTransaction = 0,
        RefundTransaction = 1
    }
}
