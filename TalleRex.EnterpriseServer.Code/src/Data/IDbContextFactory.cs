/*
 * Declares one method, Create, for obtaining an EnterpriseServerContext.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public interface IDbContextFactory
    {
        EnterpriseServerContext Create();
    }
}
