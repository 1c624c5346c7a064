/*
 * Meeting booking states, Pending (0) through Completed (5), with the same numbers as the first
 * six of SchedulingInvitationStatus.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public enum BookMeetingStatus
    {
        Pending = 0,
        Opened,
        Scheduled,
        Rescheduled,
        Cancelled,
        Completed,
    }
}
