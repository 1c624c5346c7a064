using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<PartnerInvoicesEntity> PartnerInvoices { get; set; }
        public DbSet<AzureSubscriptionsEntity> AzureSubscriptions { get; set; }
    }
}
