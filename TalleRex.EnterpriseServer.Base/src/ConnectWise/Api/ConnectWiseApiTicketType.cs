/*
 * A ticket type, holding its numeric id and display name.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
