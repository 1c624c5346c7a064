using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<TimeEntriesEntity> TimeEntries { get; set; }
        public DbSet<TimeEntryPointsEntity> TimeEntryPoints { get; set; }
        public DbSet<TimeEntryLinksEntity> TimeEntryLinks { get; set; }
        public DbSet<ExchangeAccountsEntity> ExchangeAccounts { get; set; }
        public DbSet<CheckInApprovalRequestsEntity> CheckInApprovalRequests { get; set; }
    }
}
