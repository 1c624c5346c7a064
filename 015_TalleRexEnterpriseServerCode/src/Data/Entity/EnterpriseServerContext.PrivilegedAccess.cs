using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The privileged access requests OrganizationController changes the current access status of.
    public partial class EnterpriseServerContext
    {
        public DbSet<PrivilegedAccessManagementRequestEntity> PrivilegedAccessManagementRequest { get; set; }
    }
}
