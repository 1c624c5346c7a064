using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>The organization service levels, e-mail signature groups and baseline policy setting states and pending active user requests (OrganizationController).</summary>
    public partial class EnterpriseServerContext
    {
        public DbSet<OrganizationServiceLevelsEntity> OrganizationServiceLevels { get; set; }
        public DbSet<EmailSignatureGroupsEntity> EmailSignatureGroups { get; set; }
        public DbSet<SecurityComplianceBaselinePolicySettingStateEntity> SecurityComplianceBaselinePolicySettingState { get; set; }
        public DbSet<PendingActiveUserRequestsEntity> PendingActiveUserRequests { get; set; }
    }
}
