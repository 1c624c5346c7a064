/*
 * Invitation link state: Active (0, the default), then Invalid, Expired, Cancelled and
 * TicketClosed (1 to 4).
 */
namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public enum SchedulingInvitationLinkState
    {
        Active = 0,
        Invalid = 1,
        Expired = 2,
        Cancelled = 3,
        TicketClosed = 4,
    }
}
