using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        public DbSet<O365UserLicensesEntity> O365UserLicenses { get; set; }
        public DbSet<PartnerInvoiceItemsEntity> PartnerInvoiceItems { get; set; }
    }
}
