using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The scheduler's tables (SchedulerHeartbeat: instance heartbeats, master lease, schedule claims).
        public DbSet<ScheduleEntity> Schedule { get; set; }
        public DbSet<SchedulerInstancesEntity> SchedulerInstances { get; set; }
        // SystemPeerRolesSync (TalleRex.EnterpriseServer SystemPeerRolesStartupService): the permission rows of the peer roles.
        public DbSet<PeerRoleModulesEntity> PeerRoleModules { get; set; }
    }
}
