/*
 * Transaction state; the default 0 is Success, then Pending 1 and Failed 2.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public enum EsTransactionState
    {
        Success = 0,
        Pending = 1,
        Failed = 2
    }
}
