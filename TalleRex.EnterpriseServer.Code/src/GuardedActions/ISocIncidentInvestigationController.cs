/*
 * Saves and reads an incident investigation per item and ticket, records the caller on save, and
 * builds a URL for a ticket.
 */
using TalleRex.EnterpriseServer.Base.GuardedActions;
using Microsoft.Extensions.Configuration;


namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public interface ISocIncidentInvestigationController
    {
        void Save(int itemId, int ticketId, string investigation, GuardedActionCaller caller);
        SocIncidentInvestigationInfo Get(int itemId, int ticketId);
        string TicketUrl(int ticketId);
    }
}
