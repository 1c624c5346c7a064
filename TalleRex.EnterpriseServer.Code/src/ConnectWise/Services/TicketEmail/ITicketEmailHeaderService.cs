/*
 * Asynchronously gets the email headers for one ticket, identified by item id and ticket id.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;

public interface ITicketEmailHeaderService
{
    Task<TicketEmailHeaders> GetTicketEmailHeadersAsync(int itemId, int ticketId);
}
