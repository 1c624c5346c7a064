/*
 * Check-in request status; the default 0 is Pending, then Approved 1 and Declined 2.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum CheckInRequestStatus
    {
        Pending = 0,
        Approved = 1,
        Declined = 2
    }
}
