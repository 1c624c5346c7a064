/*
 * Ticket subtype reference: an id and a name.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketSubType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
