/*
 * Exposes one authorized POST action that hands Peer username migration to the injected migration
 * service and returns the service's result object unchanged. The dryRun flag from the request is
 * forwarded as is; the controller itself keeps no state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize, Route("[controller]/[action]")]
    public class esPeerUsernameMigrationController : ControllerBase
    {
        private readonly IPeerUsernameMigrationService _migrationService;

        public esPeerUsernameMigrationController(IPeerUsernameMigrationService migrationService)
        {
            _migrationService = migrationService;
        }

        /// <summary>
        /// Migrates Peer usernames.
        /// </summary>
        /// <param name="dryRun">If true, only returns report without making changes</param>
        /// <returns>Migration result</returns>
        [HttpPost, Access(PeerPerm.NewUsers, RoleAccessType.NotificationsAndAlerts)]
        public async Task<PeerUsernameMigrationResult> MigratePeerUsernames(bool dryRun = false)
        {
            // dryRun defaults to false when the request omits it, so an empty request runs the
            // migration in non-dry-run mode. The result is returned once the service task
            // completes.
            return await _migrationService.MigratePeerUsernamesAsync(dryRun);
        }
    }
}
