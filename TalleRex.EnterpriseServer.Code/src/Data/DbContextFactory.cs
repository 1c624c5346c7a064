using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Data
{
    /// <summary>
    /// Hands out a new EnterpriseServerContext on the server's connection string for each call; the
    /// caller disposes it.
    /// </summary>
    public class DbContextFactory : IDbContextFactory
    {
        public EnterpriseServerContext Create() => new EnterpriseServerContext();
    }
}
