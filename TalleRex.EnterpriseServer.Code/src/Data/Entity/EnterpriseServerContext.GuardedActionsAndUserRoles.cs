using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<PublicSuffixListEntity> PublicSuffixList { get; set; }
        public DbSet<EmailActionApprovalRequestEntity> EmailActionApprovalRequest { get; set; }
        public DbSet<GuardedActionExecutionEntity> GuardedActionExecution { get; set; }
        public DbSet<SocIncidentInvestigationEntity> SocIncidentInvestigation { get; set; }
        public DbSet<UserRolesEntity> UserRoles { get; set; }
        public DbSet<UserRoleAssignmentsEntity> UserRoleAssignments { get; set; }
        public DbSet<UserRoleAssignmentHistoryEntity> UserRoleAssignmentHistory { get; set; }
        public DbSet<UserRoleComplianceStatusEntity> UserRoleComplianceStatus { get; set; }
    }
}
