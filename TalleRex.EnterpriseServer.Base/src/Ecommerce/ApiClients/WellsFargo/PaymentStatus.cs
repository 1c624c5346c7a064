/*
 * ACH payment states; the default 0 is PROCESSED, and Undefined is 3.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public enum PaymentStatus
    {
        PROCESSED,
        PENDING,
        EXCEPTION,
        Undefined
    }
}
