using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // UltiProController: the ConnectWise tickets opened for UKG terminated/on-leave users, the per-account
        // "do not disable" exclusion (both created by TalleRex.EnterpriseServer.DataBase Migration 5041) and the accounts' mailbox archives.
        public DbSet<UkgDeleteUserTicketsEntity> UkgDeleteUserTickets { get; set; }
        public DbSet<ExchangeAccountUkgSettingsEntity> ExchangeAccountUkgSettings { get; set; }
        public DbSet<ExchangeAccountsArchivesEntity> ExchangeAccountsArchives { get; set; }
    }
}
