/*
 * Pairs the result of a ticket lookup with the ticket it found, if any. Both values are set once
 * in the constructor and cannot change.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public sealed class ConnectWiseTicketLookup
{
    public ConnectWiseTicketLookup(
        ConnectWiseTicketLookupOutcome outcome,
        ConnectWiseApiTicket? ticket)
    {
        Outcome = outcome;
        Ticket = ticket;
    }

    public ConnectWiseTicketLookupOutcome Outcome { get; }

    public ConnectWiseApiTicket? Ticket { get; }
}
