/*
 * Serves the Public Suffix List over HTTP: reading its current info, checking a text of local
 * additions, and triggering a sync. Reading and checking need Read on DnsServersManagement, while
 * syncing needs Update and the EnterpriseServer account context. A sync runs inside a background
 * task started on the task manager. It logs who asked, the versions and rule counts, then the
 * outcome, and returns the sync result to the caller.
 */
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esPublicSuffixListController : ControllerBase
    {
        /// <summary>
        /// These three dependencies come in through the constructor and are shared by all actions
        /// of a request.
        /// </summary>
        private IPublicSuffixList _publicSuffixList;
        private ITaskManager _taskManager;
        private SecurityContext _securityContext;


        public esPublicSuffixListController(IPublicSuffixList publicSuffixList, ITaskManager taskManager, SecurityContext securityContext)
        {
            _publicSuffixList = publicSuffixList;
            _taskManager = taskManager;
            _securityContext = securityContext;
        }

        [HttpPost]
        [AccessAttribute(TalleRex.Base.Access.PeerPerm.DnsServersManagement, PeerRoles.RoleAccessType.Read)]
        public TalleRex.EnterpriseServer.Base.DnsServers.PublicSuffixListInfo GetPublicSuffixListInfo()
        {
            return _publicSuffixList.GetInfo();
        }

        [HttpPost]
        [AccessAttribute(TalleRex.Base.Access.PeerPerm.DnsServersManagement, PeerRoles.RoleAccessType.Read)]
        public List<string> ValidatePublicSuffixLocalAdditions(string additions)
        {
            // The parsed rules are ignored here; only the invalid entries come back, so an empty
            // list means every line was accepted.
            PublicSuffixRules.ParseLocalAdditions(additions, out List<string> invalidEntries);

            return invalidEntries;
        }

        /// <summary>
        /// Unlike the two read actions, this one needs Update permission and is limited to the
        /// EnterpriseServer account context.
        /// </summary>
        [HttpPost]
        [AccessAttribute(TalleRex.Base.Access.PeerPerm.DnsServersManagement, PeerRoles.RoleAccessType.Update, AccountTypes = TalleRex.Base.Access.PeerPermContext.EnterpriseServer)]
        public async Task<TalleRex.EnterpriseServer.Base.DnsServers.PublicSuffixSyncResult> SyncPublicSuffixList()
        {
            using RunningBackgroundTask task = _taskManager.StartTask("DNS", "PUBLIC_SUFFIX_SYNC");

            // Without an authenticated identity the sync is recorded as requested by an empty
            // name, not null.
            string modifiedBy = _securityContext.User?.Identity?.Name ?? string.Empty;

            // These task writes go to the task started above, which is disposed when the method
            // returns.
            _taskManager.Write("Requested by: {0}", modifiedBy);

            TalleRex.EnterpriseServer.Base.DnsServers.PublicSuffixSyncResult result = await _publicSuffixList.SyncAsync(modifiedBy);

            // When VersionAfter is null, the log shows
            // PublicSuffixListService.Describe(result.Info) in its place. Missing Info logs both
            // rule counts as 0, formatted with the invariant culture.
            _taskManager.Write("Version before: {0}, version after: {1}, changed: {2}, ICANN rules: {3}, private rules: {4}",
               result.VersionBefore ?? string.Empty,
               result.VersionAfter ?? PublicSuffixListService.Describe(result.Info),
               result.Changed.ToString(),
               (result.Info?.IcannRuleCount ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture),
               (result.Info?.PrivateRuleCount ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture));

            // A failed sync is logged as a task error, yet the result is still returned normally
            // rather than thrown.
            if (result.Success)
                _taskManager.Write("{0}", result.Message);
            else
                _taskManager.WriteError("Public Suffix List sync failed: {0}", result.Message);

            // Callers get the full result, including Success and Message, so they must check
            // Success themselves.
            return result;
        }
    }
}
