using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<McpServersEntity> McpServers { get; set; }
        public DbSet<OrganizationMcpServersEntity> OrganizationMcpServers { get; set; }
    }
}
