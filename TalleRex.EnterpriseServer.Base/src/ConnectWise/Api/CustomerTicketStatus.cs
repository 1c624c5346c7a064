/*
 * Customer ticket stages 0 to 5, in listed order from New through Closed.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum CustomerTicketStatus
    {
        New = 0,
        Progress = 1,
        Scheduled = 2,
        Waiting = 3,
        Resolved = 4,
        Closed = 5
    }
}
