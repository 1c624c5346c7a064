using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>The organization service levels and e-mail signature groups (OrganizationController).</summary>
    public partial class EnterpriseServerContext
    {
        public DbSet<OrganizationServiceLevelsEntity> OrganizationServiceLevels { get; set; }
        public DbSet<EmailSignatureGroupsEntity> EmailSignatureGroups { get; set; }
    }
}
