/*
 * Keeps a per-connection Entra security group's membership in step with single accounts, and
 * records what was last read from Entra so a user's access can be shown per connection. Grant,
 * revoke, suspend, restore and pre-delete removal all go through ChangeAsync, which checks
 * availability and the account, calls Microsoft Online, updates the local member snapshot and
 * writes both a task log line and a user audit entry. Reconcile reads a group's direct members
 * from Entra, replaces the whole snapshot and records a status row, and GetUserStatus reads these
 * two tables back. Each helper opens and disposes its own database context, so no context or
 * change tracker is shared between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using NodaTime;

using Microsoft.EntityFrameworkCore;

using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.Connectors.Base.Models;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups;

namespace TalleRex.EnterpriseServer.Code.Connectors {
    /// <summary>
    /// Keeps the Entra security group assigned to each connection in step with which of the
    /// organization's accounts are given access to it, and records the group's direct members
    /// and status so they can be shown per user.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Changes go one way only: a user is added to or removed from the group, and nothing else
    /// in the group is touched. A failure for one user is logged and returned as the outcome
    /// rather than thrown.
    /// </para>
    /// <para>
    /// Suspended users are taken out of the group and remembered
    /// (<see cref="ConnectorSuspendedAccessGroupEntity"/>, with the object id as it stood when
    /// removed), and put back when the account is restored.
    /// </para>
    /// </remarks>
    public sealed class ConnectorAccessGroupService : IConnectorAccessGroupService
    {
        /// <summary>
        /// Connection id and display name plus the configured group; GroupName falls back to the
        /// group id when no name is stored (see ReadGroup).
        /// </summary>
        private sealed record AccessGroup(int ConnectionId, string ConnectionName, string GroupId, string GroupName);

        /// <summary>
        /// ItemId is the organization item the account belongs to, and Label is the first non-null
        /// of UPN, primary email, display name or the account id as text.
        /// </summary>
        private readonly record struct AccountIdentity(int ItemId, string AzureObjectId, string UserPrincipalName, string Label);


        /// <summary>
        /// Used only to create short-lived contexts inside each helper; nothing is kept open
        /// between calls.
        /// </summary>
        private IDbContextFactory dbContextFactory;
        private Tasks.ITaskManager taskManager;
        private IClock clock;
        /// <summary>
        /// Deferred: the controller is resolved through Value at each point of use, not at
        /// construction.
        /// </summary>
        private Defer<IMicrosoftOnlineServicesController> microsoftOnline;
        private Defer<IObjectAuditLogController> objectAuditLog;

        /// <summary>
        /// Stores the dependencies only; no calls are made to Entra or the database here.
        /// </summary>
        public ConnectorAccessGroupService(
            IDbContextFactory dbContextFactory,
            Tasks.ITaskManager taskManager,
            IClock clock,
            Defer<IMicrosoftOnlineServicesController> microsoftOnline,
            Defer<IObjectAuditLogController> objectAuditLog)
        {
            this.dbContextFactory = dbContextFactory;
            this.taskManager = taskManager;
            this.clock = clock;
            this.microsoftOnline = microsoftOnline;
            this.objectAuditLog = objectAuditLog;
        }


        /// <summary>
        /// ReadGroup also checks that the connection belongs to this organization, so a connection
        /// id from another organization returns NotConfigured and nothing is written or logged.
        /// </summary>
        public async Task<ConnectorAccessGroupOutcome> GrantAsync(
            int orgItemId,
            int connectionId,
            int accountId)
        {
            AccessGroup group = ReadGroup(orgItemId, connectionId);
            if (group == null)
                return ConnectorAccessGroupOutcome.NotConfigured;

            return await ChangeAsync(orgItemId, group, accountId, true);
        }

        /// <summary>
        /// Mirror of GrantAsync with add set to false; a connection without a group returns
        /// NotConfigured with no audit entry.
        /// </summary>
        public async Task<ConnectorAccessGroupOutcome> RevokeAsync(
            int orgItemId,
            int connectionId,
            int accountId)
        {
            AccessGroup group = ReadGroup(orgItemId, connectionId);
            if (group == null)
                return ConnectorAccessGroupOutcome.NotConfigured;

            return await ChangeAsync(orgItemId, group, accountId, false);
        }

        /// <summary>
        /// The identity is resolved once and reused for every group in the organization. Only a
        /// Removed outcome is remembered for restore: a user who was not a member, or whose removal
        /// failed, gets no suspended row, so RestoreAsync never adds them to a group they were not
        /// taken out of.
        /// </summary>
        public async Task SuspendAsync(int orgItemId, int accountId)
        {
            AccountIdentity? identity = ResolveIdentity(accountId);
            foreach (AccessGroup group in ReadGroups(orgItemId))
            {
                // When identity is null, ChangeAsync resolves it again and, finding no account,
                // returns Failed, so the loop continues to the next group.
                ConnectorAccessGroupOutcome outcome = await ChangeAsync(orgItemId, group, accountId, false, identity);
                if (outcome.Kind != ConnectorAccessGroupOutcomeKind.Removed)
                    continue;

                // GetValueOrDefault yields a default struct with a null object id when identity is
                // null, which the check below skips.
                string objectId = identity.GetValueOrDefault().AzureObjectId;
                if (!string.IsNullOrEmpty(objectId))
                    RecordSuspended(group, accountId, objectId);
            }
        }

        public async Task RestoreAsync(int orgItemId, int accountId)
        {
            // The rows are read and the context disposed before the loop, because ReadGroup,
            // ChangeAsync and ForgetSuspended each open their own context.
            List<ConnectorSuspendedAccessGroupEntity> suspended;
            using (EnterpriseServerContext db = dbContextFactory.Create())
            {
                // All connection ids of the organization, whether or not they currently have a
                // group.
                HashSet<int> orgConnectionIds = OrgConnectionIds(db, orgItemId);
                // The first filter runs in the database by account only; the second runs in memory
                // against the organization's connections. For example, with rows on connections 4
                // and 9 where only 4 belongs to this organization, only the row for 4 is processed
                // and the row for 9 stays.
                suspended = db.ConnectorSuspendedAccessGroups
                    .Where(s => s.AccountId == accountId)
                    .ToList()
                    .Where(s => orgConnectionIds.Contains(s.ConnectionId))
                    .ToList();
            }

            foreach (ConnectorSuspendedAccessGroupEntity row in suspended)
            {
                AccessGroup group = ReadGroup(orgItemId, row.ConnectionId);
                // Group ids are compared case-insensitively, so the same group stored with
                // different casing still counts as unchanged.
                if (group == null || !string.Equals(group.GroupId, row.GroupId, StringComparison.OrdinalIgnoreCase))
                {
                    // The connection lost its access group, or has a different one, while
                    // this user was suspended. Putting them back into a group they are not
                    // the subject of would be wrong, and dropping the row without a word
                    // would look like the service had lost track of something.
                    string messageReason =
                        $"Entra access group: not restored on connection {row.ConnectionId} — the connection's access "
                        + "group was changed or cleared while this user was disabled. Add them to the current group by hand if they should have access.";
                    taskManager.WriteWarning(messageReason);
                    // Logged as a Read action because no membership changed.
                    LogUserAudit(accountId, ObjectAuditLogActionType.Read, messageReason);
                    // The row is dropped so the same warning is not repeated on every later
                    // restore.
                    ForgetSuspended(row.Id);
                    continue;
                }

                // No identity is passed here, so ChangeAsync resolves it fresh for each row.
                // AlreadyMember counts as success and clears the row; a Failed outcome keeps it so
                // a later restore can try again.
                ConnectorAccessGroupOutcome outcome = await ChangeAsync(orgItemId, group, accountId, true);
                if (!outcome.IsFailure)
                    ForgetSuspended(row.Id);
            }
        }

        /// <summary>
        /// Outcomes of the removals are not inspected: the suspended rows are deleted even if some
        /// removals failed.
        /// </summary>
        public async Task RemoveBeforeDeleteAsync(int orgItemId, int accountId)
        {
            AccountIdentity? identity = ResolveIdentity(accountId);
            // Identity resolved once above is shared by every group, as in SuspendAsync.
            foreach (AccessGroup group in ReadGroups(orgItemId))
                await ChangeAsync(orgItemId, group, accountId, false, identity);

            using EnterpriseServerContext db = dbContextFactory.Create();
            // Filters by account id only, with no organization filter, so every suspended row for
            // this account is removed.
            db.ConnectorSuspendedAccessGroups.RemoveRange(
                db.ConnectorSuspendedAccessGroups.Where(s => s.AccountId == accountId).ToList());
            db.SaveChanges();
        }


        /// <summary>
        /// Checks run in a fixed order, each returning a Failed outcome: Entra availability,
        /// account existence, that the account belongs to orgItemId, and that it has an Entra
        /// object id. Only then is Entra called, the local snapshot updated and the outcome logged.
        /// Any exception other than cancellation becomes a Failed outcome rather than a throw.
        /// </summary>
        private async Task<ConnectorAccessGroupOutcome> ChangeAsync(
            int orgItemId,
            AccessGroup group,
            int accountId,
            bool add,
            AccountIdentity? identity = null)
        {
            // Used both in failure messages and by Fail to choose "to" or "from".
            string verb = add ? "add" : "remove";
            try
            {
                (EntraAccessGroupAvailability availability, string availabilityReason) =
                    microsoftOnline.Value.CheckEntraAccessGroupAvailability(orgItemId, false);
                // The second argument is false here, while Reconcile, GetCandidates,
                // ValidateForSave and CheckForTestConnection pass true.
                if (availability != EntraAccessGroupAvailability.Available)
                    return Fail(accountId, group, verb, availabilityReason);

                // Callers that loop over several groups pass the identity in; otherwise it is read
                // here.
                identity ??= ResolveIdentity(accountId);
                if (identity == null)
                    return Fail(accountId, group, verb, $"account {accountId} was not found.");

                // Stops a caller from changing group membership for an account that belongs to
                // another organization.
                if (identity.Value.ItemId != orgItemId)
                    return Fail(accountId, group, verb, $"account {accountId} does not belong to organization {orgItemId}.");

                if (string.IsNullOrEmpty(identity.Value.AzureObjectId))
                    return Fail(accountId, group, verb,
                        $"'{identity.Value.Label}' has no Entra object id in TalleRex — the user is not synchronised with Microsoft 365 yet, or is not a Microsoft 365 user at all.");

                // The object id, not the UPN, is what Entra is given for the membership change.
                string objectId = identity.Value.AzureObjectId;
                EntraGroupMembershipChange change = add
                    ? await microsoftOnline.Value.AddEntraAccessGroupMemberAsync(orgItemId, group.GroupId, objectId)
                    : await microsoftOnline.Value.RemoveEntraAccessGroupMemberAsync(orgItemId, group.GroupId, objectId);

                // Runs for every non-throwing result, AlreadyMember and NotAMember included, so
                // the snapshot shows the requested state and its CapturedAt is refreshed. If Entra
                // throws, this line is skipped and the snapshot is left as it was.
                UpdateSnapshot(group.ConnectionId, objectId, identity.Value.UserPrincipalName, accountId, add);

                (ConnectorAccessGroupOutcomeKind kind, string message, ObjectAuditLogActionType auditType) = change switch
                {
                    EntraGroupMembershipChange.Changed => (
                        ConnectorAccessGroupOutcomeKind.Added,
                        $"Added '{identity.Value.Label}' to Entra access group '{group.GroupName}' — they are now allowed to sign in to {group.ConnectionName}.",
                        ObjectAuditLogActionType.Update),
                    EntraGroupMembershipChange.AlreadyMember => (
                        ConnectorAccessGroupOutcomeKind.AlreadyMember,
                        $"'{identity.Value.Label}' was already in Entra access group '{group.GroupName}'; nothing to change.",
                        ObjectAuditLogActionType.Read),
                    EntraGroupMembershipChange.Removed => (
                        ConnectorAccessGroupOutcomeKind.Removed,
                        $"Removed '{identity.Value.Label}' from Entra access group '{group.GroupName}' — they can no longer sign in to {group.ConnectionName}.",
                        ObjectAuditLogActionType.Delete),
                    _ => (
                        ConnectorAccessGroupOutcomeKind.NotAMember,
                        $"'{identity.Value.Label}' was not in Entra access group '{group.GroupName}'; nothing to change.",
                        ObjectAuditLogActionType.Read),
                };

                // The same text goes to the task log and, with a prefix, to the user's audit log,
                // and is returned in the outcome.
                taskManager.Write(message);
                LogUserAudit(accountId, auditType, "Entra access group: " + message);
                return new ConnectorAccessGroupOutcome(kind, message);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller's operation stops instead of recording a
                // failure for this user.
                throw;
            }
            catch (Exception ex)
            {
                // The exception and full context, including group id and connection id, go to the
                // task log here; the outcome carries only ex.Message.
                taskManager.WriteError(
                    ex,
                    $"Entra access group: {verb} for account {accountId} on '{group.GroupName}' ({group.GroupId}), connection {group.ConnectionId}, threw.");
                // logged is true so Fail does not write a second warning for the same error.
                return Fail(accountId, group, verb, ex.Message, logged: true);
            }
        }

        /// <summary>
        /// Builds the user-facing failure text, warns in the task log unless already logged, and
        /// records a Read audit entry. For example, verb "remove", group "Sales", connection "CRM"
        /// and reason "r" give "Could not remove the user from Entra access group 'Sales' for CRM:
        /// r".
        /// </summary>
        private ConnectorAccessGroupOutcome Fail(
            int accountId,
            AccessGroup group,
            string verb,
            string reason,
            bool logged = false)
        {
            string message =
                $"Could not {verb} the user {(verb == "add" ? "to" : "from")} Entra access group '{group.GroupName}' " +
                $"for {group.ConnectionName}: {reason}";

            if (!logged)
                taskManager.WriteWarning(message);

            LogUserAudit(accountId, ObjectAuditLogActionType.Read, "Entra access group: " + message);
            return new ConnectorAccessGroupOutcome(ConnectorAccessGroupOutcomeKind.Failed, message);
        }


        /// <summary>
        /// Runs Reconcile synchronously and returns a completed task, so any exception from
        /// Reconcile reaches the caller directly rather than as a faulted task.
        /// </summary>
        public Task ReconcileAsync(ConnectorConnection connection, CancellationToken ct = default)
        {
            Reconcile(connection.OrgItemId, connection.ConnectionId, connection.ConnectorKey, ct);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the group from Entra and records the result. A missing assignment clears both
        /// snapshot and state. Each non-Ok exit writes a state row but leaves the existing member
        /// snapshot untouched; only the Ok path replaces it.
        /// </summary>
        public void Reconcile(int orgItemId, int connectionId, string connectorKey, CancellationToken ct = default)
        {
            (int orgItemId, int connectorId, string connectorKey) r = (orgItemId, connectionId, connectorKey);

            // ReadGroup and ClearSnapshotAndState run outside the try, so database errors here are
            // not turned into an Error state.
            AccessGroup group = ReadGroup(r.orgItemId, r.connectorId);
            if (group == null)
            {
                // No group assigned: nothing to query, and a snapshot left from a previous
                // assignment must not survive to be shown as if it were current.
                ClearSnapshotAndState(r.connectorId);
                return;
            }

            try
            {
                (EntraAccessGroupAvailability availability, string availabilityReason) =
                    microsoftOnline.Value.CheckEntraAccessGroupAvailability(r.orgItemId, true);
                if (availability != EntraAccessGroupAvailability.Available)
                {
                    // NoPermission is kept as is; every other non-available value is recorded as
                    // ConsentMissing.
                    WriteState(
                        group,
                        availability == EntraAccessGroupAvailability.NoPermission
                            ? ConnectorAccessGroupStatus.NoPermission
                            : ConnectorAccessGroupStatus.ConsentMissing,
                        availabilityReason);
                    taskManager.WriteWarning($"[{r.connectorKey}] Entra access group '{group.GroupName}': {availabilityReason}");
                    return;
                }

                // A null result is treated as the group no longer existing in the tenant.
                EntraGroupInfo info = microsoftOnline.Value.GetEntraGroupInfo(r.orgItemId, group.GroupId);
                if (info == null)
                {
                    // Reported as "this group is gone", rather than as an everyone-has-
                    // -been-removed no-op that nobody would ever notice.
                    string message =
                        $"The Entra access group '{group.GroupName}' ({group.GroupId}) no longer exists in the tenant, so " +
                        "nobody is being given or denied access through it. Choose the group again on the connection.";
                    WriteState(group, ConnectorAccessGroupStatus.NotFound, message);
                    taskManager.WriteWarning($"[{r.connectorKey}] {message}");
                    return;
                }

                // A group that now fails the same rules ValidateForSave applies is marked
                // Unusable, and its members are not read.
                EntraAccessGroupUnusableReason unusable = UnusableReason(info);
                if (unusable != EntraAccessGroupUnusableReason.None)
                {
                    string message =
                        $"The Entra access group '{info.DisplayName}' can no longer be managed by TalleRex: {Explain(unusable)}";
                    WriteState(group, ConnectorAccessGroupStatus.Unusable, message);
                    taskManager.WriteWarning($"[{r.connectorKey}] {message}");
                    return;
                }

                // Cancellation is checked only here, before the member read; the earlier Entra
                // calls are not interrupted.
                ct.ThrowIfCancellationRequested();
                EntraGroupMember[] entraMembers = microsoftOnline.Value.GetEntraGroupDirectMembers(r.orgItemId, group.GroupId);
                // The snapshot is replaced before the Ok state is written, so an Ok state comes
                // with a member list read in the same pass.
                ReplaceSnapshot(r.orgItemId, group, entraMembers);

                WriteState(group, ConnectorAccessGroupStatus.Ok, null);
                taskManager.Write($"[{r.connectorKey}] Entra access group '{info.DisplayName}': {entraMembers.Length} direct member(s) recorded.");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The error comes back through the task's status line rather than an
                // unhandled throw, so one broken connector does not get reported as
                // having come up clean.
                taskManager.WriteError(
                    ex,
                    $"[{r.connectorKey}] Reading Entra access group '{group.GroupName}' failed.");
                // ex.Message is stored in the state row, which WriteState cuts to 2000 characters.
                WriteState(group, ConnectorAccessGroupStatus.Error, ex.Message);
            }
        }

        /// <inheritdoc />
        public EntraAccessGroupCandidatesInfo GetCandidates(int orgItemId)
        {
            (EntraAccessGroupAvailability availability, string message) =
                microsoftOnline.Value.CheckEntraAccessGroupAvailability(orgItemId, true);

            EntraAccessGroupCandidatesInfo result = new EntraAccessGroupCandidatesInfo
            {
                Availability = availability,
                Message = message,
            };

            // When Entra access is not available, Groups is left as the object's default and only
            // the availability and message are returned.
            if (availability != EntraAccessGroupAvailability.Available)
                return result;

            // A group with an empty display name is listed under its object id.
            result.Groups = microsoftOnline.Value.GetEntraSecurityGroupsForAccess(orgItemId)
                .Select(g => new EntraAccessGroupCandidateInfo
                {
                    GroupId = g.ObjectId,
                    DisplayName = string.IsNullOrEmpty(g.DisplayName) ? g.ObjectId : g.DisplayName,
                    UnusableReason = UnusableReason(g),
                })
                .ToList();

            return result;
        }

        /// <inheritdoc />
        public string ValidateForSave(int orgItemId, string groupId)
        {
            (EntraAccessGroupAvailability availability, string message) =
                microsoftOnline.Value.CheckEntraAccessGroupAvailability(orgItemId, true);
            if (availability != EntraAccessGroupAvailability.Available)
                throw new InvalidOperationException("The Entra access group cannot be set: " + message);

            // A null lookup means the id was not found in this organization's tenant.
            EntraGroupInfo info = microsoftOnline.Value.GetEntraGroupInfo(orgItemId, groupId)
                ?? throw new InvalidOperationException($"The Entra access group '{groupId}' does not exist in this organization's tenant.");

            EntraAccessGroupUnusableReason reason = UnusableReason(info);
            if (reason != EntraAccessGroupUnusableReason.None)
                throw new InvalidOperationException($"'{info.DisplayName}' cannot be used as the access group: {Explain(reason)}");

            return string.IsNullOrEmpty(info.DisplayName) ? info.ObjectId : info.DisplayName;
        }

        /// <inheritdoc />
        public (bool, string)? CheckForTestConnection(int orgItemId, int connectionId)
        {
            AccessGroup group = ReadGroup(orgItemId, connectionId);
            if (group == null)
                return null;

            try
            {
                (EntraAccessGroupAvailability availability, string availabilityReason) =
                    microsoftOnline.Value.CheckEntraAccessGroupAvailability(orgItemId, true);
                if (availability != EntraAccessGroupAvailability.Available)
                    return (false, $"Entra access group '{group.GroupName}': {availabilityReason}");

                EntraGroupInfo info = microsoftOnline.Value.GetEntraGroupInfo(orgItemId, group.GroupId);
                if (info == null)
                    return (false, $"Entra access group '{group.GroupName}' no longer exists in the tenant. Choose the group again.");

                EntraAccessGroupUnusableReason unusable = UnusableReason(info);
                if (unusable != EntraAccessGroupUnusableReason.None)
                    return (false, $"Entra access group '{info.DisplayName}' cannot be managed: {Explain(unusable)}");

                return (true,
                    $"Entra access group '{info.DisplayName}' is reachable and TalleRex can manage its membership. " +
                    "Make sure it is the group assigned to this application's enterprise app in Entra.");
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, $"Test Connection: checking Entra access group '{group.GroupName}' threw.");
                return (false, $"Entra access group '{group.GroupName}' could not be checked: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads only local tables, never Entra. Only connections of this organization with a group
        /// are listed, and each entry combines the latest state row with this account's snapshot
        /// row.
        /// </summary>
        public IList<ConnectorUserAccessGroupStatusInfo> GetUserStatus(int orgItemId, int accountId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            List<ConnectorConnectionEntity> connections = db.ConnectorConnections
                .Where(c => c.OrgItemId == orgItemId && c.EntraAccessGroupId != null && c.EntraAccessGroupId != "")
                .ToList();
            if (connections.Count == 0)
                return new List<ConnectorUserAccessGroupStatusInfo>();

            // Limits the membership and state queries to the connections listed.
            HashSet<int> ids = connections.Select(c => c.Id).ToHashSet();

            // Keyed by connection id, so each connection is expected to have at most one snapshot
            // row for this account.
            Dictionary<int, ConnectorAccessGroupMemberEntity> memberships = db.ConnectorAccessGroupMembers
                .Where(m => m.CynedexAccountId == accountId && ids.Contains(m.ConnectionId))
                .ToList()
                .ToDictionary(m => m.ConnectionId);

            Dictionary<int, ConnectorAccessGroupStateEntity> states = db.ConnectorAccessGroupState
                .Where(s => ids.Contains(s.ConnectionId))
                .ToList()
                .ToDictionary(s => s.ConnectionId);

            return connections.Select(c =>
                {
                    states.TryGetValue(c.Id, out ConnectorAccessGroupStateEntity state);
                    // A state row counts only if it was written for the connection's current
                    // group; a row left from a previously chosen group is ignored.
                    bool stateCurrent = state != null
                        && string.Equals(state.GroupId, c.EntraAccessGroupId, StringComparison.OrdinalIgnoreCase);

                    memberships.TryGetValue(c.Id, out ConnectorAccessGroupMemberEntity member);
                    // With a current state and no member row the user is reported as not a member;
                    // with neither record IsMember is null; a member row alone reports true.
                    bool isMember = stateCurrent || member != null;

                    return new ConnectorUserAccessGroupStatusInfo
                    {
                        ConnectionId = c.Id,
                        ConnectionName = c.DisplayName,
                        ConnectorKey = c.ConnectorKey,
                        GroupId = c.EntraAccessGroupId,
                        GroupName = c.EntraAccessGroupName ?? c.EntraAccessGroupId,

                        // Null when there is nothing recorded either way, so a connection that
                        // has simply not been read yet is not shown as a non-member.
                        IsMember = isMember ? member != null : (bool?)null,

                        // The later of the two records, so the answer can be shown "as of" that
                        // time rather than implying the group was read just now.
                        AsOf = MaxOf(stateCurrent ? (DateTimeOffset?)state.CheckedAt : null, member?.CapturedAt),

                        GroupStatus = stateCurrent ? (ConnectorAccessGroupStatus)state.Status : ConnectorAccessGroupStatus.Ok,
                    };
                })
                .ToList();
        }


        /// <summary>
        /// The first matching property wins in this order, so a group that is both dynamic and
        /// mail-enabled reports DynamicMembership.
        /// </summary>
        internal static EntraAccessGroupUnusableReason UnusableReason(EntraGroupInfo group)
        {
            if (group.IsDynamicMembership)
                return EntraAccessGroupUnusableReason.DynamicMembership;
            if (group.IsOnPremisesSynced)
                return EntraAccessGroupUnusableReason.OnPremisesSynced;
            if (group.IsRoleAssignable)
                return EntraAccessGroupUnusableReason.RoleAssignable;
            if (group.MailEnabled)
                return EntraAccessGroupUnusableReason.MailEnabled;
            return EntraAccessGroupUnusableReason.None;
        }

        /// <summary>
        /// None, or any value not listed, gives an empty string.
        /// </summary>
        internal static string Explain(EntraAccessGroupUnusableReason reason)
        {
            return reason switch
            {
                EntraAccessGroupUnusableReason.DynamicMembership =>
                    "its members are set by a dynamic membership rule, and Entra does not allow members to be added to such a group by hand. " +
                    "The customer has already automated this group's membership by other means; leave the access group unset, or choose an assigned-membership group.",
                EntraAccessGroupUnusableReason.OnPremisesSynced =>
                    "it is synchronised from on-premises Active Directory, which owns its membership. Changes made in Entra would be overwritten by the next directory sync.",
                EntraAccessGroupUnusableReason.RoleAssignable =>
                    "it can be assigned to Entra directory roles, so its membership is protected by a privileged-role permission TalleRex does not hold.",
                EntraAccessGroupUnusableReason.MailEnabled =>
                    "it is a mail-enabled security group, whose membership is managed through Exchange rather than Entra.",
                _ => string.Empty,
            };
        }


        /// <summary>
        /// Returns null when the connection is missing, belongs to another organization, or has a
        /// null or empty group id.
        /// </summary>
        private AccessGroup ReadGroup(int orgItemId, int connectionId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            ConnectorConnectionEntity c = db.ConnectorConnections
                .FirstOrDefault(x => x.Id == connectionId && x.OrgItemId == orgItemId);

            if (c == null || string.IsNullOrEmpty(c.EntraAccessGroupId))
                return null;

            return new AccessGroup(c.Id, c.DisplayName, c.EntraAccessGroupId, c.EntraAccessGroupName ?? c.EntraAccessGroupId);
        }

        /// <summary>
        /// ToList runs the filter in the database; the record projection happens in memory.
        /// </summary>
        private List<AccessGroup> ReadGroups(int orgItemId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            return db.ConnectorConnections
                .Where(c => c.OrgItemId == orgItemId && c.EntraAccessGroupId != null && c.EntraAccessGroupId != "")
                .ToList()
                .Select(c => new AccessGroup(c.Id, c.DisplayName, c.EntraAccessGroupId, c.EntraAccessGroupName ?? c.EntraAccessGroupId))
                .ToList();
        }

        /// <summary>
        /// Reads the account through OpenCryptoKey's decrypted view. For example, with no UPN and
        /// primary email "a@b" the Label is "a@b"; with all three fields null and account id 42 it
        /// is "42".
        /// </summary>
        private AccountIdentity? ResolveIdentity(int accountId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            var row = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => a.AccountID == accountId)
                .Select(a => new { a.ItemID, a.AzureObjectId, a.UserPrincipalName, a.PrimaryEmailAddress, a.DisplayName })
                .FirstOrDefault());
            if (row == null)
                return null;

            return new AccountIdentity(
                row.ItemID,
                row.AzureObjectId,
                row.UserPrincipalName,
                row.UserPrincipalName ?? row.PrimaryEmailAddress ?? row.DisplayName ?? accountId.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// One row per connection and object id: adding inserts or refreshes it, removing deletes
        /// it. Removing when no row exists changes nothing, but SaveChanges is still called.
        /// </summary>
        private void UpdateSnapshot(int connectionId, string objectId, string upn, int accountId, bool isMember)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            ConnectorAccessGroupMemberEntity existing = db.ConnectorAccessGroupMembers
                .FirstOrDefault(m => m.ConnectionId == connectionId && m.AzureObjectId == objectId);

            if (isMember)
            {
                if (existing == null)
                {
                    db.ConnectorAccessGroupMembers.Add(new ConnectorAccessGroupMemberEntity
                    {
                        ConnectionId = connectionId,
                        AzureObjectId = objectId,
                        UserPrincipalName = upn,
                        CynedexAccountId = accountId,
                        CapturedAt = Now(),
                    });
                }
                else
                {
                    // The UPN and account link are refreshed because they may have changed since
                    // the row was captured.
                    existing.UserPrincipalName = upn;
                    existing.CynedexAccountId = accountId;
                    existing.CapturedAt = Now();
                }
            }
            else if (existing != null)
            {
                db.ConnectorAccessGroupMembers.Remove(existing);
            }

            db.SaveChanges();
        }

        /// <summary>
        /// Deletes every snapshot row of the connection and inserts one per distinct Entra member,
        /// all in one SaveChanges, so readers see either the old or the new list. Each member is
        /// linked to an account by object id first, then by UPN; otherwise the row keeps a null
        /// account id.
        /// </summary>
        private void ReplaceSnapshot(int orgItemId, AccessGroup group, EntraGroupMember[] members)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            // Only accounts in this organization are linked: an account in another organization
            // may carry the same User Principal Name, and claiming the row for it would file this
            // member under that account.
            List<(int AccountID, string AzureObjectId, string UserPrincipalName)> cynedexAccounts = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => a.ItemID == orgItemId)
                .Select(a => new { a.AccountID, a.AzureObjectId, a.UserPrincipalName })
                .ToList()
                .Select(a => (a.AccountID, a.AzureObjectId, a.UserPrincipalName))
                .ToList());

            // Grouping before ToDictionary keeps duplicate keys from throwing: when two accounts
            // share an object id, the first one read is used. Keys compare case-insensitively.
            Dictionary<string, int> byObjectId = cynedexAccounts
                .Where(a => !string.IsNullOrEmpty(a.AzureObjectId))
                .GroupBy(a => a.AzureObjectId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().AccountID, StringComparer.OrdinalIgnoreCase);

            // Same rule for UPNs: case-insensitive, first account wins on a duplicate.
            Dictionary<string, int> byUpn = cynedexAccounts
                .Where(a => !string.IsNullOrEmpty(a.UserPrincipalName))
                .GroupBy(a => a.UserPrincipalName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().AccountID, StringComparer.OrdinalIgnoreCase);

            db.ConnectorAccessGroupMembers.RemoveRange(
                db.ConnectorAccessGroupMembers.Where(m => m.ConnectionId == group.ConnectionId).ToList());

            // One timestamp for every row written in this pass.
            DateTimeOffset now = Now();
            // Members without an object id are skipped, and object ids differing only by case are
            // kept once, using the first occurrence.
            foreach (EntraGroupMember m in members
                .Where(m => !string.IsNullOrEmpty(m.ObjectId))
                .GroupBy(m => m.ObjectId, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.First()))
            {
                // For example, a member whose object id matches no account but whose UPN matches
                // account 7 is stored with account 7; with no UPN it gets null.
                int? accountId = byObjectId.TryGetValue(m.ObjectId, out int byId)
                    ? byId
                    : (string.IsNullOrEmpty(m.UserPrincipalName)
                        ? null
                        : (byUpn.TryGetValue(m.UserPrincipalName, out int byName) ? byName : (int?)null));

                db.ConnectorAccessGroupMembers.Add(new ConnectorAccessGroupMemberEntity
                {
                    ConnectionId = group.ConnectionId,
                    AzureObjectId = m.ObjectId,
                    UserPrincipalName = m.UserPrincipalName,
                    CynedexAccountId = accountId,
                    CapturedAt = now,
                });
            }

            db.SaveChanges();
        }


        /// <summary>
        /// Upserts the one state row per connection, found by primary key. GroupId is stored so
        /// GetUserStatus can tell a state written for an earlier group from a current one.
        /// </summary>
        private void WriteState(AccessGroup group, ConnectorAccessGroupStatus status, string message)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            ConnectorAccessGroupStateEntity entity = db.ConnectorAccessGroupState.Find(group.ConnectionId);
            if (entity == null)
            {
                entity = new ConnectorAccessGroupStateEntity { ConnectionId = group.ConnectionId };
                db.ConnectorAccessGroupState.Add(entity);
            }

            entity.GroupId = group.GroupId;
            entity.Status = (int)status;
            // Longer messages are cut to their first 2000 characters, so 2500 characters become
            // 2000; null stays null.
            entity.Message = message != null && message.Length > 2000 ? message.Substring(0, 2000) : message;
            entity.CheckedAt = Now();

            db.SaveChanges();
        }

        /// <summary>
        /// Used when a connection has no group: removes its snapshot rows and state row in one
        /// save, so nothing stale is shown.
        /// </summary>
        private void ClearSnapshotAndState(int connectionId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            db.ConnectorAccessGroupMembers.RemoveRange(
                db.ConnectorAccessGroupMembers.Where(m => m.ConnectionId == connectionId).ToList());

            ConnectorAccessGroupStateEntity entity = db.ConnectorAccessGroupState.Find(connectionId);
            if (entity != null)
                db.ConnectorAccessGroupState.Remove(entity);

            db.SaveChanges();
        }

        /// <summary>
        /// Keeps at most one row per connection and account: a repeated suspension overwrites
        /// group, object id and time instead of adding another row.
        /// </summary>
        private void RecordSuspended(AccessGroup group, int accountId, string objectId)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            ConnectorSuspendedAccessGroupEntity existing = db.ConnectorSuspendedAccessGroups
                .FirstOrDefault(s => s.ConnectionId == group.ConnectionId && s.AccountId == accountId);

            if (existing == null)
            {
                db.ConnectorSuspendedAccessGroups.Add(new ConnectorSuspendedAccessGroupEntity
                {
                    ConnectionId = group.ConnectionId,
                    AccountId = accountId,
                    GroupId = group.GroupId,
                    AzureObjectId = objectId,
                    SuspendedAt = Now(),
                });
            }
            else
            {
                existing.GroupId = group.GroupId;
                existing.AzureObjectId = objectId;
                existing.SuspendedAt = Now();
            }

            db.SaveChanges();
        }

        /// <summary>
        /// Looks the row up by primary key; a row that is already gone changes nothing and nothing
        /// is saved.
        /// </summary>
        private void ForgetSuspended(int id)
        {
            using EnterpriseServerContext db = dbContextFactory.Create();

            ConnectorSuspendedAccessGroupEntity row = db.ConnectorSuspendedAccessGroups.Find(id);
            if (row != null)
            {
                db.ConnectorSuspendedAccessGroups.Remove(row);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Every connection of the organization, with or without a group, so suspended rows on
        /// connections whose group was later cleared are still found and reported.
        /// </summary>
        private static HashSet<int> OrgConnectionIds(EnterpriseServerContext db, int orgItemId)
        {
            return db.ConnectorConnections
                .Where(c => c.OrgItemId == orgItemId)
                .Select(c => c.Id)
                .ToHashSet();
        }


        /// <summary>
        /// Entries are filed under the User object type, with the account id written in invariant
        /// culture as the object id.
        /// </summary>
        private void LogUserAudit(int accountId, ObjectAuditLogActionType actionType, string message)
        {
            objectAuditLog.Value.Log(ObjectAuditLogObjectType.User, accountId.ToString(CultureInfo.InvariantCulture), actionType, message);
        }

        /// <summary>
        /// Every timestamp this service stores comes from the injected clock, converted from a
        /// NodaTime Instant to a DateTimeOffset with zero offset.
        /// </summary>
        private DateTimeOffset Now()
        {
            return clock.GetCurrentInstant().ToDateTimeOffset();
        }

        /// <summary>
        /// A null value counts as absent: both null gives null, one null gives the other, and equal
        /// values return b.
        /// </summary>
        private static DateTimeOffset? MaxOf(DateTimeOffset? a, DateTimeOffset? b)
        {
            return a.HasValue && (!b.HasValue || a.Value > b.Value) ? a : b;
        }
    }
}
