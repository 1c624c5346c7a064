using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Code.Connectors.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Newtonsoft.Json;
using NodaTime;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Builds the cost-recovery recommendations for an organization from its connector snapshots.
/// </summary>
public sealed partial class ConnectorRecommendationService : IConnectorRecommendationService
{
    private readonly IDbContextFactory _dbContextFactory;
    private readonly IClock _clock;
    private readonly ConnectorRegistry _registry;

    /// <summary>Days without activity after which a licensed, enabled user is flagged as under-using a seat.</summary>
    private const int UnusedSeatThresholdDays = 60;

    /// <summary>The fraction of the organization's pooled storage at which a warning is raised.</summary>
    private const double StorageWarningFraction = 0.8;

    /// <summary>The account type of a user that has been deleted in the dashboard.</summary>
    private const int DeletedUserAccountType = 11;

    /// <summary>
    /// The statuses a connector reports for a user it knows about but will not let sign in.
    /// A suspended user still holds the seat, and a seat held by a user who cannot log in is
    /// a licence being paid for and unused.
    /// </summary>
    private static readonly string[] SuspendedStatuses = { "suspended", "inactive", "disabled", "deactivated", "archived" };

    /// <summary>
    /// Matches a connection/user pair without concatenating them into a string key per row.
    /// </summary>
    private static readonly ConnectionUserKeyComparer TupleComparer = new();

    public ConnectorRecommendationService(IDbContextFactory dbContextFactory, IClock clock, ConnectorRegistry registry)
    {
        _dbContextFactory = dbContextFactory;
        _clock = clock;
        _registry = registry;
    }

