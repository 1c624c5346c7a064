/*
 * The ticket-creation fields plus the Id of the ticket to update.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiUpdateTicketModel : ConnectWiseApiCreateTicketModel
    {
        public int Id { get; set; }
    }
}
