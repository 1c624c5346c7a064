
/*
 * Counts and fetches ConnectWise tickets from an Azure AI Search index, with each query's OData
 * filter built from policy settings read through the user settings service. The settings supply a
 * comma-separated board list and a comma-separated list of status names that count as closed.
 * GetTotalIndexedTicketCount asks the index only for a match count. GetOpenTicketsSplitByAge pages
 * through all matches and splits them by age in memory. GetTicketsForUserSlaAsync returns either
 * one requested page or every matching page, and logs when the collected items fall short of the
 * reported total.
 */
using Azure;
using Azure.Search.Documents;
using Azure.Search.Documents.Models;

using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

using System.Collections.Concurrent;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    /// <summary>
    /// Azure AI Search connector for ConnectWise ticket indexing and querying.
    /// </summary>
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Gets the total number of tickets in the Azure search index.
        /// </summary>
        public async Task<int> GetTotalIndexedTicketCount(
            int oldTicketAgeDays = 31,
            CancellationToken cancellationToken = default)
        {
            // An unconfigured client yields 0 without any query, the same value an empty result
            // gives.
            if (!_client.IsConfigured())
                return 0;
            var userSettings = _userSettingsService.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            // A missing settings object or board entry gives an empty board array, which is still
            // handed to GetServiceWatchConditions.
            var boards = userSettings?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',') ?? [];
            // Statuses stay a raw string here and are split only when non-empty below.
            var closedTicketStatuses = userSettings?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];

            var filterDateTime = DateTimeOffset.UtcNow;
            // The cutoff is now minus oldTicketAgeDays; with the default 31, only tickets entered
            // 31 or more days ago pass the le condition.
            filterDateTime = filterDateTime.AddDays(-oldTicketAgeDays);
            // UtcNow has a zero offset, so the literal Z suffix is correct; invariant culture
            // keeps the digits and separators fixed.
            var filterDate = filterDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            // The count covers only open tickets on the configured boards entered at or before the
            // cutoff, not every document in the index.
            var filter = $"{ServiceWatchQueryHelper.GetServiceWatchConditions(boards)} and {nameof(TicketIndex.DateEntered)} le '{AzureSearchFilter.Escape(filterDate)}'" +
                         $" and ClosedFlag eq false";

            if (!string.IsNullOrEmpty(closedTicketStatuses))
            {
                // Settings of "Closed, Resolved" become Status/Name ne 'Closed' and Status/Name ne
                // 'Resolved'; Trim drops the space after each comma before escaping.
                var closingStatusesQuery = string.Join(" and ", closedTicketStatuses.Split(',')
                    .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s.Trim())}'"));
                filter = $"{filter} and {closingStatusesQuery}";
            }

            // Size 0 returns no documents, so the response carries only the total count requested
            // by IncludeTotalCount.
            var response = await _client.GetClient()
                .SearchAsync<TicketIndex>(new SearchOptions
                {
                    IncludeTotalCount = true,
                    Filter = filter,
                    Size = 0
                }, cancellationToken);

            // A missing TotalCount becomes 0.
            return (int)response.Value.TotalCount.GetValueOrDefault();
        }

        /// <summary>
        /// Fetches open tickets entered between <paramref name="from"/> and <paramref name="to"/>,
        /// partitioned by age: every ticket with a valid entry date goes into Tickets, and the subset
        /// entered more than <paramref name="oldTicketAgeDays"/> days ago goes into OldTickets.
        /// When an owner is given, both lists are limited to that owner.
        /// </summary>
        public async Task<(List<TicketIndex> Tickets, List<TicketIndex> OldTickets)> GetOpenTicketsSplitByAge(
            string owner,
            DateTimeOffset from,
            DateTimeOffset to,
            int oldTicketAgeDays = 31,
            CancellationToken cancellationToken = default)
        {
            var userSettings = _userSettingsService.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var boards = userSettings?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',') ?? [];
            var closedTicketStatuses = userSettings?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];

            var boardQuery = ServiceWatchQueryHelper.GetServiceWatchConditions(boards);

            // Capturing now once measures every ticket's age against the same instant.
            var now = DateTimeOffset.UtcNow;

            // The caller's from and to are converted to UTC first, so the literal Z is accurate
            // whatever offset they are passed with.
            var fromDate = from.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            var toDate = to.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

            // Both bounds are inclusive, so tickets entered exactly at from or to are kept.
            var filter = $"{boardQuery} and {nameof(TicketIndex.DateEntered)} ge '{AzureSearchFilter.Escape(fromDate)}' and {nameof(TicketIndex.DateEntered)} le '{AzureSearchFilter.Escape(toDate)}'" +
                         $" and ClosedFlag eq false";

            if (!string.IsNullOrEmpty(closedTicketStatuses))
            {
                var closingStatusesQuery = string.Join(" and ", closedTicketStatuses.Split(',')
                    .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s.Trim())}'"));
                filter = $"{filter} and {closingStatusesQuery}";
            }

            // Only Id, DateEntered and Resources are selected, so other properties on the returned
            // objects are not filled from the index; results come back oldest first in pages of
            // SlaQueryPageSize.
            var tickets = await GetAllTickets<TicketIndex>(
                filter,
                ["Id", nameof(TicketIndex.DateEntered), nameof(TicketIndex.Resources)],
                $"{nameof(TicketIndex.DateEntered)} asc",
                cancellationToken,
                SlaQueryPageSize);

            var recent = new List<TicketIndex>();
            var old = new List<TicketIndex>();

            foreach (var ticket in tickets)
            {
                // Tickets whose entry date does not parse are dropped from both lists.
                var entered = ParseIndexDate(ticket.DateEntered);
                if (!entered.HasValue)
                    continue;

                recent.Add(ticket);

                // The comparison is strict: with 31 days, a ticket entered 31.5 days ago is old,
                // one entered exactly 31 days ago is not. Every old ticket is also in the recent
                // list.
                if ((now - entered.Value).TotalDays > oldTicketAgeDays)
                    old.Add(ticket);
            }

            // The owner filter runs after the age split, on both lists; a null or whitespace owner
            // leaves them unfiltered.
            if (!string.IsNullOrWhiteSpace(owner))
            {
                recent = recent
                    .Where(x => MatchesOwner(x, owner))
                    .ToList();

                old = old
                    .Where(x => MatchesOwner(x, owner))
                    .ToList();
            }

            return (recent, old);
        }
        /// <summary>
        /// Fetches tickets for user SLA metrics from the Azure AI Search index.
        /// </summary>
        /// <param name="fields">
        /// Optional fields to select. When omitted, a default set of SLA fields is used.
        /// </param>
        /// <param name="page">Optional zero-based page number. Caller must pass pageSize too.</param>
        /// <param name="pageSize">Optional page size. When omitted, the full matching result set is returned.</param>
        public async Task<(List<TicketIndex> Items, long? TotalCount)> GetTicketsForUserSlaAsync(
            DateTimeOffset? startDate,
            DateTimeOffset? endDate,
            IList<string> fields = null,
            string company = null,
            string owner = null,
            IList<int> ticketIds = null,
            bool includeClosedTickets = false,
            bool closedTicketsOnly = false,
            int? page = null,
            int? pageSize = null,
            CancellationToken cancellationToken = default)
        {
            // An unconfigured client returns an empty list and a null total, not zero.
            if (!_client.IsConfigured())
                return ([], null);

            var userSettings = _userSettingsService.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var boards = userSettings?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',') ?? [];
            // Unlike the other methods, statuses are split here and passed as an array to
            // GetUserSlaConditions.
            var closedTicketStatuses = userSettings?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES]?.Split(',') ?? [];

            fields ??=
            [
                nameof(TicketIndex.SlaScore),
                nameof(TicketIndex.Resources),
                nameof(TicketIndex.Id),
                nameof(TicketIndex.DateEntered),
                nameof(TicketIndex.Times),
                nameof(TicketIndex.SlaScorePlan),
                nameof(TicketIndex.SlaScoreRespond),
                nameof(TicketIndex.SlaScoreResolved),
                nameof(TicketIndex.ContactEmailAddress),
                nameof(TicketIndex.Company),
                nameof(TicketIndex.Owner),
                nameof(TicketIndex.Resources),
                nameof(TicketIndex.Schedules),
                nameof(TicketIndex.Priority),
                nameof(TicketIndex.Summary),
                nameof(TicketIndex.Contact),
                nameof(TicketIndex.ResolveMinutes),
                nameof(TicketIndex.ResPlanMinutes),
                nameof(TicketIndex.RespondMinutes),
                nameof(TicketIndex.RespondedHours),
                nameof(TicketIndex.ResplanHours),
                nameof(TicketIndex.ResolutionHours),
                nameof(TicketIndex.Board),
                nameof(TicketIndex.Status),
                nameof(TicketIndex.ClosedFlag),
                nameof(TicketIndex.ParentTicketId),
                nameof(TicketIndex.RecordType)
            ];

            var options = new SearchOptions
            {
                IncludeTotalCount = true,
                Filter = GetUserSlaConditions(
                    startDate,
                    endDate,
                    boards,
                    closedTicketStatuses,
                    company,
                    owner,
                    ticketIds,
                    includeClosedTickets,
                    closedTicketsOnly)
            };
            // Newest tickets come first, which decides what a single page or a truncated set
            // contains.
            options.OrderBy.Add($"{nameof(TicketIndex.DateEntered)} desc");

            // The selected fields limit which properties are populated on the returned documents.
            options.Select.AddRange(fields);

            // Paging needs both values, with page at least 0 and pageSize above 0; page 2 with
            // pageSize 50 gives Skip 100 and Size 50. A page without a pageSize is ignored.
            var hasExplicitPage = page.HasValue && pageSize.HasValue && page >= 0 && pageSize > 0;
            var hasExplicitSize = pageSize.HasValue && pageSize.Value > 0;
            // Everything is collected only when no positive pageSize is given; a pageSize without
            // a valid page returns just the first pageSize items.
            var needsAllResults = !hasExplicitPage && !hasExplicitSize;

            if (hasExplicitPage)
            {
                options.Skip = page.Value * pageSize.Value;
                options.Size = pageSize;
            }
            else
            {
                // When all results are collected, SlaQueryPageSize sets how many documents each
                // request fetches.
                options.Size = hasExplicitSize ? pageSize : SlaQueryPageSize;
            }

            var response = await _client.GetClient()
                .SearchAsync<TicketIndex>(options, cancellationToken);

            // The total counts all filter matches regardless of Skip and Size, so in paged mode it
            // can exceed the returned items.
            var totalCount = response.Value.TotalCount;

            // Collect every page when the caller omitted paging.
            var items = needsAllResults
                ? await CollectAllAsync(response.Value, cancellationToken)
                : response.Value.GetResults().Select(x => x.Document).ToList();

            if (needsAllResults)
            {
                // A collected count below the reported total is logged as a warning together with
                // the filter; otherwise the match count is logged as information.
                if (totalCount.HasValue && items.Count < totalCount.Value)
                    _logger.WriteWarning(
                        $"SLA query returned {items.Count} of {totalCount} matching tickets " +
                        $"-- results are truncated and the SLA figures derived from them are not representative. " +
                        $"Filter: {options.Filter}");
                else
                    _logger.Write($"SLA query matched {items.Count} tickets. Filter: {options.Filter}");
            }

            // The total may be null when the response carries no count.
            return (items, totalCount);
        }
    }
}
