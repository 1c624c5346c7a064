/*
 * Declares one asynchronous peer username migration, which takes a dryRun flag and returns a
 * PeerUsernameMigrationResult.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

public interface IPeerUsernameMigrationService
{
	Task<PeerUsernameMigrationResult> MigratePeerUsernamesAsync(bool dryRun);
}
