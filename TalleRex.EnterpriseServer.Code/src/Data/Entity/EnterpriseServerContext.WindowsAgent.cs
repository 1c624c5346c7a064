using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The Windows agent's and device diagnosis' tables.
    public partial class EnterpriseServerContext
    {
        public DbSet<DeviceDiagnosticBundlesEntity> DeviceDiagnosticBundles { get; set; }
        public DbSet<DeviceDiagnosticAnalysesEntity> DeviceDiagnosticAnalyses { get; set; }
        public DbSet<DeviceDiagnosticFindingSignaturesEntity> DeviceDiagnosticFindingSignatures { get; set; }
        public DbSet<DeviceDiagnosticAnalysisFeedbackEntity> DeviceDiagnosticAnalysisFeedback { get; set; }
        public DbSet<DeviceAutoDeepDiveStateEntity> DeviceAutoDeepDiveState { get; set; }
        public DbSet<DeviceLocalUserMemberOfEntity> DeviceLocalUserMemberOf { get; set; }
        public DbSet<DeviceLocalUserEntity> DeviceLocalUser { get; set; }
        public DbSet<DeviceLocalGroupEntity> DeviceLocalGroup { get; set; }
        public DbSet<AgentModelsEntity> AgentModels { get; set; }
        public DbSet<IntuneDeviceTemplateEntity> IntuneDeviceTemplate { get; set; }
        public DbSet<IntuneDeviceTemplateSettingEntity> IntuneDeviceTemplateSetting { get; set; }
        public DbSet<IntuneSettingsCatalogEntity> IntuneSettingsCatalog { get; set; }

        // The relationships no key column states: a group membership names its user and group by the device and
        // their SIDs. (The one OnModelCreating of the context: other parts' configuration goes here too.)
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<DeviceLocalUserMemberOfEntity>()
                .HasOne(m => m.DeviceLocalUser).WithMany()
                .HasForeignKey(m => new { m.DeviceId, m.UserSID })
                .HasPrincipalKey(u => new { u.DeviceId, u.SID });
            modelBuilder.Entity<DeviceLocalUserMemberOfEntity>()
                .HasOne(m => m.DeviceLocalGroup).WithMany()
                .HasForeignKey(m => new { m.DeviceId, m.GroupSID })
                .HasPrincipalKey(g => new { g.DeviceId, g.SID });
            modelBuilder.Entity<DeviceEntity>()
                .HasMany(d => d.NotificationGroup).WithMany(g => g.Device)
                .UsingEntity("NotificationGroupDevices",
                    r => r.HasOne(typeof(NotificationGroupsEntity)).WithMany().HasForeignKey("NotificationGroupId"),
                    l => l.HasOne(typeof(DeviceEntity)).WithMany().HasForeignKey("DeviceId"));
            modelBuilder.Entity<ScheduleEntity>()
                .HasMany(s => s.NotificationGroup).WithMany()
                .UsingEntity("NotificationGroupSchedules",
                    r => r.HasOne(typeof(NotificationGroupsEntity)).WithMany().HasForeignKey("NotificationGroupId"),
                    l => l.HasOne(typeof(ScheduleEntity)).WithMany().HasForeignKey("ScheduleId"));
            modelBuilder.Entity<DeviceEntity>()
                .HasMany(d => d.Application).WithMany(a => a.Device)
                .UsingEntity("ApplicationsDevices",
                    r => r.HasOne(typeof(ApplicationsEntity)).WithMany().HasForeignKey("ApplicationId"),
                    l => l.HasOne(typeof(DeviceEntity)).WithMany().HasForeignKey("DeviceId"));
        }
    }
}
