/*
 * Builds service-watch metrics per technician, and a paged ticket drill-down, from the Azure
 * ticket index. GetServiceWatchDataAsync runs the touchpoint, old-ticket and status-transition
 * queries one after another. It merges their per-member results into one row per member
 * identifier, takes display names from the ConnectWise system member list, and keeps only rows
 * whose user id is in the included-user set. GetServiceWatchTicketDetailsAsync picks candidate
 * tickets by metric, sorts and pages them locally, then fetches display fields for that page's ids
 * alone and restores the page order. Both methods log their parameters and timings through a task
 * started on entry, and log errors before rethrowing them.
 */
using System.Diagnostics;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

public partial class AzureIndexConnector
{
    public async Task<ServiceWatchData> GetServiceWatchDataAsync(DateTimeOffset from, DateTimeOffset to, ServiceWatchThresholds thresholds, CancellationToken cancellationToken)
    {
        // The using declaration disposes the task when the method returns or throws.
        using var task = _taskManager.StartTask("CONNECT_WISE", "GET_SERVICE_WATCH_DATA");

        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("to", to);

        try
        {
            // A null thresholds argument falls back to defaults, so the later reads of
            // OldTicketAgeDays and FollowUpThreshold cannot throw.
            thresholds ??= new ServiceWatchThresholds();
            // One stopwatch serves all three queries; Restart between them makes each logged time
            // cover only its own query.
            var metricStopwatch = Stopwatch.StartNew();

            // 1) Touchpoints
            var touchpoints = await GetTouchpointMetricsAsync(from, to, cancellationToken);
            _taskManager.Write($"GetTouchpointMetricsAsync took {metricStopwatch.ElapsedMilliseconds}ms.");
            metricStopwatch.Restart();
            var oldTickets = await GetOldTicketMetricsAsync(from, to, thresholds.OldTicketAgeDays, cancellationToken);
            _taskManager.Write($"GetOldTicketMetricsAsync took {metricStopwatch.ElapsedMilliseconds}ms.");
            metricStopwatch.Restart();
            var transitions = await GetStatusTransitionMetricsAsync(from, to, thresholds.FollowUpThreshold, cancellationToken);
            _taskManager.Write($"GetStatusTransitionMetricsAsync took {metricStopwatch.ElapsedMilliseconds}ms.");
            // Keys are case-insensitive, and a later member with the same Identifier overwrites an
            // earlier one. Members with a null or empty Identifier are skipped because no row
            // could look them up.
            var systemMembers = new Dictionary<string, ConnectWiseSystemMember>(StringComparer.OrdinalIgnoreCase);

            foreach (var member in await _connectWiseController.GetSystemMembers())
            {
                if (!string.IsNullOrEmpty(member.Identifier)) systemMembers[member.Identifier] = member;
            }

            // Case-insensitive keys merge results for "JSmith" and "jsmith" from different queries
            // into one row.
            var rows = new Dictionary<string, ServiceWatchTechnicianMetrics>(StringComparer.OrdinalIgnoreCase);

            foreach (var tp in touchpoints)
            {
                // Touchpoints come first, so their names fall back to tp.MemberName alone; later
                // loops prefer the name already on the row.
                var row = GetOrCreateRow(tp.MemberIdentifier);
                row.MemberName = ResolveMemberName(tp.MemberIdentifier, tp.MemberName);
                // The ??= keeps the first non-null UserId seen, so the order of these loops
                // decides which source supplies it.
                row.UserId ??= tp.UserId;
                row.TouchPoints = tp.TouchPoints;
                row.DistinctTickets = tp.DistinctTickets;
                row.AvgTouchpoints = tp.AvgTouchpoints;
            }

            //2) Old tickets currently open
            foreach (var old in oldTickets.CurrentByAssignedTech)
            {
                var row = GetOrCreateRow(old.MemberIdentifier);

                // The fallback prefers the name set by an earlier loop over this source's name.
                row.MemberName = ResolveMemberName(old.MemberIdentifier, row.MemberName ?? old.MemberName);
                row.UserId ??= old.UserId;
                row.OldCurrent = old.Count;
            }

            //3) Old tickets that crossed threshold in range
            foreach (var old in oldTickets.CrossedByAssignedTech)
            {
                var row = GetOrCreateRow(old.MemberIdentifier);
                row.MemberName = ResolveMemberName(old.MemberIdentifier, row.MemberName ?? old.MemberName);
                row.UserId ??= old.UserId;
                row.OldCrossed = old.Count;
            }

            //4) Missed appointments
            foreach (var m in transitions.MissedByAssignedTech)
            {
                var row = GetOrCreateRow(m.MemberIdentifier);
                row.MemberName = ResolveMemberName(m.MemberIdentifier, row.MemberName ?? m.MemberName);
                row.UserId ??= m.UserId;
                row.Missed = m.Count;
            }

            //5) Follow ups & escalations
            foreach (var f in transitions.FollowUpsByAssignedTech)
            {
                var row = GetOrCreateRow(f.MemberIdentifier);
                row.MemberName = ResolveMemberName(f.MemberIdentifier, row.MemberName ?? f.MemberName);
                row.UserId ??= f.UserId;
                row.FollowUps = f.Count;
            }
            // Escalations are keyed by the acting member rather than the assigned tech, so a row
            // may come only from this loop.
            foreach (var e in transitions.EscalationsByActor)
            {
                var row = GetOrCreateRow(e.MemberIdentifier);
                row.MemberName = ResolveMemberName(e.MemberIdentifier, row.MemberName ?? e.MemberName);
                row.UserId ??= e.UserId;
                row.Escalations = e.Count;
            }

            // Converting to a HashSet gives constant-time lookups in the IsIncludedTech filter
            // below.
            var includedUserIdList = await _userController.GetUserIdsIncludedInServiceWatch();
            var includedUserIds = includedUserIdList.ToHashSet();

            // A null identifier maps to the empty-string key, so all null-identifier entries share
            // one row whose MemberIdentifier stays null.
            ServiceWatchTechnicianMetrics GetOrCreateRow(string identifier)
            {
                if (!rows.TryGetValue(identifier ?? string.Empty, out var row))
                {
                    row = new ServiceWatchTechnicianMetrics { MemberIdentifier = identifier };
                    rows[identifier ?? string.Empty] = row;
                }
                return row;
            }

            // Joins first and last name and trims the result. Example: FirstName "Ana" with
            // LastName null gives "Ana " and then "Ana". If both are null, the joined text is " ",
            // which counts as whitespace, so fallbackName is used.
            string ResolveMemberName(string identifier, string fallbackName) =>
                identifier != null && systemMembers.TryGetValue(identifier, out var member) && !string.IsNullOrWhiteSpace($"{member.FirstName} {member.LastName}")
                    ? $"{member.FirstName} {member.LastName}".Trim()
                    : fallbackName;

            // Rows without a UserId are always dropped, even when they carry counts.
            bool IsIncludedTech(ServiceWatchTechnicianMetrics row) => row.UserId.HasValue && includedUserIds.Contains(row.UserId.Value);

            // Only the technician list is filtered; the summary totals below come straight from
            // the query results and still count excluded members.
            List<ServiceWatchTechnicianMetrics> technicianMetrics = rows
                .Values
                .Where(IsIncludedTech)
                .ToList();

            return new ServiceWatchData
            {
                Summary = new ServiceWatchSummary
                {
                    MissedTotal = transitions.MissedCompanyTotal,
                    FollowUpsTotal = transitions.FollowUpsCompanyTotal,
                    EscalationsTotal = transitions.EscalationsCompanyTotal,
                    OldTicketsCurrent = oldTickets.CurrentOpenOlderThanN,
                    OldTicketsCrossed = oldTickets.CrossedThresholdInRange,
                    OldTicketsBacklog = oldTickets.BacklogOpenOlderThanN,
                    FollowUpExceededTechs = transitions.FollowUpsByAssignedTech
                },
                Technicians = technicianMetrics
            };
        }
        catch (Exception e)
        {
            // The bare throw rethrows with the original stack trace after the error is logged.
            _taskManager.WriteError(e);
            throw;
        }
    }

