using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables UserController reads and writes.
    public partial class EnterpriseServerContext
    {
        public DbSet<UserInvitationsEntity> UserInvitations { get; set; }
        public DbSet<UsersPAMShadowGroupEntity> UsersPAMShadowGroup { get; set; }
        public DbSet<UsersPIMEligibleRolesEntity> UsersPIMEligibleRoles { get; set; }
        public DbSet<UsersPIMEligibleGroupsEntity> UsersPIMEligibleGroups { get; set; }
        public DbSet<SecurityComplianceDataColumnEntity> SecurityComplianceDataColumn { get; set; }
        public DbSet<SecurityComplianceDataColumnValueEntity> SecurityComplianceDataColumnValue { get; set; }
        public DbSet<SecurityComplianceDataColumnValueHistoryEntity> SecurityComplianceDataColumnValueHistory { get; set; }
    }
}
