/*
 * Manages a user's third-party licences on an organisation's connector connections: suspend and
 * restore, provisioning, single and bulk assign and revoke, offboarding, and an offboarding
 * preview. Most operations build the runtime connection by id, resolve its connector by key, and
 * compare the connector's declared and effective capabilities before calling the vendor. Each
 * vendor success is mirrored into ConnectorUserLicenses, the Assigned counters and
 * ConnectorSuspendedLicenses, every write in its own short-lived context. Where the effective
 * capability is missing, the access group step alone carries the change, and group removal waits
 * until no other licence is recorded on that connection.
 */
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Connectors
{
    /// <summary>
    /// Holds no state of its own beyond the injected services, and every method opens its own
    /// database contexts, so no entity tracking is shared between calls or between the steps of one
    /// call.
    /// </summary>
    public sealed class ConnectorLifecycleService : IConnectorLifecycleService
    {
        /// <summary>
        /// Source name passed to StartTask by every method here that opens a task scope; suspend
        /// and provision write to the task log without starting a task of their own.
        /// </summary>
        private const string AuditSource = "CONNECTORS";

        private readonly IConnectorExecutionService _execution;
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// Receives every log line, task parameter and task scope written by this class.
        /// </summary>
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Source of the SuspendedAt and AssignedDate timestamps, so time comes from the injected
        /// clock rather than the system clock.
        /// </summary>
        private readonly IClock _clock;
        /// <summary>
        /// The audit log controller and the access group service are reached through Value at each
        /// use rather than held directly.
        /// </summary>
        private readonly Defer<IObjectAuditLogController> _objectAuditLog;
        private readonly Defer<IConnectorAccessGroupService> _accessGroups;

        /// <summary>
        /// Only stores the dependencies; nothing is called until a method runs.
        /// </summary>
        public ConnectorLifecycleService(
            IConnectorExecutionService execution,
            IDbContextFactory dbContextFactory,
            ITaskManager taskManager,
            IClock clock,
            Defer<IObjectAuditLogController> objectAuditLog,
            Defer<IConnectorAccessGroupService> accessGroups)
        {
            _execution = execution;
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _clock = clock;
            _objectAuditLog = objectAuditLog;
            _accessGroups = accessGroups;
        }

        /// <summary>
        /// Every per-user audit entry in this class goes through here, keyed as a USER object by
        /// the account id written with the invariant culture, so the key text does not depend on
        /// the server's culture settings.
        /// </summary>
        private void LogUserAudit(
            int accountId,
            ObjectAuditLogActionType actionType,
            string message
        )
        {
            _objectAuditLog.Value.Log(
                ObjectAuditLogObjectType.USER,
                accountId.ToString(CultureInfo.InvariantCulture),
                actionType,
                message
            );
        }

        /// <summary>
        /// Suspends a user's licences: the per-user opt-out is honoured first, then the access
        /// group suspend step runs, then each licence row recorded for the account on this
        /// organisation's connections is copied into ConnectorSuspendedLicenses before any vendor
        /// is asked to suspend. Recording first means the suspended SKUs survive even when a vendor
        /// call later fails or throws, so RestoreUserLicensesAsync has them to work from. Each
        /// distinct pair of connection and vendor identity gets one vendor call carrying every SKU
        /// recorded for that connection.
        /// </summary>
        public async Task SuspendUserLicensesAsync(int orgItemId, int accountId,
            CancellationToken ct = default)
        {
            // GetSuspendOptOut also checks that the account belongs to the organisation and throws
            // ArgumentException when it does not, so a foreign account stops the whole suspend
            // here, before the access group step.
            if (GetSuspendOptOut(orgItemId, accountId))
            {
                // Skipped entirely: no access group change, no suspended record and no vendor
                // call.
                _taskManager.Write($"Connector license suspend skipped for account {accountId} (per-user opt-out).");
                return;
            }

            // Remove the account from its Entra seat-suspension groups first.
            await AccessGroupStepAsync("suspend", accountId, () => _accessGroups.Value.SuspendAsync(orgItemId, accountId));

            List<(int ConnectionId, string? ExternalUserId)> targets;
            // Built from the same rows as targets but grouped by connection only, so a connection
            // with two vendor identities for the account sends the combined SKU list with both
            // calls.
            Dictionary<int, List<string>> skusByConnection; // connectionId -> SKUs to suspend

            using (var db = _dbContextFactory.Create())
            {
                // Account ids are only unique within a provider, so licence rows are narrowed to
                // the connections this organisation owns instead of being taken by account id
                // alone.
                var orgConnectionIds = db.ConnectorConnections
                    .Where(c => c.OrgItemId == orgItemId)
                    .Select(c => c.Id)
                    .ToHashSet();

                // AsEnumerable moves the rest of the query into memory: the account's rows on
                // every connection are read, then filtered against the in-memory set of this
                // organisation's connection ids.
                var rows = db.ConnectorUserLicenses
                    .Where(u => u.CynedexAccountId == accountId)
                    .Select(u => new { u.ConnectionId, u.ExternalUserId, u.Sku })
                    .AsEnumerable()
                    .Where(u => orgConnectionIds.Contains(u.ConnectionId))
                    .ToList();

                // Distinct compares the tuples by value, so rows (5, "x", "A") and (5, "x", "B")
                // collapse into one target (5, "x") that is suspended with a single vendor call.
                targets = rows
                    .Select(u => (u.ConnectionId, u.ExternalUserId))
                    .Distinct()
                    .ToList();

                // SKU names are deduplicated without regard to case, so "E3" and "e3" recorded on
                // one connection are sent to the vendor once.
                skusByConnection = rows
                    .GroupBy(u => u.ConnectionId)
                    .ToDictionary(
                        g => g.Key,
                        g => g.Select(u => u.Sku)
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .ToList());

                // Nothing is written when the account has no rows on this organisation's
                // connections.
                if (rows.Count > 0)
                {
                    // One timestamp is shared by every row of this pass, so all SKUs suspended
                    // together carry the same SuspendedAt.
                    var now = _clock.GetCurrentInstant().ToDateTimeOffset();

                    foreach (var row in rows)
                    {
                        // The suspended table is matched here by connection, account and SKU:
                        // suspending the same SKU again refreshes the existing row instead of
                        // adding a duplicate.
                        var existing = db.ConnectorSuspendedLicenses
                            .FirstOrDefault(s => s.ConnectionId == row.ConnectionId
                                           && s.AccountId == accountId
                                           && s.Sku == row.Sku);

                        if (existing == null)
                        {
                            db.ConnectorSuspendedLicenses.Add(new ConnectorSuspendedLicenseEntity
                            {
                                ConnectionId = row.ConnectionId,
                                AccountId = accountId,
                                ExternalUserId = row.ExternalUserId,
                                Sku = row.Sku,
                                SuspendedAt = now
                            });
                        }
                        else
                        {
                            // The vendor identity is refreshed as well, so a later restore
                            // addresses the identity the latest licence row holds.
                            existing.ExternalUserId = row.ExternalUserId;
                            existing.SuspendedAt = now;
                        }
                    }

                    // All inserts and updates of this pass are saved in one call, before any
                    // vendor is contacted.
                    db.SaveChanges();
                }
            }

            // An account whose vendor accounts were never matched by a sync has no licence rows,
            // so there is nothing to suspend and no suspended record was written.
            if (targets.Count == 0)
            {
                _taskManager.Write($"No third-party licenses recorded for account {accountId}; nothing to suspend. " +
                    "(If the user does hold licenses, run a connector sync first so they are matched.)");
                return;
            }

            _taskManager.Write($"Suspending third-party licenses for account {accountId}: {targets.Count} target(s).");

            // Each target has its own try block: a connector that throws is logged and the loop
            // moves on to the next connection.
            foreach ((int connectionId, string? externalUserId) in targets)
            {
                try
                {
                    // Built inside the try block, so a connection that cannot be built is logged
                    // like any other per-target error.
                    var connection = _execution.BuildRuntimeConnection(connectionId);

                    // A connection whose key has no registered connector is skipped with a
                    // warning; its suspended records stay in place.
                    if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                    {
                        _taskManager.WriteWarning($"No connector registered for '{connection.ConnectorKey}' (connection {connectionId}); cannot suspend '{externalUserId}'.");
                        continue;
                    }

                    // Falls back to an empty SKU list when the connection has no entry.
                    var skus = skusByConnection.TryGetValue(connectionId, out var list) ? list : [];
                    // Without a recorded vendor identity the account's login email is used;
                    // ResolveEmail returns an empty string when the account cannot be found.
                    var target = string.IsNullOrEmpty(externalUserId) ? ResolveEmail(accountId) : externalUserId;
                    var result = await connector.SuspendUserAsync(connection, target, skus, ct);

                    if (result.Success)
                    {
                        _taskManager.Write($"Suspended '{externalUserId}' on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");
                        LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: suspended on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");

                        // The local assignment rows go only after the vendor confirms, which
                        // lowers the connection's Assigned counters; the suspended rows written
                        // above remain so the SKUs can be restored.
                        foreach (var sku in skus)
                            RemoveLocalAssignment(connectionId, accountId, sku);
                    }
                    else
                    {
                        // On failure the local assignment rows stay as they were, and the
                        // suspended records written above still exist.
                        _taskManager.WriteWarning($"Suspend FAILED for '{externalUserId}' on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
                        LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: suspend FAILED on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Suspend threw for '{externalUserId}' on connector connection {connectionId} (account {accountId}).");
                }
            }
        }

        /// <summary>
        /// Provisions a user at each selected connection with the SKUs chosen for it. The vendor
        /// identity and a default name come from the account; each selection is then checked for
        /// SKUs, organisation and a registered connector. A connection whose effective capabilities
        /// lack AssignLicense is handled through its access group alone; otherwise the vendor
        /// creates the user with all selected SKUs in one request and the group grant follows. Each
        /// selection has its own try block, so one failing connection does not stop the rest.
        /// </summary>
        public async Task ProvisionUserLicensesAsync(int orgItemId, int accountId,
            IReadOnlyList<ConnectorProvisionSelection> selections,
            string? firstName = null, string? lastName = null,
            CancellationToken ct = default)
        {
            // An empty or missing selection list returns without writing anything to the task log.
            if (selections == null || selections.Count == 0)
                return;

            // The vendor identity is the primary email address, falling back to the User Principal Name; the display
            // name fills in a missing first and last name.
            var identity = ResolveAccountIdentity(accountId);

            // A missing account ends provisioning for every selection with a single warning.
            if (identity is null)
            {
                _taskManager.WriteWarning($"Account {accountId} not found; skipping third-party license provisioning.");
                return;
            }

            // ResolveAccountIdentity never hands back a null email, substituting an empty string
            // instead, which the length check below relies on.
            var (_, email, displayName) = identity.Value;

            // Without a first or last name given, split the display name.
            if (string.IsNullOrWhiteSpace(firstName) && string.IsNullOrWhiteSpace(lastName)
                && !string.IsNullOrWhiteSpace(displayName))
            {
                // Used only when neither name was supplied; split on single spaces after trimming,
                // so "First Middle Last" gives first name "First" and last name "Middle Last",
                // while a one-word display name gives that word and a null last name.
                var parts = displayName.Trim().Split(' ');
                firstName = parts[0];
                lastName = parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null;
            }

            // Checked after the name split, so a missing email still ends provisioning for all
            // selections with one warning.
            if (email.Length == 0)
            {
                _taskManager.WriteWarning($"Account {accountId} has no email; skipping third-party license provisioning.");
                return;
            }

            _taskManager.Write($"Provisioning third-party licenses for '{email}' (account {accountId}): {selections.Count} selection(s).");

            foreach (var selection in selections)
            {
                // A selection with no SKUs is skipped before its connection is built, so it costs
                // no database or vendor work.
                if (selection.Skus == null || selection.Skus.Count == 0)
                {
                    _taskManager.WriteWarning($"Connector connection {selection.ConnectionId}: no SKUs selected; skipped.");
                    continue;
                }

                try
                {
                    // Built inside the try block, so a connection that cannot be built is logged
                    // and the next selection still runs.
                    var connection = _execution.BuildRuntimeConnection(selection.ConnectionId);

                    // The connection id comes from the caller, so a connection owned by another
                    // organisation is refused here.
                    if (connection.OrgItemId != orgItemId)
                    {
                        _taskManager.WriteWarning($"Connector connection {selection.ConnectionId} belongs to organization {connection.OrgItemId}, not {orgItemId}; skipped.");
                        continue;
                    }

                    if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                    {
                        _taskManager.WriteWarning($"No connector registered for '{connection.ConnectorKey}' (connection {selection.ConnectionId}); cannot provision '{email}'.");
                        continue;
                    }

                    // Declared capabilities are not consulted here: any connection whose effective
                    // capabilities lack AssignLicense takes the group path, where
                    // VendorStepSkipped turns an unconfigured group into a failure because nothing
                    // else would deliver the licence.
                    if (!connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.AssignLicense))
                    {
                        // Delivered by the group alone: the provisioner creates the vendor account and sets its
                        // products when the person is added to the access group.
                        var grouped = await GrantAccessGroupAsync(orgItemId, selection.ConnectionId, accountId);
                        var groupOnly = VendorStepSkipped(connection, connector, grouped, granting: true);

                        // A successful group-only step is logged as information, carrying the
                        // group message and the note that the provisioner creates the vendor
                        // account.
                        if (groupOnly.Success)
                            _taskManager.Write($"'{connection.DisplayName}' ({connection.ConnectorKey}): {groupOnly.Message}");
                        else
                            _taskManager.WriteWarning($"Provision skipped for '{email}' on '{connection.DisplayName}' ({connection.ConnectorKey}): {groupOnly.Message}");

                        continue;
                    }

                    // All selected SKUs travel in one request, so the vendor creates the user and
                    // assigns them together; ToList copies the selection's SKUs into the request.
                    var request = new ProvisionRequest
                    {
                        Email = email,
                        FirstName = firstName,
                        LastName = lastName,
                        Skus = selection.Skus.ToList()
                    };

                    // The names may be null here when none were passed and the account has no
                    // display name.
                    var result = await connector.ProvisionUserAsync(connection, request, ct);

                    if (result.Success)
                    {
                        _taskManager.Write($"Provisioned '{email}' on '{connection.DisplayName}' ({connection.ConnectorKey}) with SKUs [{string.Join(", ", request.Skus)}].{Note(result.Message)}");
                        // The group is granted only after the vendor succeeded; its outcome is not
                        // inspected here, since GuardAccessGroupAsync has already logged a thrown
                        // failure.
                        await GrantAccessGroupAsync(orgItemId, selection.ConnectionId, accountId);
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Provision FAILED for '{email}' on '{connection.DisplayName}' ({connection.ConnectorKey}), SKUs [{string.Join(", ", request.Skus)}]: {result.Message}");
                    }
                }
                catch (Exception ex)
                {
                    // Logged only; the next selection still runs and the method does not throw for
                    // it.
                    _taskManager.WriteError(ex, $"Provision threw for '{email}' on connector connection {selection.ConnectionId} (account {accountId}).");
                }
            }
        }

        /// <summary>
        /// Assigns one SKU to one user on one connection inside its own task. Declared capabilities
        /// decide whether the connector can ever assign; effective capabilities decide whether this
        /// connection assigns directly or only through its access group. A direct success is
        /// recorded locally and audited, the group grant follows, and the group outcome is appended
        /// to the returned message. Expected failures come back as failed results; unexpected
        /// exceptions are logged to the task and rethrown.
        /// </summary>
        public async Task<ConnectorActionResult> AssignUserLicenseAsync(int orgItemId, int accountId, int connectionId,
            string sku, CancellationToken ct = default)
        {
            // The task scope is disposed when the method returns or throws, so every log line
            // below belongs to this assignment's task.
            using var task = _taskManager.StartTask(AuditSource, "ASSIGN_USER_LICENSE", accountId);
            
            try
            {
                _taskManager.WriteParameter("ConnectionId", connectionId);
                _taskManager.WriteParameter("Sku", sku);
                _taskManager.WriteParameter("OrgItemId", orgItemId);
                
                // Checks connection ownership, connector registration, account existence, account
                // ownership and email in that order; the first to fail supplies the result
                // returned to the caller.
                var ctx = ResolveUserConnection(orgItemId, accountId, connectionId, out var failure);
               
                if (ctx == null)
                {
                    _taskManager.WriteWarning(failure!.Message);
                    return failure;
                }

                // Declared capability: a connector that can never assign fails outright, with no
                // access group change.
                if (!ctx.Connector.Capabilities.HasFlag(ConnectorCapabilities.AssignLicense))
                {
                    var unsupported = "Connector '" + ctx.Connection.ConnectorKey + "' does not support assigning licenses.";
                    
                    _taskManager.WriteWarning(unsupported);
                    return ConnectorActionResult.Fail(unsupported);
                }

                // The connector can assign, but not on this connection, so the access group grant
                // is the whole operation and the result is derived from the group outcome.
                if (!ctx.Connector.GetEffectiveCapabilities(ctx.Connection).HasFlag(ConnectorCapabilities.AssignLicense))
                {
                    var grouped = await GrantAccessGroupAsync(orgItemId, connectionId, accountId);
                    return VendorStepSkipped(ctx.Connection, ctx.Connector, grouped, granting: true);
                }
                    
                // The account's login email is the identity sent to the vendor when assigning.
                var result = await ctx.Connector.AssignLicenseAsync(ctx.Connection, ctx.Email, sku, ct);
                // Only this single-assign path writes the connector's diagnostic trace to the task
                // log.
                LogDiagnostics(ctx.Connection, result);

                if (!result.Success)
                {
                    _taskManager.WriteWarning($"Assign '{sku}' to '{ctx.Email}' on '{ctx.Connection.DisplayName}' FAILED: {result.Message}");
                    LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                        $"Connector: assign '{sku}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}) FAILED: {result.Message}");
                    return result;
                }

                // The vendor's own id for the user is stored when it returns one, otherwise the
                // email, so a later revoke can address the same identity.
                UpsertLocalAssignment(connectionId, accountId, sku, ctx.Email, result.ExternalUserId ?? ctx.Email);
                _taskManager.Write($"Assigned '{sku}' to '{ctx.Email}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}).");
                LogUserAudit(accountId, ObjectAuditLogActionType.ADD,
                    $"Connector: assigned '{sku}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}).");

                // The group grant comes after the licence is recorded, so a group failure leaves
                // the licence assigned and only adds a note to the returned message.
                var group = await GrantAccessGroupAsync(orgItemId, connectionId, accountId);
                
                return WithAccessGroupNote(result, group);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Assign license '{sku}' threw for account {accountId} on connection {connectionId}.");
                // Rethrown after logging, so callers still see the exception;
                // OperationCanceledException takes this path too.
                throw;
            }
        }

        /// <summary>
        /// Revokes one SKU from one user on one connection inside its own task. It follows
        /// AssignUserLicenseAsync, except that a connection without direct revoke can only remove
        /// the whole group membership, which is allowed just when this SKU is the person's last
        /// recorded licence there. A direct revoke addresses the vendor identity recorded for this
        /// SKU and, once no licence is left on the connection, also removes the person from the
        /// access group.
        /// </summary>
        public async Task<ConnectorActionResult> RevokeUserLicenseAsync(int orgItemId, int accountId, int connectionId,
            string sku, CancellationToken ct = default)
        {
            using var task = _taskManager.StartTask(AuditSource, "REVOKE_USER_LICENSE", accountId);
            
            try
            {
                _taskManager.WriteParameter("ConnectionId", connectionId);
                _taskManager.WriteParameter("Sku", sku);
                _taskManager.WriteParameter("OrgItemId", orgItemId);
                
                var ctx = ResolveUserConnection(orgItemId, accountId, connectionId, out var failure);
                
                if (ctx == null)
                {
                    _taskManager.WriteWarning(failure!.Message);
                    return failure;
                }

                // A connector that declares no revoke support fails outright, with no access group
                // change.
                if (!ctx.Connector.Capabilities.HasFlag(ConnectorCapabilities.RevokeLicense))
                {
                    var unsupported = "Connector '" + ctx.Connection.ConnectorKey + "' does not support revoking licenses.";
                    _taskManager.WriteWarning(unsupported);
                    return ConnectorActionResult.Fail(unsupported);
                }

                // Effective capability missing: on this connection only the group membership can
                // be changed.
                if (!ctx.Connector.GetEffectiveCapabilities(ctx.Connection).HasFlag(ConnectorCapabilities.RevokeLicense))
                {
                    // Licences at this vendor follow group membership, so one cannot be taken away on its own, and
                    // removing the person from the group would strip their other licences too. The group membership
                    // goes with the last licence.
                    if (RemainingSkus(connectionId, accountId, sku) > 0)
                    {
                        // The remaining count leaves this SKU out, so an account holding A and B
                        // that revokes A still has 1 and is refused, while one holding only A
                        // reaches the group removal. The count reads local rows, so licences no
                        // sync has recorded are not counted.
                        var owned = "'" + ctx.Connection.DisplayName + "' is provisioned by another system, so individual licences are managed there. " +
                            "TalleRex can only take away all of this person's access, by removing them from the Entra access group, and does that only when their last licence is revoked.";

                        _taskManager.WriteWarning(owned);
                        return ConnectorActionResult.Fail(owned);
                    }
                    
                    // On this path the local assignment row is left in place; only the group
                    // membership changes.
                    var grouped = await RevokeAccessGroupAsync(orgItemId, connectionId, accountId);
                    return VendorStepSkipped(ctx.Connection, ctx.Connector, grouped, granting: false);
                }

                // Revoke against the exact identity assigned at the vendor; fall back to the email.
                string target;
                
                // The first matching row's ExternalUserId is used, and a null id or no row at all
                // falls back to the email.
                using (var db = _dbContextFactory.Create())
                {
                    target = db.ConnectorUserLicenses
                        .Where(u => u.CynedexAccountId == accountId && u.ConnectionId == connectionId && u.Sku == sku)
                        .Select(u => u.ExternalUserId)
                        .FirstOrDefault() ?? ctx.Email;
                }

                // The vendor is asked to revoke from the recorded identity, which may differ from
                // the email the assign path sent.
                var result = await ctx.Connector.RevokeLicenseAsync(ctx.Connection, target, sku, ct);

                if (!result.Success)
                {
                    _taskManager.WriteWarning($"Revoke '{sku}' from '{target}' on '{ctx.Connection.DisplayName}' FAILED: {result.Message}");
                    LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                        $"Connector: revoke '{sku}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}) FAILED: {result.Message}");
                    return result;
                }

                // The local rows go only after the vendor confirms, so the RemainingSkus count
                // that follows already excludes this SKU.
                RemoveLocalAssignment(connectionId, accountId, sku);
                _taskManager.Write($"Revoked '{sku}' from '{target}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}).");
                LogUserAudit(accountId, ObjectAuditLogActionType.DELETE,
                    $"Connector: revoked '{sku}' on '{ctx.Connection.DisplayName}' ({ctx.Connection.ConnectorKey}).");

                // No licences left on this connection: remove the person from the Entra access group, which is what
                // revokes their access at the vendor.
                var group = RemainingSkus(connectionId, accountId) == 0
                    ? await RevokeAccessGroupAsync(orgItemId, connectionId, accountId)
                    : ConnectorAccessGroupOutcome.NotConfigured;
                
                // NotConfigured stands for both "no group" and "licences remain", and in either
                // case WithAccessGroupNote returns the vendor result unchanged.
                return WithAccessGroupNote(result, group);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Revoke license '{sku}' threw for account {accountId} on connection {connectionId}.");
                throw;
            }
        }
        
        /// <summary>
        /// Assigns or revokes one SKU for many accounts on one connection, in a single task keyed
        /// by the organisation. Connection-level problems fail every account with the same message;
        /// account-level problems fail only that account. Accounts that pass are either handled one
        /// by one through the access group or sent to the connector in one bulk call. The result
        /// list holds the identity failures first, followed by one entry per remaining target in
        /// input order.
        /// </summary>
        public async Task<IList<ConnectorBulkUserResultInfo>> SetUserLicensesBulkAsync(int orgItemId, IReadOnlyList<int> accountIds,
            int connectionId, string sku, bool assign, CancellationToken ct = default)
        {
            // The task name records the direction, so assign and revoke runs are told apart in the
            // task log.
            var taskName = assign ? "ASSIGN_USER_LICENSES_BULK" : "REVOKE_USER_LICENSES_BULK";
            using var task = _taskManager.StartTask(AuditSource, taskName, orgItemId);
            
            try
            {
                _taskManager.WriteParameter("ConnectionId", connectionId);
                _taskManager.WriteParameter("Sku", sku);
                _taskManager.WriteParameter("OrgItemId", orgItemId);
                _taskManager.WriteParameter("AccountCount", accountIds.Count);
                
                var results = new List<ConnectorBulkUserResultInfo>(accountIds.Count);

                // Parameters are written before this check, so an empty request still leaves a
                // task recording an account count of 0.
                if (accountIds.Count == 0)
                    return results;

                // Connection checks run once for the whole batch; each failure goes through
                // FailAll, which logs one warning rather than one per account.
                var connection = _execution.BuildRuntimeConnection(connectionId);

                if (connection.OrgItemId != orgItemId)
                    return FailAll(accountIds, $"Connector connection {connectionId} does not belong to organization {orgItemId}.");

                if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                    return FailAll(accountIds, "No connector is registered for '" + connection.ConnectorKey + "'.");

                var capability = assign ? ConnectorCapabilities.AssignLicense : ConnectorCapabilities.RevokeLicense;
                
                if (!connector.Capabilities.HasFlag(capability))
                    return FailAll(accountIds, $"Connector '{connection.ConnectorKey}' does not support {(assign ? "assigning" : "revoking")} licenses.");

                // True when this connection performs the action itself; when false, every target
                // goes through the access group instead of the bulk vendor call.
                var direct = connector.GetEffectiveCapabilities(connection).HasFlag(capability);

                // Resolve each account's identity up front. A failure here is that user's alone; the rest still run.
                var targets = new List<(int AccountId, string Identity, string? Email)>();
                
                foreach (var accountId in accountIds)
                {
                    // One identity lookup, each with its own database context, per requested
                    // account.
                    var identity = ResolveAccountIdentity(accountId);

                    if (identity is null)
                    {
                        results.Add(Failed(accountId, $"Account {accountId} not found."));
                        continue;
                    }

                    var (owningOrgId, email, _) = identity.Value;

                    // An account from another provider may share an id with one of this organisation's accounts, so the
                    // organisation is checked rather than trusting that the caller filtered it.
                    if (owningOrgId != orgItemId)
                    {
                        results.Add(Failed(accountId, $"Account {accountId} does not belong to organization {orgItemId}."));
                        continue;
                    }

                    // The email is required even for revoke, because it is the fallback vendor
                    // identity and the address stored with a new local assignment.
                    if (string.IsNullOrEmpty(email))
                    {
                        results.Add(Failed(accountId, $"Account {accountId} has no email address."));
                        continue;
                    }

                    // Revoke needs the identity the vendor knows the account by, which for a vendor that lets sign-in be
                    // renamed is not the address. Without a matching sync it falls back to the address.
                    var identityForVendor = assign
                        ? email
                        : ResolveExternalUserId(connectionId, accountId, sku) ?? email;

                    // Only accounts that passed every check are queued; the failures are already
                    // in results.
                    targets.Add((accountId, identityForVendor, email));
                }

                // When every account failed its own checks, the list returned holds only those
                // failures and no vendor or group call is made.
                if (targets.Count == 0)
                    return results;
                
                if (!direct)
                {
                    // Delivered by the group alone: the provisioner creates the vendor account and sets its products
                    // when someone is added to the access group, and removes them when that person leaves it. Nothing
                    // here can take one licence away, because the licences at this vendor all flow from group
                    // membership, which means everyone in the group holds the same ones.
                    foreach (var target in targets)
                    {
                        // Cancellation is checked between accounts on the group path, so a
                        // cancelled run stops before the next group change; accounts already
                        // handled keep their changes.
                        ct.ThrowIfCancellationRequested();

                        // A person holding another licence at this vendor must not lose their sign-in to this removal.
                        if (!assign && RemainingSkus(connectionId, target.AccountId, sku) > 0)
                        {
                            // The count leaves this SKU out: an account holding this SKU and one
                            // other gets this failure and stays in the group, while one holding
                            // only this SKU goes on to be removed.
                            results.Add(Failed(target.AccountId,
                                "'" + connection.DisplayName + "' is provisioned by another system, so individual licences are managed there; " +
                                "TalleRex removes people from the Entra access group only when their last licence is revoked."));
                            continue;
                        }
                        
                        // One group grant or removal per account; GuardAccessGroupAsync turns a
                        // thrown error into a Failed outcome, so one account's exception does not
                        // end the batch.
                        var step = assign
                            ? await GrantAccessGroupAsync(orgItemId, connectionId, target.AccountId)
                            : await RevokeAccessGroupAsync(orgItemId, connectionId, target.AccountId);

                        // The assign flag doubles as the granting argument, so an unconfigured
                        // group asks the connector to explain AssignLicense or RevokeLicense to
                        // match the direction.
                        var group = VendorStepSkipped(connection, connector, step, assign);

                        results.Add(group.Success
                            ? new ConnectorBulkUserResultInfo { AccountId = target.AccountId, Success = true, Message = group.Message }
                            : Failed(target.AccountId, group.Message));
                    }

                    // The failure count includes the identity failures gathered earlier, and the
                    // total printed is the number requested: with 5 accounts, 1 not found and 1
                    // group failure, it reports 3 of 5 and 2 failed.
                    int failedGroup = results.Count(r => !r.Success);
                    
                    _taskManager.Write($"'{connection.DisplayName}' ({connection.ConnectorKey}) is provisioned by another system; " +
                        $"{(assign ? "granted" : "removed")} access through the Entra access group for {results.Count - failedGroup} of " +
                        $"{accountIds.Count} user(s); {failedGroup} failed.");

                    return results;
                }
                
                // One bulk call carries every remaining identity in target order, and the outcomes
                // are matched back to accounts by position.
                var outcomes = await connector.SetLicenseBulkAsync(
                    connection,
                    targets.Select(t => t.Identity).ToList(),
                    sku,
                    assign,
                    ct);

                for (int i = 0; i < targets.Count; i++)
                {
                    var target = targets[i];

                    // A shorter outcome list fails the unmatched accounts instead of indexing past
                    // its end; outcomes beyond the number of targets are ignored.
                    if (i >= outcomes.Count)
                    {
                        results.Add(Failed(target.AccountId, "Connector '" + connection.ConnectorKey + "' returned no result for this user."));
                        continue;
                    }

                    var outcome = outcomes[i];

                    if (!outcome.Success)
                    {
                        _taskManager.WriteWarning($"{(assign ? "Assign" : "Revoke")} '{sku}' for '{target.Identity}' on '{connection.DisplayName}' FAILED: {outcome.Message}");
                        LogUserAudit(target.AccountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: {(assign ? "assign" : "revoke")} '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}) FAILED: {outcome.Message}");
                        // A failed outcome without a message is stored with an empty message.
                        results.Add(Failed(target.AccountId, outcome.Message ?? string.Empty));
                        continue;
                    }
                    
                    // Keep the local record in step with the vendor.
                    if (assign)
                        UpsertLocalAssignment(connectionId, target.AccountId, sku, target.Email!, target.Identity);
                    else
                        RemoveLocalAssignment(connectionId, target.AccountId, sku);

                    // Successes are audited as ADD for assign and DELETE for revoke, while
                    // failures above are audited as MODIFY.
                    LogUserAudit(target.AccountId, assign ? ObjectAuditLogActionType.ADD : ObjectAuditLogActionType.DELETE,
                        $"Connector: {(assign ? "assigned" : "revoked")} '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}).");

                    // Removing the last licence on this connection ends the person's access through the Entra access
                    // group, which is what revokes them at the vendor; an assignment takes them into it.
                    var group = assign
                        ? await GrantAccessGroupAsync(orgItemId, connectionId, target.AccountId)
                        : (RemainingSkus(connectionId, target.AccountId) == 0
                            ? await RevokeAccessGroupAsync(orgItemId, connectionId, target.AccountId)
                            : ConnectorAccessGroupOutcome.NotConfigured);

                    // A licence change that succeeded stays a success even when the group step
                    // failed; the group message is returned only in that case, and the message is
                    // otherwise empty.
                    results.Add(new ConnectorBulkUserResultInfo
                    {
                        AccountId = target.AccountId,
                        Success = true,
                        Message = group.IsFailure ? group.Message : string.Empty
                    });
                }

                // Same arithmetic as the group path: identity failures, vendor failures and
                // missing outcomes all count as failed against the number requested.
                int failed = results.Count(r => !r.Success);
                _taskManager.Write($"{(assign ? "Assigned" : "Revoked")} '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}) for {results.Count - failed} of {accountIds.Count} user(s); {failed} failed.");
                
                return results;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The value WriteError returns is what gets thrown, so the logged error and the
                // thrown exception come from the same call.
                throw _taskManager.WriteError(ex, $"Bulk {(assign ? "assign" : "revoke")} of '{sku}' threw for organization {orgItemId} on connection {connectionId} ({accountIds.Count} account(s)).");
            }
        }

        /// <summary>
        /// Builds one failed per-account entry; every failure branch of the bulk path uses it.
        /// </summary>
        private static ConnectorBulkUserResultInfo Failed(int accountId, string message) =>
            new()
            {
                AccountId = accountId,
                Success = false,
                Message = message
            };

        // A connector's message appended to a log line after a space, or nothing when there is none.
        private static string Note(string? message) =>
            string.IsNullOrWhiteSpace(message) ? string.Empty : " " + message.Trim();

        // Writes a connector's own trace of what it asked and what came back to the task log, at most 30 lines.
        private void LogDiagnostics(ConnectorConnection connection, ConnectorActionResult result)
        {
            // Caps the trace at its first 30 lines and prefixes each with the connector key, so a
            // long trace cannot flood the task log.
            foreach (var line in result.Diagnostics.Take(30))
                _taskManager.Write("[" + connection.ConnectorKey + "] " + line);
        }
        
        /// <summary>
        /// Logs the message once and returns one failed entry per id in the given order; a repeated
        /// id gets a repeated entry.
        /// </summary>
        private List<ConnectorBulkUserResultInfo> FailAll(IReadOnlyList<int> accountIds, string message)
        {
            _taskManager.WriteWarning(message);
            return accountIds.Select(id => Failed(id, message)).ToList();
        }
        
        /// <summary>
        /// Returns the vendor identity recorded for this account, connection and SKU, or null when
        /// no row matches or the row holds none; callers then use the email.
        /// </summary>
        private string? ResolveExternalUserId(int connectionId, int accountId, string sku)
        {
            using var db = _dbContextFactory.Create();
            
            return db.ConnectorUserLicenses
                .Where(u => u.CynedexAccountId == accountId && u.ConnectionId == connectionId && u.Sku == sku)
                .Select(u => u.ExternalUserId)
                .FirstOrDefault();
        }

        // The connection/account/org/email boilerplate shared by the single-license executors. On failure returns
        // null and the caller surfaces `failure` (logging the warning at its own level).
        private sealed class UserConnectionContext
        {
            /// <summary>
            /// Set only by ResolveUserConnection, which returns a context only once all three
            /// values are known.
            /// </summary>
            public ConnectorConnection Connection { get; set; } = null!;
            public ISaaSConnector Connector { get; set; } = null!;
            /// <summary>
            /// Never empty on a returned context: an account with no email fails resolution.
            /// </summary>
            public string Email { get; set; } = string.Empty;
        }

        /// <summary>
        /// Runs its checks in a fixed order: connection ownership, registered connector, account
        /// existence, account ownership, email. A null context always comes with failure set, and a
        /// returned context with failure unset.
        /// </summary>
        private UserConnectionContext? ResolveUserConnection(int orgItemId, int accountId, int connectionId,
            out ConnectorActionResult failure)
        {
            var connection = _execution.BuildRuntimeConnection(connectionId);

            if (connection.OrgItemId != orgItemId)
            {
                failure = ConnectorActionResult.Fail($"Connector connection {connectionId} does not belong to organization {orgItemId}.");
                return null;
            }

            if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
            {
                failure = ConnectorActionResult.Fail($"No connector is registered for '{connection.ConnectorKey}'.");
                return null;
            }

            var identity = ResolveAccountIdentity(accountId);

            if (identity is null)
            {
                failure = ConnectorActionResult.Fail($"Account {accountId} not found.");
                return null;
            }

            var (owningOrgId, accountEmail, _) = identity.Value;

            // An account from another provider can share an id with one of this organisation's accounts, so the
            // organisation is checked rather than trusting the caller to have resolved it.
            if (owningOrgId != orgItemId)
            {
                failure = ConnectorActionResult.Fail($"Account {accountId} does not belong to organization {orgItemId}.");
                return null;
            }

            // An account with neither a primary address nor a UPN reaches here as an empty string
            // and fails the check below.
            var email = accountEmail ?? string.Empty;

            if (email.Length == 0)
            {
                failure = ConnectorActionResult.Fail($"Account {accountId} has no email address.");
                return null;
            }

            // Carries no value on success; callers read failure only when the context is null.
            failure = null!;
            
            return new UserConnectionContext
            {
                Connection = connection,
                Connector = connector,
                Email = email
            };
        }

        /// <summary>
        /// Inserts or re-links one local assignment row. The row is found by connection, vendor
        /// identity and SKU rather than by account, so a row a sync already recorded for the same
        /// vendor user is re-pointed at this account instead of duplicated. The Assigned counter on
        /// the connection's licence row rises only when a new row is added, so recording an
        /// existing assignment again leaves it unchanged.
        /// </summary>
        private void UpsertLocalAssignment(int connectionId, int accountId, string sku, string email, string externalUserId)
        {
            using var db = _dbContextFactory.Create();

            var existing = db.ConnectorUserLicenses
                .FirstOrDefault(u => u.ConnectionId == connectionId && u.ExternalUserId == externalUserId && u.Sku == sku);

            if (existing == null)
            {
                // AssignedDate is stored as a UTC DateTime taken from the injected clock.
                db.ConnectorUserLicenses.Add(new ConnectorUserLicenseEntity
                {
                    ConnectionId = connectionId,
                    ExternalUserId = externalUserId,
                    Email = email,
                    Sku = sku,
                    AssignedDate = _clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime,
                    CynedexAccountId = accountId
                });

                // When the connection has no licence row for this SKU, the user row is still added
                // without any counter change.
                var license = db.ConnectorLicenses.FirstOrDefault(l => l.ConnectionId == connectionId && l.Sku == sku);
                if (license != null)
                    license.Assigned += 1;
            }
            else
            {
                existing.CynedexAccountId = accountId;
            }

            db.SaveChanges();
        }

        /// <summary>
        /// Removes every local row for this account, connection and SKU, which can be more than one
        /// when the account was matched to several vendor identities, and lowers the counter by the
        /// number removed without going below zero: Assigned 1 with 2 rows removed becomes 0.
        /// </summary>
        private void RemoveLocalAssignment(int connectionId, int accountId, string sku)
        {
            using var db = _dbContextFactory.Create();

            var existing = db.ConnectorUserLicenses
                .Where(u => u.ConnectionId == connectionId && u.CynedexAccountId == accountId && u.Sku == sku)
                .ToList();

            // No rows means no counter change and no save.
            if (existing.Count == 0)
                return;

            db.ConnectorUserLicenses.RemoveRange(existing);

            var license = db.ConnectorLicenses.FirstOrDefault(l => l.ConnectionId == connectionId && l.Sku == sku);
            if (license != null)
                license.Assigned = Math.Max(0, license.Assigned - existing.Count);

            db.SaveChanges();
        }

        /// <summary>
        /// Reads the account's opt-out flag, where a missing settings row reads as not opted out.
        /// The ownership check throws ArgumentException before anything is read.
        /// </summary>
        public bool GetSuspendOptOut(int orgItemId, int accountId)
        {
            using var db = _dbContextFactory.Create();
            EnsureAccountBelongsToOrg(db, orgItemId, accountId);

            // Find looks the settings up by the account id as key, checking tracked entities
            // before querying the database.
            return db.ExchangeAccountConnectorSettings
                .Find(accountId)?.DoNotSuspendThirdPartyLicenses == true;
        }

        /// <summary>
        /// Creates the settings row on first use and updates it afterwards, so the flag lives in
        /// the single row keyed by the account id.
        /// </summary>
        public void SetSuspendOptOut(int orgItemId, int accountId, bool optOut)
        {
            using var db = _dbContextFactory.Create();
            EnsureAccountBelongsToOrg(db, orgItemId, accountId);

            ExchangeAccountConnectorSettingsEntity? entity = db.ExchangeAccountConnectorSettings.Find(accountId);

            if (entity is null)
                db.ExchangeAccountConnectorSettings.Add(new ExchangeAccountConnectorSettingsEntity
                {
                    AccountID = accountId,
                    DoNotSuspendThirdPartyLicenses = optOut
                });
            else
                entity.DoNotSuspendThirdPartyLicenses = optOut;

            db.SaveChanges();
        }

        /// <summary>
        /// Reads the account's ItemID as its organisation and throws when it differs from the one
        /// given; an unknown account reads as the default 0.
        /// </summary>
        private static void EnsureAccountBelongsToOrg(EnterpriseServerContext db, int orgItemId, int accountId)
        {
            var actualOrgId = db.ExchangeAccounts
                .Where(a => a.AccountID == accountId)
                .Select(a => a.ItemID)
                .FirstOrDefault();

            if (actualOrgId != orgItemId)
                throw new ArgumentException($"Account {accountId} does not belong to organization {orgItemId}.");
        }

        /// <summary>
        /// Restores the licences recorded by SuspendUserLicensesAsync. The access group restore
        /// step runs first, with its errors only logged; the suspended rows for this organisation's
        /// connections are then reassigned one at a time at the vendor. A restored row gets a fresh
        /// local assignment and is deleted from the suspended table in one batch at the end, while
        /// a row that fails, is skipped or throws stays for a later restore.
        /// </summary>
        public async Task RestoreUserLicensesAsync(int orgItemId, int accountId,
            CancellationToken ct = default)
        {
            // Re-add the account to its Entra seat-suspension groups first.
            await AccessGroupStepAsync("restore", accountId, () => _accessGroups.Value.RestoreAsync(orgItemId, accountId));

            // Read in one context and deleted later in another, so these rows are detached copies.
            List<ConnectorSuspendedLicenseEntity> suspended;

            using (var db = _dbContextFactory.Create())
            {
                var orgConnectionIds = db.ConnectorConnections
                    .Where(c => c.OrgItemId == orgItemId)
                    .Select(c => c.Id)
                    .ToHashSet();

                // Loaded into memory first and then filtered against the organisation's connection
                // ids, as in the suspend path.
                suspended = db.ConnectorSuspendedLicenses
                    .Where(s => s.AccountId == accountId)
                    .ToList()
                    .Where(s => orgConnectionIds.Contains(s.ConnectionId))
                    .ToList();
            }

            // Returns before a task is started, so no restore task is opened for an account with
            // nothing suspended.
            if (suspended.Count == 0)
            {
                _taskManager.Write($"No suspended third-party licenses recorded for account {accountId}; nothing to restore.");
                return;
            }

            // The task opens only after the access group step and the suspended-row read, so those
            // run outside it.
            using var task = _taskManager.StartTask(AuditSource, "RESTORE_USER_LICENSES", accountId);
            _taskManager.Write($"Restoring third-party licenses for account {accountId}: {suspended.Count} licence(s).");

            var restored = new List<ConnectorSuspendedLicenseEntity>();

            foreach (var row in suspended)
            {
                // Checked outside the try block, so cancellation ends the loop instead of being
                // caught and logged as a per-row error.
                ct.ThrowIfCancellationRequested();
                try
                {
                    var connection = _execution.BuildRuntimeConnection(row.ConnectionId);

                    if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                    {
                        _taskManager.WriteWarning($"No connector registered for '{connection.ConnectorKey}' (connection {row.ConnectionId}); cannot restore '{row.Sku}'.");
                        continue;
                    }

                    // Effective capability: a connection that assigns only through its group
                    // cannot give the licence back here.
                    if (!connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.AssignLicense))
                    {
                        // Nothing is restored at the vendor, so the suspended record is kept.
                        _taskManager.WriteWarning($"Connector '{connection.ConnectorKey}' cannot assign licences; skipped restoring '{row.Sku}' for account {accountId}.");
                        continue;
                    }

                    // The recorded vendor identity is preferred, with the login email as fallback.
                    var email = !string.IsNullOrEmpty(row.ExternalUserId)
                        ? row.ExternalUserId
                        : ResolveEmail(accountId);

                    if (string.IsNullOrEmpty(email))
                    {
                        _taskManager.WriteWarning($"Account {accountId} has no vendor id or email; cannot restore '{row.Sku}'.");
                        continue;
                    }

                    // Restoring is an ordinary assign of the same SKU; no per-connection group
                    // grant follows on this path.
                    var result = await connector.AssignLicenseAsync(connection, email, row.Sku, ct);

                    if (result.Success)
                    {
                        _taskManager.Write($"Restored '{row.Sku}' for '{email}' on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");
                        // The local row stores the account's current email alongside the vendor's
                        // returned id, or the identity used when none comes back.
                        UpsertLocalAssignment(row.ConnectionId, accountId, row.Sku, ResolveEmail(accountId), result.ExternalUserId ?? email);
                        restored.Add(row);
                        LogUserAudit(accountId, ObjectAuditLogActionType.ADD,
                            $"Connector: restored '{row.Sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Restore FAILED for '{row.Sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
                        LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: restore '{row.Sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}) FAILED: {result.Message}");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Restore threw for '{row.Sku}' on connector connection {row.ConnectionId} (account {accountId}).");
                }
            }

            // Deletion uses a fresh context and Find by id, because the rows loaded earlier belong
            // to a disposed context; a row already gone is skipped.
            if (restored.Count > 0)
            {
                using var db = _dbContextFactory.Create();
                foreach (var row in restored)
                {
                    var tracked = db.ConnectorSuspendedLicenses.Find(row.Id);
                    if (tracked != null) db.ConnectorSuspendedLicenses.Remove(tracked);
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Errors from the group removal are logged through AccessGroupStepAsync and never reach
        /// the caller, apart from cancellation.
        /// </summary>
        public Task RemoveFromAccessGroupsBeforeDeleteAsync(int orgItemId, int accountId)
            => AccessGroupStepAsync("pre-delete removal",
                accountId,
                () => _accessGroups.Value.RemoveBeforeDeleteAsync(orgItemId, accountId));

        /// <summary>
        /// Offboards a deleted user from every connection of the organisation that has licences
        /// recorded for the account. Each vendor account gets one action: removal when
        /// deleteAccounts is set, otherwise release of each SKU. Every connection has its own try
        /// block and audit entries, and the account's suspended records are cleared afterwards so
        /// no later restore reassigns them.
        /// </summary>
        public async Task OffboardDeletedUserAsync(int orgItemId, int accountId, bool releaseLicenses,
            bool deleteAccounts, CancellationToken ct = default)
        {
            // With neither action requested nothing is read, logged or audited.
            if (!releaseLicenses && !deleteAccounts)
                return;

            // TalleRex account ids are only unique within a provider, so each connection is resolved through its
            // own organisation rather than by looking the id up on its own.
            List<(int ConnectionId, string? ExternalUserId, List<string> Skus)> targets;

            // Same narrowing to this organisation's connections as the suspend path, with the rows
            // read into memory before the filter.
            using (var db = _dbContextFactory.Create())
            {
                var orgConnectionIds = db.ConnectorConnections
                    .Where(c => c.OrgItemId == orgItemId)
                    .Select(c => c.Id)
                    .ToHashSet();

                var rows = db.ConnectorUserLicenses
                    .Where(u => u.CynedexAccountId == accountId)
                    .Select(u => new { u.ConnectionId, u.ExternalUserId, u.Sku })
                    .AsEnumerable()
                    .Where(u => orgConnectionIds.Contains(u.ConnectionId))
                    .ToList();

                // One action per vendor account: removing the account takes its licences with it, so asking for both
                // "release" and "delete" does only the removal.
                targets = rows
                    .GroupBy(u => new { u.ConnectionId, u.ExternalUserId })
                    .Select(g => (g.Key.ConnectionId, g.Key.ExternalUserId,
                        g.Select(u => u.Sku).Distinct().ToList()))
                    .ToList();
            }

            // The audit entry tells the admin why nothing happened; this return comes before any
            // task opens and before the suspended records are cleared.
            if (targets.Count == 0)
            {
                _taskManager.Write($"No third-party licences recorded for account {accountId}; nothing to offboard on connected systems.");
                LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                    "Connector: offboarding requested, but no third-party licences are recorded for this user " +
                    "(run a connector sync so vendor accounts are matched); nothing was released.");
                return;
            }

            // Parameters record both flags, though only one action runs per vendor account.
            using var task = _taskManager.StartTask(AuditSource, "OFFBOARD_DELETED_USER", accountId);
            _taskManager.WriteParameter("ReleaseLicenses", releaseLicenses);
            _taskManager.WriteParameter("DeleteAccounts", deleteAccounts);
            _taskManager.Write($"Offboarding account {accountId} from {targets.Count} connected system(s).");

            foreach ((int connectionId, string? externalUserId, var skus) in targets)
            {
                try
                {
                    var connection = _execution.BuildRuntimeConnection(connectionId);

                    if (!_execution.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                    {
                        _taskManager.WriteWarning($"No connector registered for '{connection.ConnectorKey}' (connection {connectionId}); cannot offboard account {accountId}.");
                        LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: no connector registered for '{connection.ConnectorKey}'; could not offboard.");
                        continue;
                    }

                    // Effective capabilities are computed once per connection and passed to both
                    // removal and release, so both judge the same set.
                    var capabilities = connector.GetEffectiveCapabilities(connection);

                    // Fall back to the email when the vendor account had not been matched by a sync yet.
                    string? target = string.IsNullOrEmpty(externalUserId)
                        ? ResolveEmail(accountId)
                        : externalUserId;

                    // Without an identity the connection is skipped with a warning and an audit
                    // entry, and its local rows stay.
                    if (string.IsNullOrEmpty(target))
                    {
                        _taskManager.WriteWarning($"Account {accountId} has no vendor id or email; cannot offboard on connection {connectionId}.");
                        LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                            $"Connector: no vendor id or email; could not offboard on '{connection.DisplayName}' ({connection.ConnectorKey}).");
                        continue;
                    }

                    // Removal takes precedence when both are set, and the removal branch itself
                    // falls back to releasing when the connector cannot remove.
                    if (deleteAccounts)
                    {
                        await RemoveAccountAsync(connection, connector, capabilities, target!, accountId, skus, ct);
                    }
                    else if (releaseLicenses)
                    {
                        await ReleaseLicencesAsync(connection, connector, capabilities, target!, accountId, skus, ct);
                    }
                }
                catch (Exception ex)
                {
                    // Logged and audited with the exception message; the loop continues with the
                    // next vendor account.
                    _taskManager.WriteError(ex, $"Offboard threw for account {accountId} on connector connection {connectionId}.");
                    LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                        $"Connector: offboard threw on connection {connectionId}: {ex.Message}");
                }
            }

            // Clears every suspended record held for this account id, whatever the outcome of the
            // loop above.
            ForgetSuspendedLicenses(accountId);
        }

        /// <summary>
        /// Removes the vendor account in the way the connection's deleteBehavior setting asks. Only
        /// "deleteAccount", compared without case, means deletion; anything else means removal from
        /// the vendor organisation, and each needs its own capability. Without it the user's
        /// licences are released instead, with the connector's reason logged and audited. A
        /// successful deprovision drops the local rows for every SKU it carried.
        /// </summary>
        private async Task RemoveAccountAsync(ConnectorConnection connection, ISaaSConnector connector,
            ConnectorCapabilities capabilities, string target, int accountId,
            List<string> skus, CancellationToken ct)
        {
            // The default "removeFromOrg" applies when the setting is absent.
            var wantsDelete = connection.Setting("deleteBehavior", "removeFromOrg")
                .Equals("deleteAccount", StringComparison.OrdinalIgnoreCase);

            var removal = wantsDelete ? ConnectorAccountRemoval.Deleted : ConnectorAccountRemoval.RemovedFromOrganization;
            var requiredCapability = wantsDelete ? ConnectorCapabilities.DeleteAccount : ConnectorCapabilities.RemoveAccount;

            if (!capabilities.HasFlag(requiredCapability))
            {
                // The connector's own explanation is preferred; a generic sentence naming the
                // capability is used when it gives none.
                var reason = connector.ExplainUnsupported(connection, requiredCapability)
                    ?? $"Connector '{connection.ConnectorKey}' does not support {requiredCapability}.";

                _taskManager.WriteWarning($"Cannot {requiredCapability} for account {accountId} on '{connection.DisplayName}': {reason} Releasing licences instead.");
                LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                    $"Connector: cannot {requiredCapability} on '{connection.DisplayName}' ({connection.ConnectorKey}): {reason} Releasing licences instead.");

                await ReleaseLicencesAsync(connection, connector, capabilities, target, accountId, skus, ct);
                return;
            }

            // The SKU list travels with the request alongside the chosen kind of removal.
            var result = await connector.DeprovisionUserAsync(connection, target, removal, skus, ct);

            if (result.Success)
            {
                _taskManager.Write($"{(wantsDelete ? "Deleted" : "Removed from organization")}: '{target}' on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");

                foreach (var sku in skus)
                    RemoveLocalAssignment(connection.ConnectionId, accountId, sku);

                LogUserAudit(accountId, ObjectAuditLogActionType.DELETE,
                    $"Connector: {(wantsDelete ? "deleted account" : "removed from organization")} on '{connection.DisplayName}' ({connection.ConnectorKey}), releasing {skus.Count} licence(s).{Note(result.Message)}");
            }
            else
            {
                // On failure no local row is removed and no release is attempted.
                _taskManager.WriteWarning($"Account removal FAILED for '{target}' on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
                LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                    $"Connector: account removal FAILED on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
            }
        }

        /// <summary>
        /// Revokes each recorded SKU separately. The capabilities passed in are the effective ones
        /// for this connection, so a connection that cannot revoke directly keeps its seats, and
        /// that is logged and audited. A failed SKU is logged and the rest are still attempted;
        /// only successful ones lose their local row.
        /// </summary>
        private async Task ReleaseLicencesAsync(ConnectorConnection connection, ISaaSConnector connector,
            ConnectorCapabilities capabilities, string target, int accountId,
            List<string> skus, CancellationToken ct)
        {
            if (!capabilities.HasFlag(ConnectorCapabilities.RevokeLicense))
            {
                _taskManager.WriteWarning($"Connector '{connection.ConnectorKey}' cannot revoke licences; account {accountId} keeps its seats on '{connection.DisplayName}'.");
                LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                    $"Connector: '{connection.ConnectorKey}' cannot revoke licences; kept {skus.Count} seat(s) on '{connection.DisplayName}'.");
                return;
            }

            foreach (var sku in skus)
            {
                // Checked before each SKU, so SKUs already released stay released when the run is
                // cancelled.
                ct.ThrowIfCancellationRequested();

                var result = await connector.RevokeLicenseAsync(connection, target, sku, ct);

                if (result.Success)
                {
                    _taskManager.Write($"Released '{sku}' from '{target}' on '{connection.DisplayName}'.{Note(result.Message)}");
                    RemoveLocalAssignment(connection.ConnectionId, accountId, sku);
                    LogUserAudit(accountId, ObjectAuditLogActionType.DELETE,
                        $"Connector: released '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}).{Note(result.Message)}");
                }
                else
                {
                    _taskManager.WriteWarning($"Release FAILED for '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}): {result.Message}");
                    LogUserAudit(accountId, ObjectAuditLogActionType.MODIFY,
                        $"Connector: release '{sku}' on '{connection.DisplayName}' ({connection.ConnectorKey}) FAILED: {result.Message}");
                }
            }
        }

        /// <summary>
        /// What offboarding a user would mean, gathered from the connections that have licences recorded against the
        /// account. Read-only and cheap: it only counts and sums what the last sync recorded.
        /// </summary>
        public ConnectorOffboardPreviewInfo GetOffboardPreview(int orgItemId, int accountId)
        {
            var result = new ConnectorOffboardPreviewInfo();

            using var db = _dbContextFactory.Create();

            // Only enabled connections count for the preview.
            var connections = db.ConnectorConnections
                .Where(c => c.OrgItemId == orgItemId && c.IsEnabled)
                .ToList();

            // With no enabled connection the preview is returned empty, with HasConnections left
            // at its default.
            if (connections.Count == 0)
                return result;

            result.HasConnections = true;

            // This one set of enabled connection ids filters both the user's licence rows and the
            // price rows.
            var connectionIds = connections.Select(c => c.Id).ToHashSet();

            var licenseRows = db.ConnectorUserLicenses
                .Where(u => u.CynedexAccountId == accountId)
                .Select(u => new { u.ConnectionId, u.Sku })
                .AsEnumerable()
                .Where(u => connectionIds.Contains(u.ConnectionId))
                .ToList();

            // What this person costs per connection, in that connection's own currency, only where that connection
            // publishes prices.
            var costRows = db.ConnectorLicenses
                .Where(l => connectionIds.Contains(l.ConnectionId))
                .Select(l => new { l.ConnectionId, l.Sku, l.UnitCostMonthly, l.Currency })
                .AsEnumerable()
                .ToList();

            foreach (var connection in connections)
            {
                // SKUs are counted by distinct name, ignoring case, so rows for several vendor
                // identities with the same SKU count once.
                var skus = licenseRows
                    .Where(r => r.ConnectionId == connection.Id)
                    .Select(r => r.Sku)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Connections where the user holds nothing are left out of the items.
                if (skus.Count == 0)
                    continue;

                // CanDeleteAccount starts false and stays false, with no reason given, when no
                // connector is registered for the key.
                var item = new ConnectorOffboardPreviewItemInfo
                {
                    ConnectionId = connection.Id,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectionName = connection.DisplayName,
                    LicenseCount = skus.Count,
                    CanDeleteAccount = false
                };

                // Sums one unit cost per held SKU that has a price, so unpriced SKUs add nothing:
                // with SKU A at 10 and SKU B unpriced, the recoverable cost is 10.
                var priced = costRows
                    .Where(c => c.ConnectionId == connection.Id && skus.Contains(c.Sku) && c.UnitCostMonthly.HasValue)
                    .ToList();

                if (priced.Count > 0)
                {
                    item.MonthlyCostRecoverable = priced.Sum(p => p.UnitCostMonthly!.Value);
                    // The currency is taken from the first priced row, with "USD" when that row
                    // names none.
                    item.Currency = priced[0].Currency ?? "USD";
                }

                // Whether the connector can remove the vendor account, and if not, why.
                if (_execution.TryResolveConnector(connection.ConnectorKey, out var connector) && connector != null)
                {
                    // The runtime connection is built from the entity already loaded, with its
                    // settings parsed against the connector's descriptors, so capabilities can be
                    // judged per connection.
                    var runtime = new ConnectorConnection
                    {
                        ConnectionId = connection.Id,
                        OrgItemId = connection.OrgItemId,
                        ConnectorKey = connection.ConnectorKey,
                        DisplayName = connection.DisplayName,
                        ExternalOrgId = connection.ExternalOrgId,
                        IsEnabled = connection.IsEnabled,
                        Settings = ParseSettings(connector, connection.SettingsJson)
                    };

                    var capabilities = connector.GetEffectiveCapabilities(runtime);
                    // Either removal capability counts as able to remove the account, matching the
                    // two choices RemoveAccountAsync makes between.
                    item.CanDeleteAccount = capabilities.HasFlag(ConnectorCapabilities.DeleteAccount)
                                         || capabilities.HasFlag(ConnectorCapabilities.RemoveAccount);

                    if (!item.CanDeleteAccount)
                        item.CannotDeleteReason = connector.ExplainUnsupported(runtime, ConnectorCapabilities.RemoveAccount)
                            ?? connector.DisplayName + " does not support removing accounts through its API.";
                }

                result.Items.Add(item);
            }

            // Totals are built from the items, so connections without licences contribute nothing.
            result.TotalLicenseCount = result.Items.Sum(i => i.LicenseCount);
            result.AnyAccountDeletable = result.Items.Any(i => i.CanDeleteAccount);

            var withPrice = result.Items.Where(i => i.MonthlyCostRecoverable.HasValue).ToList();

            if (withPrice.Count > 0)
            {
                // The total sums the priced items and carries the first priced item's currency.
                result.TotalMonthlyCostRecoverable = withPrice.Sum(i => i.MonthlyCostRecoverable!.Value);
                result.Currency = withPrice[0].Currency;
            }

            return result;
        }

        /// <summary>
        /// Builds a case-insensitive settings map: descriptor defaults first, then stored values on
        /// top. A stored key that differs from a descriptor key only in case replaces that default,
        /// and descriptors without a default contribute nothing.
        /// </summary>
        private static Dictionary<string, string> ParseSettings(ISaaSConnector connector, string? settingsJson)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var descriptor in connector.SettingDescriptors)
                if (descriptor.DefaultValue is not null)
                    settings[descriptor.Key] = descriptor.DefaultValue;

            if (string.IsNullOrWhiteSpace(settingsJson))
                return settings;

            try
            {
                // A JSON null deserialises to null and leaves the defaults as they are.
                var stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(settingsJson);
                if (stored is not null)
                    foreach (var (key, value) in stored)
                        settings[key] = value;
            }
            catch (JsonException)
            {
                // Corrupt settings JSON falls back to defaults rather than failing the user's whole offboarding.
            }

            return settings;
        }

        /// <summary>
        /// Deletes the suspended records on every connection for this account id, and saves only
        /// when there is something to remove.
        /// </summary>
        private void ForgetSuspendedLicenses(int accountId)
        {
            using var db = _dbContextFactory.Create();

            var rows = db.ConnectorSuspendedLicenses
                .Where(s => s.AccountId == accountId)
                .ToList();

            if (rows.Count == 0)
                return;

            db.ConnectorSuspendedLicenses.RemoveRange(rows);
            db.SaveChanges();
        }

        /// <summary>
        /// Resolves an account's organisation, email and display name. TalleRex account ids are not globally
        /// unique, so callers check the owning organisation.
        /// </summary>
        private (int OrgItemId, string Email, string DisplayName)? ResolveAccountIdentity(int accountId)
        {
            // Opens its own short-lived context for the one lookup.
            using var db = _dbContextFactory.Create();

            return ResolveAccountIdentity(db, accountId);
        }

        private static (int OrgItemId, string Email, string DisplayName)? ResolveAccountIdentity(EnterpriseServerContext db, int accountId)
        {
            // The query runs through OpenCryptoKey against ExchangeAccountsDecrypted and reads
            // only the four columns needed; FirstOrDefault yields null when the id is unknown.
            var row = db.OpenCryptoKey(ctx => ctx.ExchangeAccountsDecrypted
                .Where(a => a.AccountID == accountId)
                .Select(a => new
                {
                    a.ItemID,
                    a.PrimaryEmailAddress,
                    a.UserPrincipalName,
                    a.DisplayName
                })
                .FirstOrDefault());

            if (row is null)
                return null;

            // Prefer the primary email address; fall back to the User Principal Name.
            var email = string.IsNullOrEmpty(row.PrimaryEmailAddress) ? row.UserPrincipalName ?? string.Empty : row.PrimaryEmailAddress;

            // With neither a primary address nor a UPN set the email is empty, which callers treat
            // as having no email.
            return (row.ItemID, email, row.DisplayName);
        }

        /// <summary>
        /// Runs an Entra access group step for an account. A failure is logged rather than raised, so it never stops
        /// the rest of the lifecycle step.
        /// </summary>
        private async Task AccessGroupStepAsync(string step, int accountId, Func<Task> action)
        {
            try
            {
                // Awaited inside the try block, so exceptions from the asynchronous step are
                // caught here rather than escaping with the task.
                await action();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed on so a cancelled lifecycle step still stops; every other
                // exception is only logged.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Entra access group {step} threw for account {accountId}.");
            }
        }

        /// <summary>
        /// Adds a user to their connection's access group. Logged rather than raised, because the licence itself is
        /// already granted at the vendor by the time this runs.
        /// </summary>
        private Task<ConnectorAccessGroupOutcome> GrantAccessGroupAsync(int orgItemId, int connectionId, int accountId)
            => GuardAccessGroupAsync("grant", connectionId, accountId,
                () => _accessGroups.Value.GrantAsync(orgItemId, connectionId, accountId));

        /// <summary>
        /// Removes the user from the connection's access group; a thrown failure comes back as a
        /// Failed outcome, as for the grant.
        /// </summary>
        private Task<ConnectorAccessGroupOutcome> RevokeAccessGroupAsync(int orgItemId, int connectionId, int accountId)
            => GuardAccessGroupAsync("revoke", connectionId, accountId,
                () => _accessGroups.Value.RevokeAsync(orgItemId, connectionId, accountId));

        /// <summary>
        /// Returns the service's outcome unchanged, or a Failed outcome whose message carries the
        /// exception text, which VendorStepSkipped then reports as the failure. Cancellation is
        /// rethrown.
        /// </summary>
        private async Task<ConnectorAccessGroupOutcome> GuardAccessGroupAsync(string step, int connectionId, int accountId,
            Func<Task<ConnectorAccessGroupOutcome>> action)
        {
            try
            {
                return await action();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Entra access group {step} threw for account {accountId} on connection {connectionId}.");
                return new ConnectorAccessGroupOutcome(ConnectorAccessGroupOutcomeKind.Failed,
                    "The Entra access group could not be updated: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts the licences still recorded for this user on this connection, optionally leaving one SKU out. While
        /// any remain, the person stays in the connection's Entra access group.
        /// </summary>
        private int RemainingSkus(int connectionId, int accountId, string? except = null)
        {
            using var db = _dbContextFactory.Create();

            // Counts rows rather than distinct SKUs: holding A and B gives 2, and with except "A"
            // gives 1. A null except counts every row on the connection.
            return db.ConnectorUserLicenses.Count(u =>
                u.ConnectionId == connectionId
                && u.CynedexAccountId == accountId
                && (except == null || u.Sku != except));
        }

        /// <summary>
        /// Appends the Entra access group outcome to a user result, so an admin sees what happened to the group; it
        /// changes nothing of the licence itself.
        /// </summary>
        private static ConnectorActionResult WithAccessGroupNote(
            ConnectorActionResult result,
            ConnectorAccessGroupOutcome group)
        {
            // NotConfigured means there is nothing to add, so the vendor result is returned as it
            // was.
            if (group.Kind == ConnectorAccessGroupOutcomeKind.NotConfigured)
                return result;

            // Note puts the group message after a space, and Trim drops the leading space when the
            // vendor message is empty: "Done" with "Added" becomes "Done Added", while a null
            // vendor message with "Added" becomes "Added".
            var message = (result.Message + Note(group.Message)).Trim();

            // A fresh result keeps the success flag, vendor id and diagnostics; only the message
            // changes.
            return (result.Success
                    ? ConnectorActionResult.Ok(message, result.ExternalUserId)
                    : ConnectorActionResult.Fail(message, result.ExternalUserId))
                .WithDiagnostics(result.Diagnostics);
        }

        /// <summary>
        /// Turns a connection's access-group outcome into the result for a step the vendor connector cannot perform
        /// alone, where being provisioned by another system is what makes the group enough.
        ///
        /// The vendor account itself is then the provisioner's to create: joining the group makes the provisioner
        /// create the account and set its products on its own cycle, and removing from the group makes it deactivate
        /// the account, so a user with no account yet is expected rather than a failure.
        /// </summary>
        private static ConnectorActionResult VendorStepSkipped(
            ConnectorConnection connection,
            ISaaSConnector connector,
            ConnectorAccessGroupOutcome group,
            bool granting)
        {
            // The group outcome alone decides the result, since the vendor connector is not called
            // for this step.
            switch (group.Kind)
            {
                // No group configured: nothing would carry the change, so it fails with the
                // connector's explanation for the missing capability.
                case ConnectorAccessGroupOutcomeKind.NotConfigured:
                    var capability = granting ? ConnectorCapabilities.AssignLicense : ConnectorCapabilities.RevokeLicense;

                    var why = connector.ExplainUnsupported(connection, capability);

                    // Generic fallback, naming the direction, when the connector gives no reason.
                    if (why == null)
                        why = $"'{connection.DisplayName}' does not let TalleRex {(granting ? "create" : "remove")} vendor accounts.";

                    return ConnectorActionResult.Fail(why);

                case ConnectorAccessGroupOutcomeKind.Failed:
                    // The message of a Failed outcome becomes the failure text.
                    return ConnectorActionResult.Fail(group.Message!);

                // Any other outcome kind counts as success: the group message followed by a note
                // that the provisioner acts on its own cycle.
                default:
                    return ConnectorActionResult.Ok(
                        group.Message + " " +
                        (granting
                            ? "TalleRex did not create the vendor account itself: this connection is provisioned by another system, which creates it from the group membership. That runs on the identity provider's own provisioning cycle and can take tens of minutes — an account that does not exist yet is not a failure."
                            : "TalleRex did not remove the vendor account itself: this connection is provisioned by another system, which deactivates it now that the person is out of the group. That can take tens of minutes."));
            }
        }

        /// <summary>
        /// Resolves only the login identity, for callers that no longer need the organisation.
        /// </summary>
        private string ResolveEmail(int accountId) => ResolveAccountIdentity(accountId)?.Email ?? string.Empty;
    }
}
