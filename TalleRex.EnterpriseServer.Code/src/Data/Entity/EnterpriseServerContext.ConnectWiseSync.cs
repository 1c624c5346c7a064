using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Sets the ConnectWise sync/SOC intake and ManageEngine SDP files read.
    public partial class EnterpriseServerContext
    {
        public DbSet<ConnectWiseRiskDetectionTicketsEntity> ConnectWiseRiskDetectionTickets { get; set; }
        public DbSet<ManageEngineSdpConnectWiseTicketEntity> ManageEngineSdpConnectWiseTicket { get; set; }
        public DbSet<ManageEngineSdpConnectWiseMappingEntity> ManageEngineSdpConnectWiseMapping { get; set; }
        public DbSet<ManageEngineSdpConnectWiseTicketNoteEntity> ManageEngineSdpConnectWiseTicketNote { get; set; }
    }
}