    public IReadOnlyList<ConnectorRecommendation> GetRecommendations(int orgItemId)
    {
        using var db = _dbContextFactory.Create();

        var connections = db.ConnectorConnections.Where(c => c.OrgItemId == orgItemId).ToList();
        if (connections.Count == 0)
        {
            return Array.Empty<ConnectorRecommendation>();
        }

        var connectionIds = connections.Select(c => c.Id).ToHashSet();
        var connectionById = connections.ToDictionary(c => c.Id);

        var licenses = db.ConnectorLicenses.Where(l => connectionIds.Contains(l.ConnectionId)).ToList();
        // ToDictionary throws if two licences on one connection share a SKU that differs only by
        // case, since the comparer treats them as the same key.
        var licenseByKey = licenses.ToDictionary(l => LicenseKey(l.ConnectionId, l.Sku), StringComparer.OrdinalIgnoreCase);
        var userLicenses = db.ConnectorUserLicenses.Where(u => connectionIds.Contains(u.ConnectionId)).ToList();
        // Only accounts in this organization are loaded, so a seat matched to an account of
        // another organization fails the lookup and is never treated as deleted.
        var accountTypeById = db.ExchangeAccounts.Where(a => a.ItemID == orgItemId).Select(a => new { a.AccountID, a.AccountType }).ToList().ToDictionary(a => a.AccountID, a => a.AccountType);

        var now = _clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime;
        var results = new List<ConnectorRecommendation>();
        // One cache per call, so each connection's connector and settings are built at most once
        // however many suspended seats it has.
        var probes = new ProbeCache(_registry);

        // --- Unassigned seats: purchased but not distributed -------------------------------

        // "Total" is the purchase; "Assigned" counts the seats a user currently holds.
        foreach (var license in licenses)
        {
            // Only a purchase above the assigned count yields a recommendation; a licence with no
            // Total, or with as many or more seats assigned than bought, is skipped. Example:
            // Total 25, Assigned 22 gives Quantity 3, and at a unit cost of 12 the recoverable
            // figure is 36.
            if (license.Total is not { } purchased || purchased <= license.Assigned)
            {
                continue;
            }

            var unassigned = purchased - license.Assigned;
            var connection = connectionById[license.ConnectionId];

            results.Add(new ConnectorRecommendation
            {
                Type = ConnectorRecommendationType.UnassignedSeats,
                ConnectionId = license.ConnectionId,
                ConnectorKey = connection.ConnectorKey,
                ConnectionName = connection.DisplayName,
                Sku = license.Sku,
                LicenseName = license.Name,
                Quantity = unassigned,
                MonthlyCostRecoverable = license.UnitCostMonthly is { } cost
                    ? cost * unassigned
                    : null,
                Currency = license.Currency,
                Detail = $"{unassigned} of {purchased} '{license.Name}' seats are unassigned."
            });
        }

        // --- Seats held by users the BRILALIN would rather not be paying for --------------------

        foreach (var user in userLicenses)
        {
            var connection = connectionById[user.ConnectionId];
            // A seat whose SKU has no licence row still gets a recommendation, but with no cost,
            // the SKU as its name and USD as its currency. The key lookup ignores case because
            // licenseByKey was built with OrdinalIgnoreCase.
            var license = licenseByKey.TryGetValue(LicenseKey(user.ConnectionId, user.Sku), out var found) ? found : null;
            var cost = license?.UnitCostMonthly;
            var currency = license?.Currency ?? "USD";
            var licenseName = license?.Name ?? user.Sku;

            ConnectorRecommendation? recommendation = null;

            // 1. A user TalleRex deleted who still holds a seat.
            if (user.CynedexAccountId is { } accountId
                && accountTypeById.TryGetValue(accountId, out var accountType)
                && accountType == DeletedUserAccountType)
            {
                recommendation = new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.LicenseOnDeletedUser,
                    Detail = $"{user.Email} is deleted in TalleRex but still holds '{licenseName}'."
                };
            }
            // 2. A user the vendor has suspended. The seat still exists on the invoice
            //    even though nobody can sign in, so this is the one the technician can act on
            //    immediately: reassign the seat, or free it.
            else if (IsSuspendedAtVendor(user.Status))
            {
                recommendation = new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.LicenseOnSuspendedUser,
                    Detail = Join(
                        $"{user.Email} is {user.Status} in {connection.ConnectorKey} but still holds '{licenseName}', " +
                        $"so the seat is still being paid for by somebody who cannot sign in.",
                        RetentionAdvice(probes, connection, user.Sku))
                };
            }
            // 3. Not a user TalleRex knows about at all — an account outside this organization
            //    holding one of its seats.
            else if (user.CynedexAccountId is null)
            {
                recommendation = new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.LicenseOnUnmatchedUser,
                    Detail = $"{user.Email} holds '{licenseName}' but is not a matched TalleRex user."
                };
            }
            // 4. A seat with nobody behind it.
            else if (user.LastActivityDate is { } lastActivity && lastActivity < now.AddDays(-UnusedSeatThresholdDays))
            {
                recommendation = new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.UnusedSeat,
                    Detail = $"{user.Email} last active {lastActivity:d}; '{licenseName}' unused for {UnusedSeatThresholdDays}+ days."
                };
            }

            if (recommendation is null)
            {
                continue;
            }

            recommendation.ConnectionId = user.ConnectionId;
            recommendation.ConnectorKey = connection.ConnectorKey;
            recommendation.ConnectionName = connection.DisplayName;
            recommendation.Sku = user.Sku;
            recommendation.LicenseName = licenseName;
            recommendation.Quantity = 1;
            recommendation.MonthlyCostRecoverable = cost;
            recommendation.Currency = currency;
            recommendation.UserEmail = user.Email;
            recommendation.CynedexAccountId = user.CynedexAccountId;
            results.Add(recommendation);
        }

        // --- Storage: real consumption, not just the seats that were bought ----------------

        // A user is only acted on when they hold at least a gigabyte.
        AddStorageRecommendations(db, connectionIds, connectionById, accountTypeById, results);

        // --- Single sign-on: who is in the group, and who is not --------------------------

        AddSsoRecommendations(db, connectionIds, connectionById, results);

        // --- Access group vs seats --------------------------------------------------------

        AddAccessGroupRecommendations(db, connectionById, licenseByKey, userLicenses, accountTypeById, results);

        // Recommendations with no cost sort as -1, which places them after every costed one,
        // including those with a cost of zero.
        return results
            .OrderByDescending(r => r.MonthlyCostRecoverable ?? -1)
            .ToList();
    }

    // --- private helpers -------------------------------------------------------

    private static void AddStorageRecommendations(
        EnterpriseServerContext db,
        HashSet<int> connectionIds,
        Dictionary<int, ConnectorConnectionEntity> connectionById,
        Dictionary<int, int> accountTypeById,
        List<ConnectorRecommendation> results)
    {
        var userLicenses = db.ConnectorUserLicenses.Where(u => connectionIds.Contains(u.ConnectionId));

        // The vendor's own status for each user, keyed by connection and external user id.
        var statusByUser = userLicenses
            .Select(u => new { u.ConnectionId, u.ExternalUserId, u.Status })
            .ToList()
            .GroupBy(u => (u.ConnectionId, u.ExternalUserId), TupleComparer)
            .ToDictionary(g => g.Key, g => g.First().Status, TupleComparer);

        foreach (var storage in db.ConnectorUserStorage.Where(s => connectionIds.Contains(s.ConnectionId)).ToList())
        {
            // Storage rows with no reading or zero bytes are skipped before any lookup.
            if (storage.TotalBytes is not { } bytes || bytes <= 0)
            {
                continue;
            }

            // Two kinds of user are worth reporting here:
            //  - one whose account TalleRex has deleted,
            //  - one whose account the vendor has suspended.
            var deletedInDashboard = storage.CynedexAccountId is { } accountId
                && accountTypeById.TryGetValue(accountId, out var accountType)
                && accountType == DeletedUserAccountType;

            // A user with no seat row gets a null status here, which IsSuspendedAtVendor treats as
            // not suspended, so only the deleted check can report them.
            statusByUser.TryGetValue((storage.ConnectionId, storage.ExternalUserId), out var userStatus);
            var suspendedAtVendor = IsSuspendedAtVendor(userStatus);

            if (!deletedInDashboard && !suspendedAtVendor)
            {
                continue;
            }

            // Binary gigabytes: 1,610,612,736 bytes is 1.5 GB and reports Quantity 2 after
            // rounding. Anything under 1 GiB is not reported, even for a deleted or suspended
            // user.
            var gigabytes = bytes / (1024d * 1024 * 1024);
            if (gigabytes < 1)
            {
                continue;
            }

            var connection = connectionById[storage.ConnectionId];
            var whereAbouts = deletedInDashboard
                ? "deleted in TalleRex"
                : $"{userStatus} in {connection.ConnectorKey}";

            results.Add(new ConnectorRecommendation
            {
                Type = ConnectorRecommendationType.StorageOnInactiveUser,
                ConnectionId = storage.ConnectionId,
                ConnectorKey = connection.ConnectorKey,
                ConnectionName = connection.DisplayName,
                Sku = string.Empty,
                LicenseName = string.Empty,
                Quantity = (int)Math.Round(gigabytes),
                MonthlyCostRecoverable = null,
                Currency = "USD",
                Detail =
                    $"{storage.Email} is {whereAbouts} but still holds {Gigabytes(bytes)} of the organization's pooled " +
                    $"storage (as of {storage.AsOf:d}).",
                UserEmail = storage.Email,
                CynedexAccountId = storage.CynedexAccountId
            });
        }

        // --- Shared drives left behind by users ---------------------------------------------

        // A shared drive flagged as orphaned still consumes pooled storage that nobody uses.
        var orphanedDrives = db.ConnectorSharedStorage
            .Where(s => connectionIds.Contains(s.ConnectionId) && s.IsOrphaned)
            .ToList();

        foreach (var drive in orphanedDrives)
        {
            var connection = connectionById[drive.ConnectionId];
            // An empty administrator list picks the first wording; any administrator text at all
            // picks the second, without checking who the administrators are.
            var who = string.IsNullOrEmpty(drive.AdministratorEmails) ? "it has no administrator" : "no active members are left";

            results.Add(new ConnectorRecommendation
            {
                Type = ConnectorRecommendationType.OrphanedSharedStorage,
                ConnectionId = drive.ConnectionId,
                ConnectorKey = connection.ConnectorKey,
                ConnectionName = connection.DisplayName,
                Sku = string.Empty,
                LicenseName = drive.Name,
                Quantity = 1,
                MonthlyCostRecoverable = null,
                Currency = "USD",
                Detail =
                    $"Shared drive '{drive.Name}' looks abandoned — {who}. It still consumes the " +
                    $"organization's pooled storage, and nobody is left who would notice."
            });
        }

        // --- Pool usage -------------------------------------------------------------------

        // The pool is the connector's allowance, so the one figure that tells an organization
        // it is close to the wall is used/total at the connector level. A connection without
        // a capacity reading is skipped.
        foreach (var position in db.ConnectorStoragePosition.Where(p => connectionIds.Contains(p.ConnectionId)).ToList())
        {
            // A position is only usable with a positive total and a used figure; a zero total
            // would otherwise divide to infinity or NaN.
            if (position.TotalBytes is not { } total || total <= 0 || position.UsedBytes is not { } used)
            {
                continue;
            }

            // Used 850 GB of a 1000 GB pool gives 0.85, at or above the 0.8 threshold, so a
            // warning is raised with Quantity 85. Exactly 0.8 is included.
            var fraction = (double)used / total;
            if (fraction < StorageWarningFraction)
            {
                continue;
            }

            var connection = connectionById[position.ConnectionId];
            results.Add(new ConnectorRecommendation
            {
                Type = ConnectorRecommendationType.StorageAllowanceNearlyFull,
                ConnectionId = position.ConnectionId,
                ConnectorKey = connection.ConnectorKey,
                ConnectionName = connection.DisplayName,
                Sku = string.Empty,
                LicenseName = string.Empty,
                Quantity = (int)Math.Round(fraction * 100),
                MonthlyCostRecoverable = null,
                Currency = "USD",
                Detail =
                    $"{fraction:P0} of the organization's {Gigabytes(total)} pooled storage is in use " +
                    $"({Gigabytes(used)} as of {position.AsOf:d}). Check the storage held by departed users " +
                    $"before buying more."
            });
        }
    }

    private static string Gigabytes(long bytes)
    {
        // Thresholds are in binary units: 1024 GiB and above is shown in TB, 1 GiB and above in
        // GB, and smaller values in MB. Example: 536,870,912 bytes shows as 512 MB.
        var gigabytes = bytes / (1024d * 1024 * 1024);
        if (gigabytes >= 1024)
        {
            return $"{gigabytes / 1024:0.##} TB";
        }

        return gigabytes >= 1 ? $"{gigabytes:0.##} GB" : $"{bytes / (1024d * 1024):0.##} MB";
    }

    private static void AddAccessGroupRecommendations(
        EnterpriseServerContext db,
        Dictionary<int, ConnectorConnectionEntity> connectionById,
        Dictionary<string, ConnectorLicenseEntity> licenseByKey,
        List<ConnectorUserLicenseEntity> userLicenses,
        Dictionary<int, int> accountTypeById,
        List<ConnectorRecommendation> results)
    {
        // A single sign-on connection limits who may sign in to the access group; the
        // vendor itself licences whoever holds a seat. The two halves drift apart in
        // both directions, so put the two next to each other.
        var ssoConnections = connectionById.Values
            .Where(c => !string.IsNullOrEmpty(c.EntraAccessGroupId))
            .ToDictionary(c => c.Id);

        if (ssoConnections.Count == 0)
        {
            return;
        }

        var ids = ssoConnections.Keys.ToHashSet();
        var stateByConnection = db.ConnectorAccessGroupState
            .Where(s => ids.Contains(s.ConnectionId))
            .ToList()
            .ToDictionary(s => s.ConnectionId);
        var membersByConnection = db.ConnectorAccessGroupMembers
            .Where(m => ids.Contains(m.ConnectionId))
            .ToList()
            .GroupBy(m => m.ConnectionId)
            .ToDictionary(g => g.Key, g => g.ToList());

        foreach (var connection in ssoConnections.Values)
        {
            var groupName = connection.EntraAccessGroupName ?? connection.EntraAccessGroupId;

            // A state whose group id differs from the connection's current group is stale, and
            // comparing it would report members of the old group against the new one's seats.
            if (!stateByConnection.TryGetValue(connection.Id, out var state)
                || !string.Equals(state.GroupId, connection.EntraAccessGroupId, StringComparison.OrdinalIgnoreCase))
            {
                // No reading of the group on file — either the connector has never synced, or
                // the group was changed in the connection and has not synced since.
                continue;
            }

            // An unhealthy group yields one recommendation and no member or seat comparison, since
            // its member list cannot be relied on.
            if (state.Status != (int)TalleRex.EnterpriseServer.Base.Connectors.ConnectorAccessGroupStatus.Healthy)
            {
                results.Add(new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.AccessGroupUnhealthy,
                    ConnectionId = connection.Id,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectionName = connection.DisplayName,
                    LicenseName = groupName,
                    Detail = string.IsNullOrWhiteSpace(state.Message)
                        ? $"The Entra access group '{groupName}' could not be read at the last sync."
                        : state.Message
                });
                continue;
            }

            var members = membersByConnection.TryGetValue(connection.Id, out var groupMembers) ? groupMembers : new List<ConnectorAccessGroupMemberEntity>();
            // Members not matched to an account cannot be compared with seats, so only matched ids
            // count when deciding who is stranded.
            var memberAccountIds = members.Where(m => m.CynedexAccountId is not null).Select(m => m.CynedexAccountId!.Value).ToHashSet();
            var seats = userLicenses.Where(u => u.ConnectionId == connection.Id).ToList();
            var seatedAccountIds = seats.Where(u => u.CynedexAccountId is not null).Select(u => u.CynedexAccountId!.Value).ToHashSet();

            // A member of the group the connection has never licensed. Members captured after
            // the group was last checked are left out.
            foreach (var member in members)
            {
                // An unmatched member never passes this check and is always reported unless
                // captured after the group was checked.
                if (member.CynedexAccountId is { } licensedAccount && seatedAccountIds.Contains(licensedAccount))
                {
                    continue;
                }

                // A member captured after the group's check time is skipped so the member list is
                // compared as of the same reading as the state.
                if (member.CapturedAt > state.CheckedAt)
                {
                    continue;
                }

                var whom = member.UserPrincipalName ?? member.AzureObjectId;

                results.Add(new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.AccessGroupMemberWithoutSeat,
                    ConnectionId = connection.Id,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectionName = connection.DisplayName,
                    LicenseName = groupName,
                    Quantity = 0,
                    Detail = member.CynedexAccountId is not null
                        ? $"{whom} is in the Entra access group '{groupName}' but holds no {connection.ConnectorKey} seat. " +
                          $"They are allowed to sign in with nothing waiting for them — remove them from the group, or give them a seat."
                        : $"{whom} is in the Entra access group '{groupName}' but is not a user TalleRex manages in " +
                          $"this organization, and holds no {connection.ConnectorKey} seat. They are allowed to sign in."
                    ,
                    UserEmail = member.UserPrincipalName,
                    CynedexAccountId = member.CynedexAccountId
                });
            }

            // ... and a seat holder the group will then not let in. One recommendation per
            // person, so the list says who rather than repeating the connection heading.
            foreach (var stranded in seats
                .Where(u => u.CynedexAccountId is not null && !memberAccountIds.Contains(u.CynedexAccountId.Value))
                .GroupBy(u => u.CynedexAccountId!.Value))
            {
                // Skipped so a deleted user is not reported twice, here and by the seat-level
                // deleted rule.
                if (accountTypeById.TryGetValue(stranded.Key, out var strandedType) && strandedType == DeletedUserAccountType)
                {
                    // Deleted from TalleRex — reported by the seat-level rules instead.
                    continue;
                }

                var seatsOnAccount = stranded.ToList();
                var seatCosts = seatsOnAccount
                    .Select(u => licenseByKey.TryGetValue(LicenseKey(u.ConnectionId, u.Sku), out var l) ? l : null)
                    .ToList();

                results.Add(new ConnectorRecommendation
                {
                    Type = ConnectorRecommendationType.SeatHolderNotInAccessGroup,
                    ConnectionId = connection.Id,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectionName = connection.DisplayName,
                    Sku = string.Join(", ", seatsOnAccount.Select(u => u.Sku).Distinct(StringComparer.OrdinalIgnoreCase)),
                    LicenseName = groupName,
                    Quantity = seatsOnAccount.Count,
                    MonthlyCostRecoverable = seatCosts.All(l => l?.UnitCostMonthly is not null)
                        ? seatCosts.Sum(l => l!.UnitCostMonthly!.Value)
                        : null,
                    Currency = seatCosts.FirstOrDefault(l => l is not null)?.Currency ?? "USD",
                    Detail =
                        $"{seatsOnAccount[0].Email} holds a {connection.ConnectorKey} seat but is not in the Entra access " +
                        $"group '{groupName}', so single sign-on will not let them in. Add them to the group, or " +
                        $"release the seat.",
                    UserEmail = seatsOnAccount[0].Email,
                    CynedexAccountId = stranded.Key
                });
            }
        }
    }

    /// <summary>
    /// True when a connector has told us the user will not be allowed to sign in, whatever
    /// their seat still says.
    /// </summary>
    private static bool IsSuspendedAtVendor(string? status) =>
        !string.IsNullOrWhiteSpace(status) && SuspendedStatuses.Contains(status.Trim(), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Asks the connector whether it can see — or cause — a retention alternative for a user
    /// being released. Returns an empty string for an unknown connector, when the connector
    /// has no advice, and when asking it fails.
    /// </summary>
    private static string RetentionAdvice(ProbeCache probes, ConnectorConnectionEntity connection, string sku)
    {
        // A connector key missing from the registry returns a null connector, and then no advice
        // is added.
        var (connector, connection2) = probes.For(connection);
        if (connector is null)
        {
            return string.Empty;
        }

        try
        {
            // Any exception from the connector, not only expected ones, is swallowed so the seat
            // recommendation still appears without the note.
            return connector.ExplainRetentionAlternative(connection2, sku) ?? string.Empty;
        }
        catch (Exception)
        {
            // A dashboard read must not take the whole recommendation list down with it. The
            // seat recommendation itself is still correct without the retention note.
            return string.Empty;
        }
    }

    /// <summary>
    /// Reads a stored <c>SettingsJson</c> blob into a settings dictionary, falling back to the
    /// connector's declared defaults for anything absent.
    /// </summary>
    private static Dictionary<string, string> ReadSettings(ISaaSConnector connector, string? settingsJson)
    {
        // Defaults are written first so stored values override them, and keys ignore case so a
        // stored key differing only in case replaces the default.
        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var descriptor in connector.SettingDescriptors)
        {
            if (descriptor.DefaultValue is not null)
            {
                settings[descriptor.Key] = descriptor.DefaultValue;
            }
        }

        if (string.IsNullOrWhiteSpace(settingsJson))
        {
            return settings;
        }

        try
        {
            // A JSON value that is not a string makes deserialization throw, and then only the
            // defaults are returned.
            var stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(settingsJson);
            if (stored is not null)
            {
                foreach (var kvp in stored)
                {
                    // A stored key with a null value overwrites the default with null.
                    settings[kvp.Key] = kvp.Value;
                }
            }
        }
        catch (JsonException)
        {
            // A malformed blob is not this service's problem to repair.
        }

        return settings;
    }

    /// <summary>
    /// Joins two sentences, leaving the first alone when the second is empty — so a detail never
    /// ends in a dangling space.
    /// </summary>
    private static string Join(string first, string second) =>
        string.IsNullOrEmpty(second) ? first : $"{first} {second}";

    private static string LicenseKey(int connectionId, string sku) => $"{connectionId}|{sku}";

    /// <summary>
    /// Compares connection-scoped keys by connection id plus a case-insensitive value, which
    /// carries no allocation per row.
    /// </summary>
    private sealed class ConnectionUserKeyComparer : IEqualityComparer<(int ConnectionId, string Value)>
    {
        public bool Equals((int ConnectionId, string Value) x, (int ConnectionId, string Value) y) =>
            x.ConnectionId == y.ConnectionId && string.Equals(x.Value, y.Value, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Hashing must ignore case the same way Equals does, or keys that compare equal would land
        /// in different buckets; a null value hashes as an empty string.
        /// </summary>
        public int GetHashCode((int ConnectionId, string Value) obj) =>
            HashCode.Combine(obj.ConnectionId, StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value ?? string.Empty));
    }

    /// <summary>
    /// Builds a connector's settings-bearing probe once per connection, because a connection
    /// can hold any number of seats.
    /// </summary>
    private sealed class ProbeCache
    {
        private readonly ConnectorRegistry _registry;
        private readonly Dictionary<int, (ISaaSConnector? Connector, ConnectorConnection Connection)> _byConnection;

        public ProbeCache(ConnectorRegistry registry)
        {
            _registry = registry;
            _byConnection = new Dictionary<int, (ISaaSConnector?, ConnectorConnection)>();
        }

        public (ISaaSConnector? Connector, ConnectorConnection Connection) For(ConnectorConnectionEntity connection)
        {
            // Results are cached by connection id, including a null connector, so the registry is
            // asked at most once per connection.
            if (_byConnection.TryGetValue(connection.Id, out var cached))
            {
                return cached;
            }

            _registry.TryGet(connection.ConnectorKey, out var connector);
            var connectorConnection = new ConnectorConnection
            {
                ConnectionId = connection.Id,
                OrgItemId = connection.OrgItemId,
                ConnectorKey = connection.ConnectorKey,
                DisplayName = connection.DisplayName,
                ExternalOrgId = connection.ExternalOrgId,
                IsEnabled = connection.IsEnabled,
                Settings = connector is null
                    ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    : ReadSettings(connector, connection.SettingsJson)
            };

            var resolved = (connector, connectorConnection);
            _byConnection[connection.Id] = resolved;
            return resolved;
        }
    }
}
