/*
 * Check-in approval request kind: change request 0, overtime 1.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum CheckInApprovalRequestType
    {
        ChangeRequest = 0,
        Overtime = 1
    }
}
