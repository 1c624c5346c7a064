/*
 * Ticket impact, ascending from Low 0 to High 2.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum ConnectWiseApiTicketImpact
    {
        Low,
        Medium,
        High
    }
}
