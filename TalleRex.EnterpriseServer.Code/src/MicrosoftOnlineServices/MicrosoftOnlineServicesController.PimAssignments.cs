/*
 * Handles an organization's Entra groups, Entra role and PIM requests, and keeps two
 * per-organization lists in the database: PIM-eligible groups and authorization-required PIM
 * items. Most methods resolve the tenant proxy and its settings from the item id through
 * `_microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService`, then forward their arguments to
 * the proxy. The group info and membership methods go through `RequireMicrosoftOnlineService`
 * instead, which turns a missing service into an `InvalidOperationException`. Adding an
 * access-group member retries while the failure looks like Graph propagation lag. Creating or
 * activating a role assignment also sends a Global Administrator notification, and that step logs
 * its own errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public EntraGroupInfo GetEntraGroupInfo(int itemId, string groupId)
        {
            // A null, empty or whitespace group id throws `ArgumentException` before the tenant is
            // contacted.
            ArgumentException.ThrowIfNullOrWhiteSpace(groupId);

            // The proxy and the `settings` passed to it come from the same lookup, so the call
            // always uses the settings of that organization's own service.
            return RequireMicrosoftOnlineService(itemId, out var settings).GetEntraGroupInfo(settings, groupId);
        }

        public EntraGroupMember[] GetEntraGroupDirectMembers(int itemId, string groupId)
        {
            // Same guard as above: blank ids are rejected locally and are never sent to the
            // tenant.
            ArgumentException.ThrowIfNullOrWhiteSpace(groupId);

            return RequireMicrosoftOnlineService(itemId, out var settings).GetEntraGroupDirectMembers(settings, groupId);
        }

        public async Task<EntraGroupMembershipChange> AddEntraAccessGroupMemberAsync(int itemId, string groupId, string memberObjectId)
        {
            // Both ids are checked before the lookup, so a bad argument fails without resolving
            // the service.
            ArgumentException.ThrowIfNullOrWhiteSpace(groupId);
            ArgumentException.ThrowIfNullOrWhiteSpace(memberObjectId);

            // The proxy is resolved once, outside the loop, and every retry reuses it and its
            // settings.
            var microsoftOnlineService = RequireMicrosoftOnlineService(itemId, out var settings);

            // The call is made at most five times with at most four delays. The loop has no exit
            // condition: it ends either by returning or by letting an exception out. If attempt 5
            // fails, the filter `5 < 5` is false and that exception propagates unchanged. An error
            // that `GraphPropagationLag.IsLikely` rejects propagates even on attempt 1.
            const int maxAttempts = 5;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await microsoftOnlineService.AddEntraGroupMemberAsync(settings, groupId, memberObjectId);
                }
                catch (Exception ex) when (attempt < maxAttempts && GraphPropagationLag.IsLikely(ex))
                {
                    // The delay is shown in whole seconds by integer division, so a delay of 2500
                    // ms is reported as "2s".
                    _taskManager.WriteWarning(
                        $"Adding {memberObjectId} to Entra group {groupId} failed (attempt {attempt}/{maxAttempts}), most likely because Entra has not finished propagating " +
                        $"the user: {ex.Message}. Retrying in {EntraAccessGroupAddDelayMs / 1000}s.");
                    // The wait is awaited, so no thread is blocked between attempts. The next
                    // iteration increments `attempt`, which the exception filter checks.
                    await Task.Delay(EntraAccessGroupAddDelayMs);
                }
            }
        }

        public async Task<EntraGroupMembershipChange> RemoveEntraAccessGroupMemberAsync(int itemId, string groupId, string memberObjectId)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(groupId);
            ArgumentException.ThrowIfNullOrWhiteSpace(memberObjectId);

            // Unlike adding, removal is attempted once and any failure goes straight to the
            // caller.
            return await RequireMicrosoftOnlineService(itemId, out var settings).RemoveEntraGroupMemberAsync(settings, groupId, memberObjectId);
        }

        // A missing Microsoft Online Service is a package/forest configuration error, not a request
        // error — throwing here (e.g. a bare !-assertion) would surface as a .NET NullReferenceException
        // the console cannot categorise. Fail with an informative InvalidOperationException instead.
        private MicrosoftOnlineServicesProxy RequireMicrosoftOnlineService(int itemId, out OrganizationO365Settings settings)
        {
            // `settings` is returned to the caller through the out parameter, next to the proxy,
            // which is non-null whenever this returns.
            return _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId)
                ?? throw new InvalidOperationException($"Organization {itemId} has no Microsoft Online service in its hosting package, so its Entra " +
                                                       "tenant cannot be reached.");
        }

        /// <summary>
        /// Reads the org's stored PIM-eligible groups. If every row already has a display name, the
        /// tenant is not contacted; this includes an org with no rows, because `All` is true for an
        /// empty sequence. Otherwise names are filled in from the tenant's security groups. Only
        /// the returned objects are changed, because nothing here calls `SaveChanges`.
        /// </summary>
        public PimEligibleEntraGroup[] GetPimEligibleGroupsForOrg(int itemId)
        {
            using (var db = _dbContextFactory.Create())
            {
                // The first `ToArray` runs the query. The second maps each entity to its DTO in
                // memory with `ToPimEligibleEntraGroup`.
                var pimGroups = db.PimEligibleEntraGroups
                    .Where(g => g.OrgItemId == itemId)
                    .ToArray()
                    .ToArray<PimEligibleEntraGroupsEntity, PimEligibleEntraGroup>(_ => _.ToPimEligibleEntraGroup());

                //If all the groups are in DB then we return them
                if (pimGroups.All(g => g.GroupDisplayName != null))
                    return pimGroups;

                var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
                // The check is made on `settings`, not on the proxy, and failure is reported as
                // `ItemNotFoundException` carrying the item id.
                if (settings == null) throw new ItemNotFoundException($"Entra ID Organization not found. OrgItemId={itemId}");

                // else we get all groups from the service and fill in the display names
                var orgGroups = microsoftOnlineService.GetO365SecurityGroups(settings);

                foreach (var pimGroup in pimGroups)
                {
                    // Ids are compared case-insensitively. A stored group that no longer exists in
                    // the tenant is shown with its group id as its display name. Rows that already
                    // had a name are overwritten too, because every group is reassigned.
                    pimGroup.GroupDisplayName = Array.Find(orgGroups, g => g.AzureObjectId.EqualsCI(pimGroup.GroupId))?.DisplayName ?? pimGroup.GroupId;
                }

                return pimGroups;
            }
        }

        /// <summary>
        /// Returns every security group in the tenant, with no filtering against the stored PIM
        /// list.
        /// </summary>
        public OrganizationSecurityGroup[] GetAllO365SecurityGroups(int itemId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return microsoftOnlineService.GetO365SecurityGroups(settings);
        }

        /// <summary>
        /// Makes the org's stored PIM-eligible groups match `groups` in one `SaveChanges`: it adds
        /// new ids, refreshes names and deletes rows that are absent from the input. Only `GroupId`
        /// is read from each input item, and display names always come from the tenant. Example:
        /// stored {A, B} and input {B, C} gives C added, B's name refreshed and A removed. An empty
        /// input deletes every row for the org.
        /// </summary>
        public void UpdatePimEligibleGroupsForOrg(int itemId, PimEligibleEntraGroup[] groups)
        {
            ArgumentNullException.ThrowIfNull(groups);

            using (var db = _dbContextFactory.Create())
            {
                var groupsInDb = db.PimEligibleEntraGroups
                    .Where(g => g.OrgItemId == itemId)
                    .ToArray();

                var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
                // The tenant's groups are fetched once, so each name lookup inside the loop runs
                // in memory against this array.
                var orgGroups = microsoftOnlineService.GetO365SecurityGroups(settings);

                foreach (var groupId in groups.Select(g => g.GroupId))
                {
                    // An id that the tenant doesn't know is stored with the id itself as its
                    // display name.
                    var groupDisplayName = Array.Find(orgGroups, g => g.AzureObjectId.EqualsCI(groupId))?.DisplayName ?? groupId;

                    // Existing rows are matched case-insensitively, so an input id that differs
                    // only in case updates the stored row and does not add a new one.
                    var groupToAdd = Array.Find(groupsInDb, g => g.GroupId.EqualsCI(groupId));

                    if (groupToAdd == null)
                    {
                        db.PimEligibleEntraGroups.Add(new PimEligibleEntraGroupsEntity { GroupId = groupId, OrgItemId = itemId, GroupDisplayName = groupDisplayName });
                    }
                    else if (groupToAdd.GroupDisplayName != groupDisplayName)
                    {
                        // The tracked entity is changed in place, so `SaveChanges` writes the
                        // tenant's current name for a renamed group.
                        groupToAdd.GroupDisplayName = groupDisplayName;
                    }
                }

                // `groupsInDb` holds only the rows loaded before the loop, so rows added above are
                // never candidates for removal. A row is removed when no input id matches it
                // case-insensitively.
                db.PimEligibleEntraGroups.RemoveRange(groupsInDb.Where(g =>
                    Array.TrueForAll(groups, e => !e.GroupId.EqualsCI(g.GroupId))));

                db.SaveChanges();
            }
        }

        public void CreateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            microsoftOnlineService.CreateGroupAssignment(settings, userPrincipalId, groupId, justification, startDateTime, endDateTime);
        }

        public void UpdateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            microsoftOnlineService.UpdateGroupAssignment(settings, userPrincipalId, groupId, justification, startDateTime, endDateTime);
        }

        /// <summary>
        /// This overload sets the assignment by length in minutes instead of start and end times,
        /// and calls the proxy's `UpdateGroupAssignmentWithDuration`.
        /// </summary>
        public void UpdateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, int durationInMinutes)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            microsoftOnlineService.UpdateGroupAssignmentWithDuration(settings, userPrincipalId, groupId, justification, durationInMinutes);
        }

        public void CreateGroupEligibility(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            microsoftOnlineService.CreateGroupEligibility(settings, userPrincipalId, groupId, justification, startDateTime, endDateTime);
        }

        /// <summary>
        /// Returns the assignment instances of one group. The single-instance overload below
        /// narrows this to one user.
        /// </summary>
        public GroupAssignment[] GetGroupAssignmentInstances(int itemId, string groupId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return microsoftOnlineService.GetGroupAssignmentInstances(settings, groupId);
        }

        public GroupAssignment GetGroupAssignmentInstance(int itemId, string groupId, string userPrincipalId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return microsoftOnlineService.GetGroupAssignmentInstance(settings, groupId, userPrincipalId);
        }

        /// <summary>
        /// Looks up by the user's object id and returns that user's group eligibilities across
        /// groups.
        /// </summary>
        public GroupAssignment[] GetUserGroupEligibilityInstances(int itemId, string azureObjectId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return microsoftOnlineService.GetUserGroupEligibilityInstances(settings, azureObjectId);
        }

        public void RemoveGroupEligibility(int itemId, string userPrincipalId, string groupId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            microsoftOnlineService.RemoveGroupEligibility(settings, userPrincipalId, groupId);
        }

        public PimAuthorizationRequiredItem[] GetAuthorizationRequiredPimItems(int itemId, PimAccessItemType pimAccessItemType)
        {
            using (var db = _dbContextFactory.Create())
            {
                // The enum is cast to `int` to match the stored column, so only items of the
                // requested type for this org are returned.
                var itemsInDb = db.PimAuthorizationRequiredItems
                    .Where(i => i.OrgItemId == itemId && i.AccessItemType == (int) pimAccessItemType)
                    .ToArray();
                return itemsInDb.ToArray<PimAuthorizationRequiredItemsEntity, PimAuthorizationRequiredItem>(_ => _.ToPimAuthorizationRequiredItem());
            }
        }

        /// <summary>
        /// Makes the org's stored authorization-required items match `items` by `AccessItemId` with
        /// exact equality. The query has no type filter, so stored items of every access type that
        /// are absent from `items` are deleted. Items present in both lists are left as stored, and
        /// their other fields are not updated. Example: stored {1, 2} and input {2, 3} gives 1
        /// deleted, 3 added and 2 unchanged.
        /// </summary>
        public void UpdateAuthorizationRequiredPimItems(int itemId, PimAuthorizationRequiredItem[] items)
        {
            PimAuthorizationRequiredItemsEntity[] itemsInDb;
            using (var db = _dbContextFactory.Create())
            {
                itemsInDb = db.PimAuthorizationRequiredItems
                    .Where(i => i.OrgItemId == itemId)
                    .ToArray();

                db.PimAuthorizationRequiredItems.RemoveRange(itemsInDb.Where(i =>
                    Array.TrueForAll(items, e => e.AccessItemId != i.AccessItemId)));

                // New entities come from each item's own `ToPimAuthorizationRequiredItemsEntity`
                // mapping. `itemId` is used only in the query above, not set on what is added
                // here.
                db.PimAuthorizationRequiredItems.AddRange(items.Where(i =>
                    Array.TrueForAll(itemsInDb, e => e.AccessItemId != i.AccessItemId)).Select(i =>
                    i.ToPimAuthorizationRequiredItemsEntity()));

                db.SaveChanges();
            }
        }

        public EntraRoleAssignment[] GetRoleAssignmentInstances(int itemId, string userPrincipalId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return controller.GetRoleAssignmentInstances(settings, userPrincipalId);
        }

        /// <summary>
        /// The "Simple" variants call their own proxy methods. The difference from the full lookups
        /// lies in the proxy.
        /// </summary>
        public EntraRoleAssignment[] GetRoleAssignmentInstancesSimple(int itemId, string userPrincipalId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return controller.GetRoleAssignmentInstancesSimple(settings, userPrincipalId);
        }

        public EntraRoleAssignment[] GetRoleEligibilityInstances(int itemId, string userPrincipalId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return controller.GetRoleEligibilityInstances(settings, userPrincipalId);
        }

        public EntraRoleAssignment[] GetRoleEligibilityInstancesSimple(int itemId, string userPrincipalId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return controller.GetRoleEligibilityInstancesSimple(settings, userPrincipalId);
        }

        public void RemoveRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.RemoveRoleEligibility(settings, userPrincipalId, roleDefinitionId);
        }

        public void CreateRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.CreateRoleEligibility(settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        public void RemoveRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.RemoveRoleAssignment(settings, userPrincipalId, roleDefinitionId);
        }

        public void RemoveGroupAssignment(int itemId, string userPrincipalId, string groupId)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.RemoveGroupAssignment(settings, userPrincipalId, groupId);
        }

        /// <summary>
        /// The notification check runs only after activation returns. If the proxy throws, no
        /// notification is attempted.
        /// </summary>
        public void ActivateEligibleRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.ActivateEligibleRoleAssignment(settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);

            // Errors raised while notifying are logged inside that method, so they never undo or
            // hide a completed activation.
            SendAssignGlobalAdminRoleNotificationIfNeed(itemId, userPrincipalId, roleDefinitionId, startDateTime, endDateTime);
        }

        public DirectoryRole[] GetDirectoryRoleTemplates(int itemId)
        {
            var microsoftOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            // Returns an empty array when no service is found or the proxy returns null. The
            // null-conditional and `??` let callers such as `GetGlobalAdministratorRole` rely on a
            // non-null array.
            return microsoftOnlineService?.GetDirectoryRoleTemplates(settings) ?? [];
        }

        /// <summary>
        /// This method should NOT used to get real scheduled roles for an user because it can exccede time limit to execute command and batch is required.
        /// </summary>
        public EntraRoleAssignment[] GetExpiredRoleAssignments(int itemId, string userPrincipalId)
        {
            // Forwards to the proxy without batching, which is why the summary above limits its
            // use.
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            return controller.GetExpiredRoleAssignments(settings, userPrincipalId);
        }

        public void CreateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            // The notification follows the same pattern as activation: it runs only after creation
            // succeeds.
            controller.CreateRoleAssignment(settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);

            SendAssignGlobalAdminRoleNotificationIfNeed(itemId, userPrincipalId, roleDefinitionId, startDateTime, endDateTime);
        }

        private void SendAssignGlobalAdminRoleNotificationIfNeed(int itemId, string userPrincipalId, string roleDefinitionId, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            try
            {
                // Each call fetches the tenant's role templates again to find the Global
                // Administrator template.
                var globalAdministratorRole = GetGlobalAdministratorRole(itemId);
                // The role id is compared case-insensitively with the template id. Any other role,
                // or no matching template, sends nothing.
                if (globalAdministratorRole != null && roleDefinitionId.EqualsCI(globalAdministratorRole.RoleTemplateId))
                {
                    // The user is matched to an organization account by comparing the Azure object
                    // id case-insensitively with `userPrincipalId`. `Find` yields null when
                    // nothing matches, and that result is passed on as it is.
                    var organizationUser = _organizationController.Value.GetOrganizationAccounts(itemId).Find(a => a.AzureObjectId.EqualsCI(userPrincipalId));
                    SendAssignGlobalAdminNotification(itemId, organizationUser, startDateTime, endDateTime);
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the task log and not rethrown, so the calling create
                // or activate still succeeds.
                _taskManager.WriteError(ex, $"Failed to send Global Administrator assignment notification for item {itemId}");
            }
        }

        /// <summary>
        /// Takes the first template whose display name equals "Global Administrator" by exact,
        /// case-sensitive comparison, or null if none matches.
        /// </summary>
        private DirectoryRole GetGlobalAdministratorRole(int itemId) => GetDirectoryRoleTemplates(itemId).ToList().Find(r => r.DisplayName == "Global Administrator");

        public void UpdateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.UpdateRoleAssignment(settings, userPrincipalId, roleDefinitionId, justification, startDateTime, endDateTime);
        }

        /// <summary>
        /// This duration overload calls `UpdateRoleAssignmentWithDuration`. Unlike create and
        /// activate, neither update overload sends the Global Administrator notification.
        /// </summary>
        public void UpdateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, int durationInMinutes)
        {
            var controller = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            controller.UpdateRoleAssignmentWithDuration(settings, userPrincipalId, roleDefinitionId, justification, durationInMinutes);
        }
    }
}
