/*
 * Ticket priority, ascending from Info 0 to Emergency 4.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public enum TicketPriority
    {
        Info = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Emergency = 4
    }
}
