using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<EmployeeLockedWeeksEntity> EmployeeLockedWeeks { get; set; }
        public DbSet<CheckInHistoryEntity> CheckInHistory { get; set; }
        public DbSet<SkillsetDefinitionsEntity> SkillsetDefinitions { get; set; }
        public DbSet<UserSkillAssignmentsEntity> UserSkillAssignments { get; set; }
        public DbSet<SkillCertificationsEntity> SkillCertifications { get; set; }
        public DbSet<UserSkillCertificationAssignmentsEntity> UserSkillCertificationAssignments { get; set; }
        public DbSet<CertificationSkillsetAssignmentsEntity> CertificationSkillsetAssignments { get; set; }
        public DbSet<SkillsetUpdateRequestEntity> SkillsetUpdateRequests { get; set; }
    }
}
