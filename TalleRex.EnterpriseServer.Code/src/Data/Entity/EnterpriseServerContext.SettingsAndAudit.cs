using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<SystemSettingsEntity> SystemSettings { get; set; }
        public DbSet<ObjectAuditLogEntity> ObjectAuditLog { get; set; }
        public DbSet<AuditLogDecryptedEntity> AuditLogDecrypted { get; set; }
        public DbSet<ExchangeAccountsDecryptedEntity> ExchangeAccountsDecrypted { get; set; }
        public DbSet<SchedulingGroupsEntity> SchedulingGroups { get; set; }
        public DbSet<DeletedPeersEntity> DeletedPeers { get; set; }
    }
}
