/*
 * Customer ticket priority, ascending from Low 0 to Critical 3.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum CustomerTicketPriority
    {
        Low = 0,
        Medium = 1,
        High = 2,
        Critical = 3
    }
}
