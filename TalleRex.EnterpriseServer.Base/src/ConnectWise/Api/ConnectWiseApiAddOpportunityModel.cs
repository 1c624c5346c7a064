/*
 * Request model for adding an opportunity linked to a ticket: carries the ticket id, text, and the
 * status, stage and type names as plain strings.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiAddOpportunityModel
    {
        public int TicketId { get; set; }

        public string Text { get; set; }

        public string Status { get; set; }

        public string Stage { get; set; }

        public string Type { get; set; }
    }
}
