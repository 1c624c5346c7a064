/*
 * The four public entry points all funnel into SyncCoreAsync, which handles one connection at a
 * time, in sequence. The package path calls the organization path once per organization, and each
 * of those calls opens its own CONNECTORS task. SyncCoreAsync first fetches everything from the
 * connector, then applies it through one database context and a single SaveChanges, so a run
 * writes nothing until every fetch has finished. Each upsert helper follows the same pattern: load
 * the connection's stored rows, index them by a key that ignores case, update the matches, add the
 * new ones and remove the rows whose key was not seen. On success the sync state is written inside
 * that same save; on failure it is written by the string-returning WriteState through a separate
 * context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Connectors
{
    /// <summary>
    /// Drives a connector sync. For each enabled connection, or each enabled connection of one
    /// organization or package, it resolves the ISaaSConnector for its ConnectorKey through
    /// IConnectorExecutionService. It pulls the license inventory, the per-user assignments and,
    /// where the connector supports it, the storage report. It writes them to the connection's
    /// ConnectorLicenseEntity, ConnectorUserLicenseEntity and storage rows, and then refreshes the
    /// Single-Sign-On shadow accounts (IConnectorSsoService.RefreshConnectionAsync) and the access
    /// groups (IConnectorAccessGroupService.ReconcileAsync).
    ///
    /// A run updates rows that changed, adds the ones that appeared and removes the ones that are
    /// gone. A failing connection is logged and its sync state is set to "Error". The other
    /// connections still sync.
    /// </summary>
    public sealed class ConnectorSyncService : IConnectorSyncService
    {
        /// <summary>
        /// Source name under which SyncOrganizationAsync starts its task.
        /// </summary>
        private const string AuditSource = "CONNECTORS";
        /// <summary>
        /// Joins an external user id and a SKU into one assignment key, so user "u1" with SKU "E3"
        /// gives "u1", this character, then "E3". Without a separator, the pairs ("ab", "c") and
        /// ("a", "bc") would produce the same key.
        /// </summary>
        private const string KeySeparator = "\u0001";

        private readonly IConnectorExecutionService executionService;
        private readonly IDbContextFactory dbContextFactory;
        private readonly IClock clock;
        private readonly Tasks.ITaskManager taskManager;
        /// <summary>
        /// The three Defer fields are read through .Value only where they are used: the
        /// organization list in SyncPackageAsync, and the SSO and access-group services after a
        /// successful persist.
        /// </summary>
        private readonly Defer<IOrganizationController> organizationController;
        private readonly Defer<IConnectorSsoService> ssoService;
        private readonly Defer<IConnectorAccessGroupService> accessGroupService;

        /// <summary>
        /// Initializes the connector sync service with its dependencies.
        /// </summary>
        /// <param name="execution">Resolves connections and their connectors.</param>
        /// <param name="dbContextFactory">Creates the database contexts the sync writes through.</param>
        /// <param name="clock">Supplies the capture time.</param>
        /// <param name="taskManager">Writes the sync's log lines and owns its tasks.</param>
        /// <param name="organizationController">Lists a package's hosted organizations.</param>
        /// <param name="ssoService">Refreshes the Single-Sign-On shadow accounts after a sync.</param>
        /// <param name="accessGroups">Reconciles the access groups after a sync.</param>
        public ConnectorSyncService(
            IConnectorExecutionService execution,
            IDbContextFactory dbContextFactory,
            IClock clock,
            Tasks.ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IConnectorSsoService> ssoService,
            Defer<IConnectorAccessGroupService> accessGroups)
        {
            executionService = execution;
            this.dbContextFactory = dbContextFactory;
            this.clock = clock;
            this.taskManager = taskManager;
            this.organizationController = organizationController;
            this.ssoService = ssoService;
            accessGroupService = accessGroups;
        }

        /// <summary>
        /// Synchronizes every enabled connector connection and returns one result line per connection.
        /// </summary>
        /// <param name="ct">Cancels the in-flight sync operation.</param>
        public async Task<IReadOnlyList<string>> SyncAllAsync(CancellationToken ct = default)
        {
            // Lines follow the order of the enabled list, one per connection, whether it synced or
            // failed, because SyncCoreAsync returns a line for either outcome.
            var results = new List<string>();

            var enabled = executionService.GetEnabledConnections();
            // With no enabled connections the method logs and returns the empty list, never null.
            if (enabled.Count == 0)
            {
                taskManager.Write("No enabled connector connections found; nothing to sync.");

                return results;
            }

            taskManager.Write($"Connector sync starting for {enabled.Count} enabled connection(s).");

            // Connections are awaited one after another. A failure in one is absorbed by
            // SyncCoreAsync, so the loop carries on past failed connections.
            foreach (var connection in enabled)
            {
                taskManager.InterruptionPoint(); // A termination request interrupts here.

                // The success flag of the tuple is dropped here; only the line is kept.
                results.Add((await SyncCoreAsync(connection, ct)).Line);
            }

            return results;
        }

        /// <summary>
        /// Synchronizes the enabled connector connections of one organization.
        /// </summary>
        /// <param name="orgItemId">Identifies the organization the operation targets.</param>
        /// <param name="ct">Cancels the in-flight sync operation.</param>
        public async Task<ConnectorSyncResultInfo> SyncOrganizationAsync(
            int orgItemId, CancellationToken ct = default)
        {
            // The run is recorded as a CONNECTORS task of its own.
            using var task = taskManager.StartTask(AuditSource, "SYNC_ORGANIZATION", orgItemId);

            // Unexpected errors are logged against this organization's task and rethrown.
            // Cancellation is rethrown without a log line. The task is disposed on either path.
            try
            {
                var lines = new List<string>();

                var enabled = executionService.GetEnabledConnections(orgItemId);
                if (enabled.Count == 0)
                {
                    taskManager.WriteWarning($"No enabled connector connections found for organization {orgItemId}; nothing to sync.");

                    // An organization with no enabled connections counts as a success with no
                    // lines.
                    return new() { Success = true, Lines = lines };
                }

                taskManager.Write($"Connector sync starting for organization {orgItemId}: {enabled.Count} enabled connection(s).");

                // Success starts true and is ANDed with each connection's outcome, so outcomes
                // true, false, true give false, while every connection is still attempted.
                var success = true;
                foreach (var connection in enabled)
                {
                    taskManager.InterruptionPoint(); // A termination request interrupts here.

                    (var line, var synced) = await SyncCoreAsync(connection, ct);

                    lines.Add(line);
                    success &= synced;
                }

                return new() { Success = success, Lines = lines };
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, $"Connector sync threw for organization {orgItemId}.");

                throw;
            }
        }

        /// <summary>
        /// Synchronizes the connector connections of every hosted organization in a package.
        /// </summary>
        /// <param name="packageId">Identifies the package the operation targets.</param>
        /// <param name="ct">Cancels the in-flight sync operation.</param>
        public async Task<ConnectorSyncResultInfo> SyncPackageAsync(
            int packageId, CancellationToken ct = default)
        {
            var organizations = organizationController.Value.GetOrganizations(packageId, false);
            if (organizations.Count == 0)
            {
                taskManager.Write($"Package {packageId} has no hosted organizations; nothing to sync.");

                // A package without hosted organizations is a success with an empty line list.
                return new() { Success = true, Lines = Array.Empty<string>() };
            }

            var lines = new List<string>();
            var success = true;

            // Each organization goes through SyncOrganizationAsync and so gets its own task. An
            // exception rethrown there is not caught here and stops the remaining organizations.
            foreach (var organization in organizations)
            {
                taskManager.InterruptionPoint(); // A termination request interrupts here.

                var result = await SyncOrganizationAsync(organization.Id, ct);
                // Lines are concatenated in organization order, and the package result is false if
                // any organization reported false.
                lines.AddRange(result.Lines);

                success &= result.Success;
            }

            return new() { Success = success, Lines = lines };
        }

        /// <summary>
        /// Synchronizes one connector connection and returns its result line.
        /// </summary>
        /// <param name="connectionId">The ConnectionId primary key being worked on.</param>
        /// <param name="ct">Cancels the in-flight sync operation.</param>
        public async Task<string> SyncConnectionAsync(int connectionId, CancellationToken ct = default)
        {
            // Unlike the list-based entry points, this method builds the connection straight from
            // its id and makes no enabled check of its own.
            var connection = executionService.BuildRuntimeConnection(connectionId);

            return (await SyncCoreAsync(connection, ct)).Line;
        }

        /// <summary>
        /// Returns the result line and whether the connection synced. Exceptions other than
        /// cancellation never escape: they become an Error state and a false result.
        /// </summary>
        private async Task<(string Line, bool Success)> SyncCoreAsync(
            ConnectorConnection connection, CancellationToken ct)
        {
            try
            {
                // A failed lookup and a null connector are both treated as missing. The Error
                // state is then written through its own context and no fetch is made.
                if (!executionService.TryResolveConnector(connection.ConnectorKey, out var connector) || connector == null)
                {
                    var missing = $"No connector registered for '{connection.ConnectorKey}' (connection {connection.ConnectionId}, '{connection.DisplayName}').";
                    taskManager.WriteWarning(missing);

                    // WriteState persists the status and returns a line such as "Connection 7:
                    // Error — No connector registered ...".
                    return (WriteState(connection.ConnectionId, "Error", missing), false);
                }

                // Per-fetch timing, written as one info line after the capture is persisted.
                var phaseTimings = new List<string>();

                // Inventory, assignments and storage are all fetched before the database is
                // touched. A fetch that throws therefore leaves the stored rows as they were, and
                // only the state changes to Error.
                var swInventory = Stopwatch.StartNew();
                var inventory = await connector.GetLicenseInventoryAsync(connection, ct);
                swInventory.Stop();
                phaseTimings.Add($"inventory {inventory.Count} SKU(s) in {swInventory.ElapsedMilliseconds}ms");

                var swAssignments = Stopwatch.StartNew();
                var assignments = await connector.GetAssignmentsAsync(connection, ct);
                swAssignments.Stop();
                phaseTimings.Add($"assignments {assignments.Count} in {swAssignments.ElapsedMilliseconds}ms");

                // Storage consumption is captured where the connector supports it; an empty report
                // leaves whatever a previous sync captured untouched.
                var storage = ConnectorStorageReport.Empty;
                // Capabilities are asked for with this connection passed in. Storage is fetched
                // only when the Storage flag is set; otherwise the report stays Empty.
                if (connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.Storage))
                {
                    var swStorage = Stopwatch.StartNew();
                    storage = await connector.GetStorageReportAsync(connection, ct);
                    swStorage.Stop();
                    phaseTimings.Add(
                        $"storage {storage.Users.Count} user row(s) / {storage.SharedAreas.Count} shared area(s) " +
                        $"in {swStorage.ElapsedMilliseconds}ms");
                }

                // One capture time is taken after all fetches and is shared by every row and by
                // the sync state written in this save.
                var now = clock.GetCurrentInstant().ToDateTimeOffset();

                var swPersist = Stopwatch.StartNew();
                // All upserts and the Idle state are only tracked changes in this context until
                // the single SaveChanges. An exception before it leaves this run's data unwritten,
                // and the catch below records Error in a fresh context.
                using (var db = dbContextFactory.Create())
                {
                    UpsertLicenses(db, connection.ConnectionId, inventory, now);
                    UpsertAssignments(db, connection, assignments);
                    UpsertStorage(db, connection, storage, now);
                    // Idle with a null error clears any message left by an earlier failed run.
                    WriteState(db, connection.ConnectionId, now, "Idle", null);
                    db.SaveChanges();
                }
                swPersist.Stop();
                phaseTimings.Add($"persisted in {swPersist.ElapsedMilliseconds}ms");
                // The timing line is written only after the save succeeds, so a failed run logs no
                // timings.
                taskManager.Write($"[{connection.ConnectorKey}] Timings: {string.Join(", ", phaseTimings)}.");

                // A storage scope the connector did not include keeps its previously synced rows.
                if (!storage.UsersIncluded && storage.Users.Count == 0
                    && connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.Storage))
                {
                    // Reached only when the connector has the Storage capability but flagged
                    // per-user storage as not included and returned no rows. UpsertStorage skipped
                    // that scope, so the stored rows remain.
                    taskManager.WriteWarning("[" + connection.ConnectorKey + "] Per-user storage was not readable this run; the previously synced figures were kept rather than cleared.");
                }

                if (!storage.SharedAreasIncluded && storage.SharedAreas.Count == 0
                    && connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.Storage))
                {
                    // Same rule as the per-user warning, applied to the shared areas scope.
                    taskManager.WriteWarning("[" + connection.ConnectorKey + "] Shared storage areas were not readable this run; the previously synced list was kept rather than cleared.");
                }

                foreach (var note in storage.Notes.Take(10)) // Only the first ten notes are logged.
                {
                    taskManager.Write("[" + connection.ConnectorKey + "] " + note);
                }

                // Refresh the SSO shadow accounts from the captured data, then reconcile the access groups.
                await ssoService.Value.RefreshConnectionAsync(connection, ct);
                // Both calls run after SaveChanges, so they see this run's committed rows. If
                // either throws, the catch below sets the state to Error even though the captured
                // data is already saved.
                await accessGroupService.Value.ReconcileAsync(connection, ct);

                // The storage part appears only when at least one storage row or shared area came
                // back. For 3 SKUs, 40 assignments and no storage the line reads "Name (key): 3
                // SKU(s), 40 assignment(s) synced."
                var line = $"{connection.DisplayName} ({connection.ConnectorKey}): {inventory.Count} SKU(s), {assignments.Count} assignment(s)"
                    + (storage.Users.Count > 0 || storage.SharedAreas.Count > 0
                        ? $", {storage.Users.Count} storage row(s), {storage.SharedAreas.Count} shared area(s)"
                        : string.Empty)
                    + " synced.";

                taskManager.Write(line);

                return (line, true);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // Any other failure, whether from a fetch, the save or the follow-up services, is
                // logged and becomes a false result. The exception message is stored as the error,
                // trimmed to 2000 characters.
                taskManager.WriteError(ex, $"Connector sync failed for connection {connection.ConnectionId}");

                return (WriteState(connection.ConnectionId, "Error", ex.Message), false);
            }
        }

        private void UpsertLicenses(EnterpriseServerContext db, int connectionId,
            IReadOnlyList<ConnectorLicense> inventory, DateTimeOffset now)
        {
            // Stored rows are indexed by SKU, ignoring case. Two stored rows whose SKUs differ
            // only by case make ToDictionary throw, which fails this connection.
            var existing = db.ConnectorLicenses.Where(l => l.ConnectionId == connectionId).ToList();
            var bySku = existing.ToDictionary(l => l.Sku, StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var license in inventory)
            {
                // Each reported SKU is marked seen before the match check, so both updated and
                // added rows survive the stale sweep below.
                seen.Add(license.Sku);

                if (bySku.TryGetValue(license.Sku, out var entity))
                {
                    entity.Name = license.Name;
                    entity.Total = license.Total;
                    entity.Assigned = license.Assigned;
                    // A missing unit cost keeps the previously stored cost rather than clearing
                    // it, while the currency is always overwritten.
                    if (license.UnitCostMonthly.HasValue)
                    {
                        entity.UnitCostMonthly = license.UnitCostMonthly;
                    }
                    entity.Currency = license.Currency;
                    entity.CapturedAt = now;
                }
                else
                {
                    db.ConnectorLicenses.Add(new ConnectorLicenseEntity
                    {
                        ConnectionId = connectionId,
                        Sku = license.Sku,
                        Name = license.Name,
                        Total = license.Total,
                        Assigned = license.Assigned,
                        UnitCostMonthly = license.UnitCostMonthly,
                        Currency = license.Currency,
                        CapturedAt = now
                    });
                }
            }

            // Rows whose SKU was not reported this run are deleted, so an empty inventory deletes
            // all of the connection's license rows.
            foreach (var stale in existing.Where(r => !seen.Contains(r.Sku)))
            {
                db.ConnectorLicenses.Remove(stale);
            }
        }

        private void UpsertAssignments(EnterpriseServerContext db, ConnectorConnection connection,
            IReadOnlyList<ConnectorUserLicense> assignments)
        {
            // Links each assignment to an organization account by its email, ignoring case.
            var orgUsers = BuildOrgUserEmailMap(db, connection.OrgItemId);

            var existing = db.ConnectorUserLicenses
                .Where(u => u.ConnectionId == connection.ConnectionId).ToList();
            // Rows are keyed by external user id plus SKU, so a user holding two SKUs has two
            // rows. Key comparison ignores case.
            var byKey = existing.ToDictionary(Key, StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var assignment in assignments)
            {
                var key = Key(assignment.ExternalUserId, assignment.Sku);
                seen.Add(key);

                // A null email is looked up as the empty string, which the map never contains, so
                // such an assignment gets a null account id. The id is recomputed on every run, so
                // an email that no longer matches clears an earlier link.
                int? accountId = orgUsers.TryGetValue(assignment.Email ?? "", out var id) ? id : null;

                if (byKey.TryGetValue(key, out var entity))
                {
                    entity.Email = assignment.Email ?? string.Empty;
                    entity.FirstName = assignment.FirstName;
                    entity.LastName = assignment.LastName;
                    entity.AssignedDate = assignment.AssignedDate;
                    entity.LastActivityDate = assignment.LastActivityDate;
                    entity.Status = assignment.Status;
                    entity.CynedexAccountId = accountId;
                }
                else
                {
                    db.ConnectorUserLicenses.Add(new ConnectorUserLicenseEntity
                    {
                        ConnectionId = connection.ConnectionId,
                        ExternalUserId = assignment.ExternalUserId,
                        Email = assignment.Email ?? string.Empty,
                        FirstName = assignment.FirstName,
                        LastName = assignment.LastName,
                        Sku = assignment.Sku,
                        AssignedDate = assignment.AssignedDate,
                        LastActivityDate = assignment.LastActivityDate,
                        Status = assignment.Status,
                        CynedexAccountId = accountId
                    });
                }
            }

            // Assignments not reported this run are deleted, including every row of a user who has
            // disappeared entirely.
            foreach (var stale in existing.Where(r => !seen.Contains(Key(r))))
            {
                db.ConnectorUserLicenses.Remove(stale);
            }
        }

        /// <summary>Writes the connection's storage report: a scope's rows are replaced only when
        /// the connector reports that scope as included, and the storage position is upserted when
        /// one was read. An empty report changes nothing.</summary>
        private static void UpsertStorage(EnterpriseServerContext db, ConnectorConnection connection,
            ConnectorStorageReport report, DateTimeOffset now)
        {
            if (report.IsEmpty)
            {
                return;
            }

            if (report.UsersIncluded)
            {
                UpsertUserStorage(db, connection, report.Users, now);
            }

            if (report.SharedAreasIncluded)
            {
                UpsertSharedStorage(db, connection.ConnectionId, report.SharedAreas, now);
            }

            // The position is written whenever the report is not empty, whichever scopes were
            // included.
            UpsertStoragePosition(db, connection.ConnectionId, report.Position, now);
        }

        private static void UpsertUserStorage(EnterpriseServerContext db, ConnectorConnection connection,
            IReadOnlyList<ConnectorUserStorage> users, DateTimeOffset now)
        {
            // Links storage rows to organization accounts by email in the same way as the
            // assignments.
            var orgUsers = BuildOrgUserEmailMap(db, connection.OrgItemId);

            var existing = db.ConnectorUserStorage
                .Where(s => s.ConnectionId == connection.ConnectionId).ToList();
            var byId = existing.ToDictionary(s => s.ExternalUserId, StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var usage in users)
            {
                // Entries without an external id cannot be keyed, so they are dropped without
                // being marked seen.
                if (string.IsNullOrEmpty(usage.ExternalUserId))
                {
                    continue;
                }

                seen.Add(usage.ExternalUserId);

                int? accountId = orgUsers.TryGetValue(usage.Email ?? "", out var id) ? id : null;

                if (byId.TryGetValue(usage.ExternalUserId, out var entity))
                {
                    entity.Email = usage.Email ?? string.Empty;
                    entity.TotalBytes = usage.TotalBytes;
                    entity.FilesBytes = usage.FilesBytes;
                    entity.MailBytes = usage.MailBytes;
                    entity.PhotosBytes = usage.PhotosBytes;
                    entity.AsOf = usage.AsOf;
                    entity.CynedexAccountId = accountId;
                    entity.CapturedAt = now;
                }
                else
                {
                    db.ConnectorUserStorage.Add(new ConnectorUserStorageEntity
                    {
                        ConnectionId = connection.ConnectionId,
                        ExternalUserId = usage.ExternalUserId,
                        Email = usage.Email ?? string.Empty,
                        TotalBytes = usage.TotalBytes,
                        FilesBytes = usage.FilesBytes,
                        MailBytes = usage.MailBytes,
                        PhotosBytes = usage.PhotosBytes,
                        AsOf = usage.AsOf,
                        CynedexAccountId = accountId,
                        CapturedAt = now
                    });
                }
            }

            // This runs only when users were included, so an included but empty list deletes every
            // per-user storage row of the connection.
            foreach (var stale in existing.Where(s => !seen.Contains(s.ExternalUserId)))
            {
                db.ConnectorUserStorage.Remove(stale);
            }
        }

        private static void UpsertSharedStorage(EnterpriseServerContext db, int connectionId,
            IReadOnlyList<ConnectorSharedStorage> areas, DateTimeOffset now)
        {
            var existing = db.ConnectorSharedStorage
                .Where(s => s.ConnectionId == connectionId).ToList();
            var byId = existing.ToDictionary(s => s.ExternalId, StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var area in areas)
            {
                if (string.IsNullOrEmpty(area.ExternalId))
                {
                    continue;
                }

                seen.Add(area.ExternalId);

                // Administrator emails are joined with a comma and a space and cut to 2000
                // characters. An empty list joins to an empty string, which Truncate turns into
                // null.
                var administrators = Truncate(string.Join(", ", area.AdministratorEmails), 2000);

                if (byId.TryGetValue(area.ExternalId, out var entity))
                {
                    // A missing name falls back to the external id, and names are cut to 512
                    // characters.
                    entity.Name = Truncate(area.Name, 512) ?? area.ExternalId;
                    entity.CreatedDate = area.CreatedDate;
                    entity.AdministratorEmails = administrators;
                    entity.MemberCount = area.MemberCount;
                    entity.ActiveMemberCount = area.ActiveMemberCount;
                    entity.SizeBytes = area.SizeBytes;
                    entity.IsOrphaned = area.IsOrphaned;
                    entity.CapturedAt = now;
                }
                else
                {
                    db.ConnectorSharedStorage.Add(new ConnectorSharedStorageEntity
                    {
                        ConnectionId = connectionId,
                        ExternalId = area.ExternalId,
                        Name = Truncate(area.Name, 512) ?? area.ExternalId,
                        CreatedDate = area.CreatedDate,
                        AdministratorEmails = administrators,
                        MemberCount = area.MemberCount,
                        ActiveMemberCount = area.ActiveMemberCount,
                        SizeBytes = area.SizeBytes,
                        IsOrphaned = area.IsOrphaned,
                        CapturedAt = now
                    });
                }
            }

            // An included but empty area list removes every stored area of the connection.
            foreach (var stale in existing.Where(s => !seen.Contains(s.ExternalId)))
            {
                db.ConnectorSharedStorage.Remove(stale);
            }
        }

        /// <summary>Upserts the storage position as the connection's single row. When no position
        /// was read, the existing row is left as it is.</summary>
        private static void UpsertStoragePosition(EnterpriseServerContext db, int connectionId,
            ConnectorStoragePosition position, DateTimeOffset now)
        {
            // Looked up by connection id through Find, so the connection keeps a single position
            // row.
            var existing = db.ConnectorStoragePosition.Find(connectionId);

            if (position == null)
            {
                return;
            }

            if (existing == null)
            {
                db.ConnectorStoragePosition.Add(new ConnectorStoragePositionEntity
                {
                    ConnectionId = connectionId,
                    TotalBytes = position.TotalBytes,
                    UsedBytes = position.UsedBytes,
                    UserCount = position.UserCount,
                    AsOf = position.AsOf,
                    CapturedAt = now
                });
            }
            else
            {
                existing.TotalBytes = position.TotalBytes;
                existing.UsedBytes = position.UsedBytes;
                existing.UserCount = position.UserCount;
                existing.AsOf = position.AsOf;
                existing.CapturedAt = now;
            }
        }

        /// <summary>
        /// Returns null for null or empty input, otherwise at most max characters. A 600-character
        /// name with max 512 keeps its first 512 characters.
        /// </summary>
        private static string Truncate(string value, int max)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (value.Length > max)
            {
                return value.Substring(0, max);
            }

            return value;
        }

        /// <summary>
        /// Maps each of the organization's accounts to its account id, keyed by both its
        /// PrimaryEmailAddress and its UserPrincipalName.
        /// </summary>
        private static Dictionary<string, int> BuildOrgUserEmailMap(EnterpriseServerContext db, int orgItemId)
        {
            // The account query runs inside db.OpenCryptoKey and is materialized with ToList
            // within that call.
            var rows = db.OpenCryptoKey(ctx =>
                (from a in ctx.ExchangeAccountsDecrypted
                 where a.ItemID == orgItemId
                 select new { a.AccountID, a.PrimaryEmailAddress, a.UserPrincipalName })
                .ToList());

            var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (var r in rows)
            {
                // Blank addresses are skipped, so looking up an empty key never matches an
                // account.
                if (!string.IsNullOrEmpty(r.PrimaryEmailAddress))
                {
                    map[r.PrimaryEmailAddress] = r.AccountID;
                }

                // The principal name is written after the email. When one account's principal name
                // equals another account's email, the later write wins.
                if (!string.IsNullOrEmpty(r.UserPrincipalName))
                {
                    map[r.UserPrincipalName] = r.AccountID;
                }
            }

            return map;
        }

        /// <summary>
        /// Writes the state through a context of its own, for failure paths where the main context
        /// was never opened or was abandoned, and returns the result line.
        /// </summary>
        private string WriteState(int connectionId, string status, string error)
        {
            var now = clock.GetCurrentInstant().ToDateTimeOffset();

            using var db = dbContextFactory.Create();
            WriteState(db, connectionId, now, status, error);
            db.SaveChanges();

            // For connection 7 with status Error and message "timeout" this returns "Connection 7:
            // Error — timeout". A null error drops the dash part.
            return $"Connection {connectionId}: {status}{(error == null ? "" : " — " + error)}";
        }

        private static void WriteState(EnterpriseServerContext db, int connectionId,
            DateTimeOffset now, string status, string error)
        {
            // There is one state row per connection, found by id. A connection's first sync adds
            // it; later syncs overwrite LastSyncAt, Status, ErrorMessage and UpdatedAt.
            var existing = db.ConnectorSyncState.Find(connectionId);
            if (existing == null)
            {
                db.ConnectorSyncState.Add(new ConnectorSyncStateEntity
                {
                    ConnectionId = connectionId,
                    LastSyncAt = now,
                    Status = status,
                    ErrorMessage = Trim(error),
                    UpdatedAt = now
                });
            }
            else
            {
                existing.LastSyncAt = now;
                existing.Status = status;
                existing.ErrorMessage = Trim(error);
                existing.UpdatedAt = now;
            }
        }

        /// <summary>
        /// Null and messages up to 2000 characters pass unchanged. A 2500-character message is cut
        /// to its first 2000.
        /// </summary>
        private static string Trim(string error)
            => error == null || error.Length <= 2000 ? error : error.Substring(0, 2000);

        /// <summary>
        /// Builds the key for a stored row the same way as for incoming assignments, so the stale
        /// check compares like with like.
        /// </summary>
        private static string Key(ConnectorUserLicenseEntity e) => Key(e.ExternalUserId, e.Sku);

        private static string Key(string externalUserId, string sku)
            => externalUserId + KeySeparator + sku;
    }
}
