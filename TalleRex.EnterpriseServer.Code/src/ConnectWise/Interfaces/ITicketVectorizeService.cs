/*
 * Vectorizes tickets as a batch or one at a time, re-vectorizes one ticket by string id, and
 * vectorizes core contextual content of the latest tickets.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

public interface ITicketVectorizeService
{
    // Main flow
    Task VectorizeTickets(List<TicketIndex> tickets);
    Task VectorizeTicket(TicketIndex item);
    Task ReVectorizeTicket(string ticketId);
    Task VectorizeCoreContextualContentOfLatestTickets();
}
