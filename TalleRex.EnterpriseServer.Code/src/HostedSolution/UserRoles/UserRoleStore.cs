using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;

#nullable enable

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// User Roles: persistence core of the ordered auto-assigning user roles of an organization - the
    /// target primitives, describing, saving, role audit, queuing the re-check of assigned users. Reads are
    /// visible at the Organization level, writes need the administer scope plus the resolved target permission.
    /// </summary>
    internal sealed class UserRoleStore
    {
        private readonly IDbContextFactory dbContextFactory;
        private readonly TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager;
        private readonly Defer<IOrganizationController> organizationController;
        private readonly Defer<IObjectAuditLogController> objectAuditLog;
        private readonly Defer<IBackgroundController>? backgroundController;

        public UserRoleStore(IDbContextFactory dbContextFactory,
            TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IObjectAuditLogController> objectAuditLog,
            Defer<IBackgroundController>? backgroundController = null)
        {
            this.dbContextFactory = dbContextFactory;
            this.taskManager = taskManager;
            this.organizationController = organizationController;
            this.objectAuditLog = objectAuditLog;
            this.backgroundController = backgroundController;
        }

        /// <summary>
        /// Queues the re-check of the users of a user role right after the role is saved (the
        /// background channel checks the assigned users in small chunks, so one synchronous pass can't
        /// time out; no runner leaves them 'Not checked').
        /// </summary>
        internal void QueueRecheckOfAssignedUsers(int itemId, int userRoleId, IReadOnlyCollection<int> accountIds)
        {
            // An empty set writes no log line and queues nothing.
            if (accountIds.Count == 0)
            {
                return;
            }

            if (backgroundController == null)
            {
                taskManager.Write($"User Role {userRoleId}: no background runner available - its {accountIds.Count} user(s) stay 'Not checked' until the next check");
                return;
            }

            // The limit is checked before any work is queued; a set above 500 is logged and left
            // for the next compliance check instead of being split.
            if (accountIds.Count > 500)
            {
                taskManager.Write($"User Role {userRoleId}: {accountIds.Count} assigned users is more than 500 - not re-checked automatically, " +
                    "they stay 'Not checked' until the next compliance check");
                return;
            }

            // Copied to an array so the background closure does not hold the caller's collection.
            var ids = accountIds.ToArray();
            try
            {
                // the closure holds only the organization and the account ids
                backgroundController.Value.StartAsync<IUserRolesController>(async controller =>
                {
                    // Chunks of 50: for 120 users this makes three calls of 50, 50 and 20.
                    foreach (var chunk in ids.Chunk(50))
                    {
                        try
                        {
                            // A failure of one chunk is swallowed so the remaining chunks still
                            // run; only cancellation stops the loop.
                            await controller.CheckUserRolesComplianceBulk(itemId, chunk);
                        }
                        catch (Exception ex) when (ex is not OperationCanceledException)
                        {
                        }
                    }
                });
                taskManager.Write($"User Role {userRoleId}: re-check of {ids.Length} assigned user(s) queued in the background");
            }
            catch (Exception ex)
            {
                // The role is already saved at this point, so a queueing failure is only logged as
                // a warning and not rethrown.
                taskManager.WriteWarning(ex, $"User Role {userRoleId} of organization {itemId} was saved, but queueing the re-check of its users failed");
            }
        }

        /// <summary>
        /// Writes the audit line of a saved user role: the whole condition set when new, otherwise the
        /// semantic diff against the old definition, or "no setting changed" when there is none.
        /// </summary>
        internal void LogDefinitionSummary(UserRoleDefinition? before, UserRoleDefinition after, int userRoleId)
        {
            if (before == null)
            {
                taskManager.Write($"New User Role {userRoleId}: {UserRolesShared.DescribeConditions(after)}; " +
                    $"{after.SecurityGroups.Length} security group(s), {after.DistributionLists.Length} distribution list(s), " +
                    $"{after.Microsoft365Groups.Length} Microsoft 365 group(s), {after.SharedFolders.Length} shared folder(s), {after.LicensesOffers.Length} license(s)");
                return;
            }

            // Each described change gets its own audit line below.
            var changes = UserRoleDefinitionDiff.Describe(before, after);
            if (changes.Count == 0)
            {
                taskManager.Write($"User Role {userRoleId}: no setting changed");
                return;
            }

            foreach (var change in changes)
            {
                taskManager.Write($"User Role {userRoleId} changed - {change}");
            }
        }

        internal List<UserRoleDefinition> LoadRoleConditions(int itemId)
        {
            using var db = this.dbContextFactory.Create();
            // Only the condition fields are projected; settings such as groups and licences are
            // not loaded here.
            return db.UserRoles.AsNoTracking()
                .Where(r => r.OrgItemId == itemId)
                .Select(r => new UserRoleDefinition
                {
                    Id = r.Id,
                    Name = r.Name,
                    JobTitle = r.JobTitle,
                    Department = r.Department,
                    LocationId = r.LocationId,
                })
                .ToList()
                .OrderBy(r => r.Id)
                .ThenBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Loads the user roles of an organization with their settings, ordered by id, then name; null ids
        /// loads all, non-null ids loads that subset.
        /// </summary>
        internal List<UserRoleDefinition> LoadRoles(int itemId, IReadOnlyCollection<int>? ids = null)
        {
            using var db = this.dbContextFactory.Create();
            var query = db.UserRoles.AsNoTracking().Where(r => r.OrgItemId == itemId);
            if (ids != null)
            {
                // An empty, non-null ids collection matches no role and returns an empty list,
                // unlike null, which loads all.
                query = query.Where(r => ids.Contains(r.Id));
            }

            return EsMapper.ToList<UserRolesEntity, UserRoleDefinition>(UserRolesShared.WithSettings(query).ToList(), EsMapper.ToUserRoleDefinition)
                .OrderBy(r => r.Id)
                .ThenBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Creates or updates a user role and replaces all its child rows.
        /// </summary>
        internal UserRolesEntity SaveRoleEntity(EnterpriseServerContext db, UserRoleDefinition role,
            global::System.Linq.Expressions.Expression<Func<UserRolesEntity, bool>> existingFilter,
            Action<UserRolesEntity> setOwnership)
        {
            // Ids of zero or below always create a new role; a positive id must match the caller's
            // filter, which also scopes ownership.
            var entity = role.Id > 0 ? UserRolesShared.WithSettings(db.UserRoles).FirstOrDefault(existingFilter) : null;

            if (entity == null)
            {
                // A positive id that the filter no longer finds is rejected rather than inserted
                // again as a new role.
                if (role.Id > 0)
                {
                    // the role was changed or deleted in another session (P6-H4 - it used to revive it)
                    throw BusinessErrorCodes.Exception(-5311);
                }

                entity = EsMapper.ToUserRolesEntity(role);
                setOwnership(entity);
                db.UserRoles.Add(entity);
            }
            else
            {
                // settings of the role are replaced wholesale (current set)
                entity.UserRoleDLists.Clear();
                entity.UserRoleGroups.Clear();
                entity.UserRoleMicrosoft365Groups.Clear();
                entity.UserRoleRdsCollections.Clear();
                entity.UserRoleShareFolders.Clear();
                entity.UserRoleSharePointPermissions.Clear();
                entity.UserRoleLicenses.Clear();
                entity.UserRoleIntuneAppsOrgs.Clear();
                entity.UserRoleFullAccessUsers.Clear();
                entity.UserRoleSendAsUsers.Clear();
                entity.UserRoleSendOnBehalfUsers.Clear();

                EsMapper.UpdateUserRolesEntity(role, entity);
                // Ownership is reapplied on update too, so the mapper cannot change which
                // organization owns the role.
                setOwnership(entity);
            }

            // Saves the caller's context immediately, so the returned entity carries its generated
            // id.
            db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// A user role may point only at user accounts which belong to the organization itself.
        /// </summary>
        internal void EnsureAccountInOrganization(EnterpriseServerContext db, int itemId, int accountId)
        {
            // The account must match both id and organization; an account of another organization
            // fails the same way as a missing one.
            if (!db.ExchangeAccounts.Any(a => a.AccountID == accountId && a.ItemID == itemId))
            {
                throw BusinessErrorCodes.Exception(-5314);
            }
        }

        /// <summary>
        /// Ownership check on its own context for call sites which have no other use for one (P6-H5).
        /// </summary>
        internal void EnsureAccountInOrganization(int itemId, int accountId)
        {
            // The context is created and disposed here; use the other overload to share a context
            // with the save.
            using var db = this.dbContextFactory.Create();
            EnsureAccountInOrganization(db, itemId, accountId);
        }

        /// <summary>
        /// True when the user roles of the organization are read-only.
        /// </summary>
        internal bool IsReadOnlyTenant(int itemId)
        {
            return ReadOnlyTenantGuard.IsReadOnlyTenant(this.organizationController.Value, this.taskManager, itemId, "User Roles");
        }

        internal Task LogUserAsync(int accountId, ObjectAuditLogActionType action, string message, object? content)
        {
            // The account id is formatted with the invariant culture so the audit object id does
            // not depend on the server culture.
            return this.objectAuditLog.Value.LogAsync<object?>(ObjectAuditLogObjectType.User, accountId.ToString(CultureInfo.InvariantCulture), action, message, content);
        }

        /// <summary>
        /// Account types of the accounts of the organization (non-organization accounts are absent).
        /// </summary>
        internal Dictionary<int, int> GetOrganizationAccountTypes(int itemId, IReadOnlyCollection<int> accountIds)
        {
            using var db = this.dbContextFactory.Create();
            // Ids not in this organization are simply absent from the result, not reported as
            // errors; duplicate ids in the input do not produce duplicate keys.
            return db.ExchangeAccounts.AsNoTracking()
                .Where(a => a.ItemID == itemId && accountIds.Contains(a.AccountID))
                .Select(a => new { a.AccountID, a.AccountType })
                .ToDictionary(a => a.AccountID, a => a.AccountType);
        }
    }
}
