using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // Tables the sign-in controllers read and write.
    public partial class EnterpriseServerContext
    {
        public DbSet<ExchangeAccountsExternalLoginsEntity> ExchangeAccountsExternalLogins { get; set; }
        public DbSet<UsersExternalLoginsEntity> UsersExternalLogins { get; set; }
        public DbSet<UserJwtRefreshTokensEntity> UserJwtRefreshTokens { get; set; }
    }
}
