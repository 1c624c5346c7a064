using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The privileged access requests OrganizationController reviews and revokes, and the Entra roles and groups they ask for.
    public partial class EnterpriseServerContext
    {
        public DbSet<PrivilegedAccessManagementRequestEntity> PrivilegedAccessManagementRequest { get; set; }
        public DbSet<PamRequestEntraRolesEntity> PamRequestEntraRoles { get; set; }
        public DbSet<PamRequestEntraGroupsEntity> PamRequestEntraGroups { get; set; }
    }
}
