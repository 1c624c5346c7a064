using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>
    /// The tables the PeerRolesSecurity access checks read (audit logs, peer role reshares, locations, hosting spaces).
    /// </summary>
    public partial class EnterpriseServerContext
    {
        public DbSet<AuditLogEntity> AuditLog { get; set; }
        public DbSet<AuditLogArchiveEntity> AuditLogArchive { get; set; }
        public DbSet<PeerRoleResharesEntity> PeerRoleReshares { get; set; }
        public DbSet<OrganizationLocationsEntity> OrganizationLocations { get; set; }
        public DbSet<PackagesEntity> Packages { get; set; }
    }
}
