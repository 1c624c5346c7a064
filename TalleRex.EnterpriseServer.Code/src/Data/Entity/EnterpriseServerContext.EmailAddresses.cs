using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Exchange Online error translation's lookup table.
    public partial class EnterpriseServerContext
    {
        public DbSet<ExchangeAccountEmailAddressesEntity> ExchangeAccountEmailAddresses { get; set; }
    }
}
