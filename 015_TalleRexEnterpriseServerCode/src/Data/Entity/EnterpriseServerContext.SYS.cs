using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>Tables SecretsAtRestConverter converts: service settings, schedule parameters, invitations, registrar domains.</summary>
    public partial class EnterpriseServerContext
    {
        public DbSet<ServicePropertiesEntity> ServiceProperties { get; set; }
        public DbSet<ScheduleTaskParametersEntity> ScheduleTaskParameters { get; set; }
        public DbSet<ScheduleParametersEntity> ScheduleParameters { get; set; }
        public DbSet<PeerInvitationsEntity> PeerInvitations { get; set; }
        public DbSet<DomainRegistrarDomainsEntity> DomainRegistrarDomains { get; set; }
    }
}
