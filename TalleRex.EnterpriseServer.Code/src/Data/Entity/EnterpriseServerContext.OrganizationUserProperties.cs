using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The accounts' encrypted properties (hire date, birth date, ...) that OrganizationController reads and writes.
        public DbSet<OrganizationUserPropertiesEntity> OrganizationUserProperties { get; set; }
    }
}
