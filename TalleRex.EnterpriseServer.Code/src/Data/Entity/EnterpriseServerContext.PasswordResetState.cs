using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // Pending password resets and their archive (UserPasswordExpirationNotificationTask).
        public DbSet<ExchangeAccountPasswordResetStateEntity> ExchangeAccountPasswordResetState { get; set; }
        public DbSet<ExchangeAccountPasswordResetStateArchiveEntity> ExchangeAccountPasswordResetStateArchive { get; set; }
    }
}
