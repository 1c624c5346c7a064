/*
 * Slot booking state: Available 0 (the default), Booked 1, Blocked 2.
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public enum BookingType
    {
        Available   = 0,
        Booked      = 1,
        Blocked     = 2
    }
}
