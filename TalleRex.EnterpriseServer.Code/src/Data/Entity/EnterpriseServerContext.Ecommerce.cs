using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<EcInvoicesEntity> EcInvoices { get; set; }
        public DbSet<EcInvoicePaymentsEntity> EcInvoicePayments { get; set; }
    }
}