    /// <summary>
    /// Builds a filtered ticket list for a widget drill-down.
    /// <paramref name="page"/> is 0-based.
    ///
    /// Candidate sets:
    ///   MissedAppointments — in-range status transitions into a configured "missed" status.
    ///   FollowUps          — in-range follow-up transitions above the follow-up threshold.
    ///   OldCurrent         — old ticket candidates by Azure dateEntered.
    ///
    /// Candidates are the full eligible window set (no row cap); pagination is applied locally
    /// in C# (order by azure dateEntered desc, then local skip/take) before fetching the page.
    /// </summary>
    public async Task<(IReadOnlyList<TicketIndex> tickets, int totalCount)> GetServiceWatchTicketDetailsAsync(
        ServiceWatchDetailMetric metric,
        int page,
        int pageSize,
        string owner,
        DateTimeOffset from,
        DateTimeOffset to,
        ServiceWatchThresholds thresholds,
        CancellationToken cancellationToken)
    {
        using var task = _taskManager.StartTask("CONNECT_WISE", "GET_SERVICE_WATCH_TICKET_DETAILS");

        _taskManager.WriteParameter("metric", metric.ToString());
        _taskManager.WriteParameter("page", page);
        _taskManager.WriteParameter("pageSize", pageSize);
        _taskManager.WriteParameter("owner", owner);
        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("to", to);
        var stopwatch = Stopwatch.StartNew();

        try
        {
            // An unconfigured index returns an empty page with a zero total instead of querying.
            if (!_index.IsConfigured())
            {
                return (Array.Empty<TicketIndex>(), 0);
            }

            thresholds ??= new ServiceWatchThresholds();

            // 1) Candidate set per metric.
            IReadOnlyList<TicketIndex> candidates;
            switch (metric)
            {
                case ServiceWatchDetailMetric.Missed:
                case ServiceWatchDetailMetric.FollowUps:
                {
                    // The policy is read with fixed arguments. A null policy passes null status
                    // lists into FromPolicy.
                    var policy = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
                    var statusConfig = ServiceWatchStatusConfig.FromPolicy(
                        policy?[UserSettings.CONNECT_WISE_POLICY_MISSED_APPOINTMENT_STATUSES],
                        policy?[UserSettings.CONNECT_WISE_POLICY_FOLLOW_UP_STATUSES],
                        policy?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES]);
                    // Each entry pairs a ticket (Item1) with its in-range status transitions
                    // (Item2), already narrowed to the owner.
                    var inRange = await GetInRangeTransitionsAsync(from, to, owner, cancellationToken);

                    // Missed needs just one transition into a missed status. FollowUps needs
                    // strictly more follow-up transitions than the threshold: with a threshold of
                    // 2, a ticket with 3 qualifies and one with 2 does not.
                    candidates = metric == ServiceWatchDetailMetric.Missed
                        ? inRange
                            .Where(x => x.Item2.Any(t => statusConfig.IsMissedStatus(t.ToStatus)))
                            .Select(x => x.Item1)
                            .ToList()
                        : inRange
                            .Where(x => x.Item2.Count(t => statusConfig.IsFollowUpStatus(t.ToStatus)) > thresholds.FollowUpThreshold)
                            .Select(x => x.Item1)
                            .ToList();
                    break;
                }
                case ServiceWatchDetailMetric.OldTickets:
                    // Only the Current candidate list is used for this metric.
                    candidates = (await GetOldTicketCandidatesAsync(from, to, thresholds.OldTicketAgeDays, owner, cancellationToken)).Current;
                    break;
                default:
                    // Any other enum value throws; the catch below logs and rethrows it.
                    throw new ArgumentOutOfRangeException(nameof(metric), metric, null);
            }

            // The total is taken before paging and includes tickets whose Id later fails to parse.
            var totalCount = candidates.Count;

            // 2) Order by DateEntered descending, then paginate locally in C#.
            var pageIds = candidates
                .OrderByDescending(t => t.DateEntered)
                .Skip(Math.Max(page, 0) * Math.Max(pageSize, 1))
                .Take(Math.Max(pageSize, 1))
                .Select(t => int.TryParse(t.Id, out var id) ? id : (int?)null)
                .Where(id => id.HasValue)
                .Select(id => id!.Value)
                .ToList();

            // A page past the end returns an empty list but still reports the real total.
            if (pageIds.Count == 0)
            {
                return (Array.Empty<TicketIndex>(), totalCount);
            }

            // 3) Fetch display fields for only this page's IDs.
            var filter = ServiceWatchQueryHelper.GetServiceWatchConditions(
                _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY)?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',') ?? [],
                pageIds);

            // Size equals the id count so every requested ticket fits in one result set.
            var options = new global::Azure.Search.Documents.SearchOptions
            {
                Filter = filter,
                Size = pageIds.Count
            };
            // Only the fields the drill-down shows are returned.
            options.Select.Add("Id");
            options.Select.Add("Summary");
            options.Select.Add("Priority");
            options.Select.Add("Status");
            options.Select.Add("Contact");
            options.Select.Add("Company");
            options.Select.Add("Board");
            options.Select.Add("DateEntered");

            var fetched = await GetTickets<TicketIndex>("*", _index.GetClient(), options, cancellationToken);
            // ToDictionary throws if the results contain a duplicate Id.
            var byId = fetched.ToDictionary(t => t.Id);

            // 4) Re-sort fetched page entries by pageIds order (Azure filter order is unspecified).
            var ordered = pageIds
                .Select(id => id.ToString(CultureInfo.InvariantCulture))
                .Where(byId.ContainsKey)
                .Select(id => byId[id])
                .ToList();

            return (ordered, totalCount);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
        finally
        {
            // The finally block logs elapsed time on success, on the early returns and on errors.
            _taskManager.Write($"GetServiceWatchTicketDetailsAsync took {stopwatch.ElapsedMilliseconds}ms.");
        }
    }

    /// <summary>
    /// Counts tickets per trimmed resource name, comparing names case-insensitively; the key keeps
    /// the casing seen first. A name listed twice on one ticket is counted twice. UserId comes from
    /// a username lookup per name and is null when no user is found.
    /// </summary>
    private IReadOnlyList<MemberCountMetric> AttributeByResources(IEnumerable<TicketIndex> tickets)
    {
        var dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        foreach (var ticket in tickets)
        {
            if (string.IsNullOrWhiteSpace(ticket.Resources)) continue;

            foreach (var r in ticket.Resources.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
            {
                dict[r] = dict.GetValueOrDefault(r) + 1;
            }
        }

        return dict.Select(kv => new MemberCountMetric
        {
            MemberIdentifier = kv.Key,
            MemberName = kv.Key,
            UserId = _userController.GetUserByUsernameInternally(kv.Key)?.Id,
            Count = kv.Value
        }).ToList();
    }

    /// <summary>
    /// Matches owner case-insensitively against trimmed, non-empty resource entries; empty or
    /// whitespace Resources gives false.
    /// </summary>
    private static bool HasResource(TicketIndex ticket, string owner)
    {
        return !string.IsNullOrWhiteSpace(ticket.Resources) &&
               ticket.Resources.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                   .Contains(owner, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Parses with the invariant culture and returns null instead of throwing when the value cannot
    /// be parsed.
    /// </summary>
    private static DateTimeOffset? ParseIndexDate(string value)
    {
        return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
            ? parsed
            : null;
    }
}
