using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EmailRouteConnectors: an Exchange Online inbound connector (by its identity) attached to an email
    /// security route (EmailSecurityRoute.ID; TalleRex.EnterpriseServer.DataBase's Migration 4598 deletes a route's rows with the route). A connector
    /// is attached to a route once, so the pair is the key.
    /// </summary>
    [PrimaryKey(nameof(EmailRouteId), nameof(ConnectorIdentity))]
    public partial class EmailRouteConnectorsEntity
    {
        public int EmailRouteId { get; set; }
        public string ConnectorIdentity { get; set; }
    }
}
