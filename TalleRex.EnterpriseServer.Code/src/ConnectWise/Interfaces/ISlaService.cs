/*
 * Asynchronously computes the SLA score for one ticket index entry.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

public interface ISlaService
{
    Task SlaScoring(TicketIndex ticket);
}
