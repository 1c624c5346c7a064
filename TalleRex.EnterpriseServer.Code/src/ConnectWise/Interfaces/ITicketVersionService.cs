/*
 * Attaches version history to ticket index entries. One method fetches it asynchronously with
 * cancellation. The other builds the result from a ticket list plus already-loaded tickets that
 * carry history.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

public interface ITicketVersionService
{
    Task<List<TicketIndexWithHistory>> GetTicketWithHistory(
        List<TicketIndex> tickets,
        CancellationToken cancellationToken);

    List<TicketIndexWithHistory> AddHistoryToTickets(
        List<TicketIndex> tickets,
        List<TicketIndexWithHistory> originalTickets);
}
