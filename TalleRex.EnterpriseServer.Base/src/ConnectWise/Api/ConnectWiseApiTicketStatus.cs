/*
 * Ticket status reference: an id and a name.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketStatus
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
