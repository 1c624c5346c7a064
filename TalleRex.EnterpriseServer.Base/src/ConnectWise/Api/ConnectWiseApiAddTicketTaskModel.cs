/*
 * Request model for adding a task with a text to a ticket identified by its id.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiAddTicketTaskModel
    {
        public int TicketId { get; set; }

        public string Text { get; set; }
    }
}
