/*
 * Ticket item reference: an id and a name.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketItem
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
