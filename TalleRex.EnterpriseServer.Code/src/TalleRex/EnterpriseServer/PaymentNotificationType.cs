/*
 * Four payment notification kinds; Success is 0 and InvoicesOnly is 3.
 */
namespace TalleRex.EnterpriseServer
{
    public enum PaymentNotificationType
    {
        Success,
        Falure,
        PackageSuspended,
        InvoicesOnly
    }
}
