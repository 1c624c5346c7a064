using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<ConnectWiseOversizedMailboxEntity> ConnectWiseOversizedMailbox { get; set; }
        public DbSet<SharePointOnlineStorageTicketEntity> SharePointOnlineStorageTickets { get; set; }
        public DbSet<SharePointOnlineStorageOpportunityEntity> SharePointOnlineStorageOpportunities { get; set; }
    }
}
