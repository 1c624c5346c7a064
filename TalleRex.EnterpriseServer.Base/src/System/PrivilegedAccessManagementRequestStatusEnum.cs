/*
 * PAM request state, Pending 1 to Withdrawn 5; the default zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.System
{
    public  enum PrivilegedAccessManagementRequestStatusEnum
    {
        Pending=1,
        Approved=2,
        Declined=3,
        Expired=4,
        Withdrawn=5
    }
}
