/*
 * Computes ticket metrics for a date range from the search index: member touchpoints from time
 * entries, counts of old open tickets, and counts of status transitions such as missed
 * appointments, follow-ups and escalations. Each public method returns an empty result when the
 * index is not configured. Board lists and status lists come from the policy settings read through
 * `GetUserSettings(1, 1, ...)`. Queries go through `GetAllTickets` with a filter made of
 * `ServiceWatchQueryHelper` conditions plus a date clause, and dates are checked again in memory.
 * Counts per ticket are split across technicians by `AttributeByResources`.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

using System.Diagnostics;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Returns one row per member who logged time entries starting inside `[from, to]`, bounds
        /// included. Each row has the entry count, the number of distinct tickets and their average
        /// rounded to one decimal; for example, 5 entries across 2 tickets give 2.5.
        /// </summary>
        public async Task<IReadOnlyList<MemberTouchpointMetric>> GetTouchpointMetricsAsync(DateTimeOffset from, DateTimeOffset to, CancellationToken cancellationToken = default)
        {
            if (!_index.IsConfigured())
                return [];

            // The board setting is a comma-separated list. When the setting or its key is missing,
            // an empty array is used so the query helper still gets a non-null board list.
            string[]? currentTicketBoards = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY)?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',');
            currentTicketBoards ??= Array.Empty<string>();

            // Both bounds are written as UTC with a trailing `Z` in invariant culture, so they can
            // be used as date literals inside the index filter.
            string fromString = from.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string toString = to.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            // The index filter only keeps tickets that have at least one time entry in range.
            // Those tickets can still carry entries outside the range, which is why the entries
            // are filtered again below.
            string filter = ServiceWatchQueryHelper.GetServiceWatchConditions(currentTicketBoards, null) +
                $" and Times/any(t: t/{nameof(TimeEntryIndex.TimeStart)} ge {fromString} and t/{nameof(TimeEntryIndex.TimeStart)} le {toString})";

            // Only `Id` and `Times` are fetched, which is all the grouping below reads.
            IReadOnlyList<TicketIndex> tickets = await GetAllTickets<TicketIndex>(
                filter,
                selectFields: new[] { nameof(TicketIndex.Id), nameof(TicketIndex.Times) },
                orderBy: "DateEntered asc",
                cancellationToken,
                pageSize: SlaQueryPageSize);

            // Flattens tickets into (ticket, entry) pairs. It drops entries with no member
            // identifier, entries by system actors and entries outside the range, then groups by
            // member identifier ignoring case.
            var perMemberRows = tickets
                .Where(t => t.Times != null)
                .SelectMany(t => t.Times!.Select(time => (TicketId: t.Id, Time: time)))
                .Where(x =>
                {
                    string? id = x.Time.Member?.Identifier;
                    return !string.IsNullOrEmpty(id)
                        && !ServiceWatchActors.IsSystemActor(id)
                        && x.Time.TimeStart >= from
                        && x.Time.TimeStart <= to;
                })
                .GroupBy(x => x.Time.Member!.Identifier!, StringComparer.OrdinalIgnoreCase);

            return perMemberRows
                .Select(g =>
                {
                    int count = g.Count();
                    // Ticket ids are compared ignoring case, so the same ticket logged several
                    // times by one member counts once.
                    int distinct = g.Select(x => x.TicketId).Distinct(StringComparer.OrdinalIgnoreCase).Count();
                    // The member identifier is treated as a username; when no user matches,
                    // `UserId` stays null.
                    UserInfoInternal? user = _userController.GetUserByUsernameInternally(g.Key);
                    return new MemberTouchpointMetric
                    {
                        MemberIdentifier = g.Key,
                        MemberName = g.Select(x => x.Time.Member?.Name).FirstOrDefault(n => !string.IsNullOrEmpty(n)),
                        UserId = user?.Id,
                        TouchPoints = count,
                        DistinctTickets = distinct,
                        AvgTouchpoints = distinct == 0 ? 0 : Math.Round((double)count / distinct, 1)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Builds the old-ticket summary. `totalTickets` and `exceededTickets` feed both the
        /// company counts and the per-technician split. The backlog count comes from a separate
        /// query whose duration is written to the task log.
        /// </summary>
        public async Task<OldTicketMetrics> GetOldTicketMetricsAsync(DateTimeOffset from, DateTimeOffset to, int oldTicketAgeDays, CancellationToken cancellationToken = default)
        {
            if (!_index.IsConfigured())
            {
                return new OldTicketMetrics();
            }

            (var totalTickets, var exceededTickets) = await GetOldTicketCandidatesAsync(from, to, oldTicketAgeDays, null, cancellationToken);

            // Times only the backlog query, not the candidate lookup above it.
            Stopwatch stopwatch = Stopwatch.StartNew();
            int backlogCount = await GetOldTicketBacklogCountAsync(oldTicketAgeDays, cancellationToken);
            _taskManager.Write($"GetOldTicketBacklogCountAsync took {stopwatch.ElapsedMilliseconds}ms.");

            return new OldTicketMetrics
            {
                CurrentOpenOlderThanN = totalTickets.Count,
                CrossedThresholdInRange = exceededTickets.Count,
                BacklogOpenOlderThanN = backlogCount,
                CurrentByAssignedTech = AttributeByResources(totalTickets),
                CrossedByAssignedTech = AttributeByResources(exceededTickets)
            };
        }

        /// <summary>
        /// Counts, over transitions inside the range, tickets that hit a missed status, tickets
        /// whose follow-up transitions exceed `followUpThreshold`, and escalation transitions by
        /// actor.
        /// </summary>
        public async Task<StatusTransitionMetrics> GetStatusTransitionMetricsAsync(DateTimeOffset from, DateTimeOffset to, int followUpThreshold, CancellationToken cancellationToken = default)
        {
            if (!_index.IsConfigured())
            {
                return new StatusTransitionMetrics();
            }

            // Missing policy values reach `FromPolicy` as null.
            UserSettings? userSettings = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            ServiceWatchStatusConfig statusConfig = ServiceWatchStatusConfig.FromPolicy(
                userSettings?[UserSettings.CONNECT_WISE_POLICY_MISSED_APPOINTMENT_STATUSES],
                userSettings?[UserSettings.CONNECT_WISE_POLICY_FOLLOW_UP_STATUSES],
                userSettings?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES]);

            var tickets = await GetInRangeTransitionsAsync(from, to, null, cancellationToken);

            var missedTickets = new List<TicketIndexWithHistory>();
            var followUpsTickets = new List<TicketIndexWithHistory>();
            var escalationsByActor = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            int escalationsTotal = 0;

            // Each ticket comes with only its transitions dated inside `[from, to]`.
            foreach ((TicketIndexWithHistory t, List<ServiceWatchStatusTransition> transitions) in tickets)
            {
                foreach (ServiceWatchStatusTransition _ in transitions.Where(t => statusConfig.IsEscalationStatus(t.ToStatus)))
                {
                    // The company total counts every escalation. The per-actor dictionary skips
                    // blank and system actors, so its values can add up to less than
                    // `EscalationsCompanyTotal`.
                    escalationsTotal++;
                    string? actorId = _.MemberIdentifier;
                    if (!string.IsNullOrWhiteSpace(actorId) && !ServiceWatchActors.IsSystemActor(actorId))
                    {
                        // `GetValueOrDefault` gives 0 the first time an actor is seen, so that
                        // actor's count starts at 1.
                        escalationsByActor[actorId] = escalationsByActor.GetValueOrDefault(actorId) + 1;
                    }
                }

                // A ticket is counted once as missed, however many missed transitions it has.
                if (transitions.Any(t => statusConfig.IsMissedStatus(t.ToStatus)))
                {
                    missedTickets.Add(t);
                }

                int followUpCount = transitions.Count(t => statusConfig.IsFollowUpStatus(t.ToStatus));
                // The comparison is strict: with a threshold of 2, a ticket needs 3 follow-up
                // transitions to be counted.
                if (followUpCount > followUpThreshold)
                {
                    followUpsTickets.Add(t);
                }
            }

            // For escalations, `MemberName` repeats the identifier, and `UserId` comes from a
            // username lookup on that identifier.
            return new StatusTransitionMetrics
            {
                MissedCompanyTotal = missedTickets.Count,
                FollowUpsCompanyTotal = followUpsTickets.Count,
                EscalationsCompanyTotal = escalationsTotal,
                MissedByAssignedTech = AttributeByResources(missedTickets),
                FollowUpsByAssignedTech = AttributeByResources(followUpsTickets),
                EscalationsByActor = escalationsByActor
                    .Select(kv => new MemberCountMetric
                    {
                        MemberIdentifier = kv.Key,
                        MemberName = kv.Key,
                        UserId = _userController.GetUserByUsernameInternally(kv.Key)?.Id,
                        Count = kv.Value,
                    })
                    .ToList(),
            };
        }

        /// <summary>
        /// Loads tickets with history in range, parses their status transitions and keeps only the
        /// transitions dated inside `[from, to]`. Tickets left with no transitions are dropped. A
        /// non-blank `owner` also limits the result to tickets where `HasResource` matches that
        /// owner.
        /// </summary>
        private async Task<List<(TicketIndexWithHistory Ticket, List<ServiceWatchStatusTransition> Transitions)>> GetInRangeTransitionsAsync(DateTimeOffset from, DateTimeOffset to, string? owner, CancellationToken cancellationToken)
        {
            string[]? currentTicketBoards = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY)?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',');
            currentTicketBoards ??= Array.Empty<string>();

            string fromString = from.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string toString = to.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            // Bounds are inclusive (`ge` and `le`), matching the in-memory check on transition
            // dates below.
            string filter = ServiceWatchQueryHelper.GetServiceWatchConditions(currentTicketBoards, null) +
                $" and History/any(h: h/Date ge {fromString} and h/Date le {toString})";

            // `Status` and `UpdatedBy` are fetched together with `History` because the parser
            // needs them to build transitions.
            IReadOnlyList<TicketIndexWithHistory> tickets = await GetAllTickets<TicketIndexWithHistory>(
                filter,
                selectFields: new[] { nameof(TicketIndexWithHistory.Id),
                    nameof(TicketIndexWithHistory.Resources),
                    nameof(TicketIndexWithHistory.Status),
                    nameof(TicketIndexWithHistory.UpdatedBy),
                    nameof(TicketIndexWithHistory.History) },
                orderBy: "DateEntered asc",
                cancellationToken,
                pageSize: SlaQueryPageSize);

            var result = new List<(TicketIndexWithHistory, List<ServiceWatchStatusTransition>)>();
            foreach (TicketIndexWithHistory ticket in tickets)
            {
                // A blank or null owner turns off the resource filter.
                if (!string.IsNullOrWhiteSpace(owner) && !HasResource(ticket, owner))
                {
                    continue;
                }

                // The index filter only matches history entries in range, but a ticket's parsed
                // transitions can fall outside it, so the dates are filtered here again.
                List<ServiceWatchStatusTransition> transitions = ServiceWatchHistoryParser.GetStatusTransitions(
                    ticket.History!,
                    ticket.Status?.Name,
                    ticket.UpdatedBy)
                    .Where(t => t.Date >= from && t.Date <= to)
                    .ToList();

                if (transitions.Count > 0)
                {
                    result.Add((ticket, transitions));
                }
            }

            return result;
        }
    }
}
