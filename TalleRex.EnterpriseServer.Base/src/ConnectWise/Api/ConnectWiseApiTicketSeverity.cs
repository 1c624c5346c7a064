/*
 * Ticket severity, ascending from Low 0 to High 2.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum ConnectWiseApiTicketSeverity
    {
        Low,
        Medium,
        High
    }
}
