/*
 * Defines a record of TelriVan and sentiment keyed by Id, and a ticket-with-history index type
 * that inherits all its fields and adds the same two.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Sentiments;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;

public class TicketAltInfo
{
    public string? Id { get; set; }
    public string? TelriVan { get; set; }
    public SentimentIndex? Sentiment { get; set; }
}

public class TicketIndexWithAltInfo : TicketIndexWithHistory
{
    public string? TelriVan { get; set; }
    public SentimentIndex? Sentiment { get; set; }

}
