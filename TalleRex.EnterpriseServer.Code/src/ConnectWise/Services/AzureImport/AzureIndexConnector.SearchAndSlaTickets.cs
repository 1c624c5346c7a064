/*
 * Queries an Azure AI Search ticket index in two ways: text searches (vector, hybrid or semantic)
 * that return scored hits limited to vectorized documents, and SLA reporting queries that return
 * ticket documents. For SLA queries, static helpers build OData filter strings from a date range,
 * board and status lists, company and owner. GetSlaTicketsAsync and GetClosedSlaTicketsAsync read
 * the board and status lists from stored ConnectWise policy settings, pass them to a filter
 * builder, set paging and selected fields, then run the search. BuildSlaResultAsync turns the
 * fetched tickets into display strings keyed by SLA score kind. When the index reports it is not
 * configured, both SLA queries return empty results without searching.
 */
using Azure;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;
using Azure.Search.Documents;
using Azure.Search.Documents.Models;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base;
using TalleRex.Base.Core;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Embeds the query text and runs a vector-only nearest-neighbour search over
        /// CoreInfoEmbedding. topNItems sets both the neighbour count and the page size, so at most
        /// topNItems hits come back. Only the five selected fields are filled in each returned
        /// document.
        /// </summary>
        public async Task<List<SearchResult<TicketIndex>>> SingleVectorSearch(string query, int topNItems)
        {
            var results = new List<SearchResult<TicketIndex>>();
            var queryEmbeddings = await _embeddingService.GenerateEmbeddings(query);
            var options = new SearchOptions
            {
                VectorSearch = new()
                {
                    Queries = { new VectorizedQuery(queryEmbeddings.ToArray()) { KNearestNeighborsCount = topNItems, Fields = { "CoreInfoEmbedding" } } }
                },
                Size = topNItems,
                Filter = @"IsDocumentVectorized eq true",
                Select = { "Id", "Summary", "InitialDescription", "Company", "DateEntered" },
            };

            // A null search text means no keyword scoring takes part, so ranking comes only from
            // vector similarity.
            Response<SearchResults<TicketIndex>> searchResult = await _index.GetClient().SearchAsync<TicketIndex>(null, options);
            await foreach (SearchResult<TicketIndex> item in searchResult.Value.GetResultsAsync())
            {
                results.Add(item);
            }
            return results;
        }

        /// <summary>
        /// Hybrid search: the same text drives keyword matching, the vector query and semantic
        /// reranking with extractive captions and answers. A NullReferenceException raised inside
        /// the try makes this return null instead of a list, so callers must check for null as well
        /// as for an empty list.
        /// </summary>
        public async Task<List<SearchResult<TicketIndex>>> SemanticHybridSearch(string query, int topNItems)
        {
            var results = new List<SearchResult<TicketIndex>>();

            try
            {
                var queryEmbeddings = await _embeddingService.GenerateEmbeddings(query);
                var options = new SearchOptions
                {
                    VectorSearch = new()
                    {
                        Queries = { new VectorizedQuery(queryEmbeddings.ToArray()) { KNearestNeighborsCount = topNItems, Fields = { "CoreInfoEmbedding" } } }
                    },
                    SemanticSearch = new()
                    {
                        SemanticConfigurationName = "Telrivan-Experimental",
                        QueryCaption = new(QueryCaptionType.Extractive),
                        QueryAnswer = new(QueryAnswerType.Extractive)
                    },
                    Filter = @"IsDocumentVectorized eq true",
                    QueryType = SearchQueryType.Semantic,
                    Size = topNItems,
                    Select = { "Id", "Summary", "InitialDescription", "Company", "DateEntered" },

                };

                // Passing the raw query here, alongside the embedding built from it, is what makes
                // the search hybrid rather than vector-only.
                Response<SearchResults<TicketIndex>> searchResult = await _index.GetClient().SearchAsync<TicketIndex>(query, options);
                await foreach (SearchResult<TicketIndex> item in searchResult.Value.GetResultsAsync())
                {
                    results.Add(item);
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }

            return results;
        }
        /// <summary>
        /// Keyword search with semantic reranking and no embeddings. The total count is requested,
        /// but only the hits are returned, so a caller cannot read the total from this method.
        /// </summary>
        public async Task<List<SearchResult<TicketIndex>>> SemanticSearch(string query, int topNItems)
        {
            var results = new List<SearchResult<TicketIndex>>();

            var options = new SearchOptions
            {
                IncludeTotalCount = true,
                QueryType = SearchQueryType.Semantic,
                SemanticSearch = new SemanticSearchOptions
                {
                    SemanticConfigurationName = "Telrivan-Experimental",
                    QueryCaption = new QueryCaption(QueryCaptionType.Extractive),
                    QueryAnswer = new QueryAnswer(QueryAnswerType.Extractive),
                },
                Filter = @"IsDocumentVectorized eq true",
                Size = topNItems,
                Select = { "Id", "Summary", "InitialDescription", "Company", "DateEntered" },
            };

            Response<SearchResults<TicketIndex>> searchResult = await _index.GetClient().SearchAsync<TicketIndex>(query, options);

            await foreach (SearchResult<TicketIndex> item in searchResult.Value.GetResultsAsync())
            {
                results.Add(item);
            }

            return results;
        }

        /// <summary>
        /// When ticketIds has entries, the result is only an OR of Id matches and every other
        /// argument is ignored, including the date range and the SLA base conditions. For ids 5 and
        /// 9 it has the form Id eq '…' or Id eq '…', with each id passed through
        /// AzureSearchFilter.Escape.
        /// </summary>
        private static string GetUserSlaConditions(
            DateTimeOffset? fromDate,
            DateTimeOffset? toDate,
            string[] boards,
            string[] closedStatuses,
            string? company = null,
            string? owner = null,
            IList<int>? ticketIds = null,
            bool includeClosedTickets = false,
            bool closedTicketsOnly = false)
        {
            if (ticketIds is not null && ticketIds.Any())
            {
                return string.Join(" or ", ticketIds.Select(id => $"Id eq '{AzureSearchFilter.Escape(id)}'")) ?? "";
            }

            // Base conditions: the ticket has an SLA score, is not a child ticket, is not merged
            // into a parent, and its SLA name differs from NoSlaName. Every later clause is
            // appended with "and".
            var filter = $"{nameof(TicketIndex.SlaScore)} ne null" +
                         $" and {nameof(TicketIndex.ParentTicketId)} eq null" +
                         $" and {nameof(TicketIndex.MergedParentTicket)}/{nameof(TicketIndex.MergedParentTicket.Id)} eq null" +
                         $" and Sla/Name ne '{AzureSearchFilter.Escape(NoSlaName)}'";

            if (fromDate.HasValue)
            {
                // Both bounds are inclusive and use DateEntered. FormatIndexDate converts them to
                // UTC first, so callers may pass any offset.
                filter += $" and {nameof(TicketIndex.DateEntered)} ge '{AzureSearchFilter.Escape(FormatIndexDate(fromDate.Value))}'";
            }

            if (toDate.HasValue)
            {
                filter += $" and {nameof(TicketIndex.DateEntered)} le '{AzureSearchFilter.Escape(FormatIndexDate(toDate.Value))}'";
            }

            // Blank entries are removed first, so an unset board setting adds no board restriction
            // at all instead of matching an empty name. The names are OR-ed inside parentheses so
            // they do not bind with the surrounding "and" clauses.
            var boardList = NonEmpty(boards);
            if (boardList.Count > 0)
            {
                var boardFilter = string.Join(" or ", boardList
                    .Select(s => $"Board/Name eq '{AzureSearchFilter.Escape(s)}'"));
                filter += $" and ({boardFilter})";
            }

            var statusList = NonEmpty(closedStatuses);
            if (statusList.Count > 0)
            {
                // There are three modes. With closedTicketsOnly, the status must be one of the
                // closed statuses, and this wins over includeClosedTickets. With neither flag, the
                // status must match none of them, so the "ne" terms are joined with "and". With
                // includeClosedTickets alone, no status clause is added. An empty status list adds
                // no clause in any mode.
                if (closedTicketsOnly)
                {
                    var statusFilter = string.Join(" or ", statusList
                        .Select(s => $"Status/Name eq '{AzureSearchFilter.Escape(s)}'"));
                    filter += $" and ({statusFilter})";
                }
                else if (!includeClosedTickets)
                {
                    var statusFilter = string.Join(" and ", statusList
                        .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s)}'"));
                    filter += $" and ({statusFilter})";
                }
            }

            if (!string.IsNullOrEmpty(company))
            {
                // Company is trimmed and must equal Company/Identifier exactly.
                filter += $" and Company/Identifier eq '{AzureSearchFilter.Escape(company.Trim())}'";
            }

            if (!string.IsNullOrEmpty(owner))
            {
                // search.in splits the owner string on ResourcesDelimiters and matches tickets
                // whose Resources field equals one of the resulting values.
                filter += $" and search.in({nameof(TicketIndex.Resources)}, '{AzureSearchFilter.Escape(owner.Trim())}', '{ResourcesDelimiters}')";
            }

            return filter;
        }

        /// <summary>
        /// A null array is treated as empty. Whitespace-only entries are dropped and the rest are
        /// trimmed. For example, " A, ,B" split on commas gives " A", " " and "B", which become A
        /// and B.
        /// </summary>
        private static IList<string> NonEmpty(string[] values) =>
            (values ?? Array.Empty<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .ToList();

        /// <summary>
        /// Converts to UTC before formatting, so two instants compare correctly whatever their
        /// offsets. Fractions of a second are dropped.
        /// </summary>
        private static string FormatIndexDate(DateTimeOffset value) =>
            value.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses the same base conditions as GetUserSlaConditions, but the date range applies to
        /// ClosedDate, and statuses are always a required OR match. It has no ticket-id, owner or
        /// closed-flag options. An empty status list adds no status clause.
        /// </summary>
        private static string GetClosedTicketsConditions(
            DateTimeOffset? fromDate,
            DateTimeOffset? toDate,
            string[] boards,
            string[] statuses,
            string? company = null)
        {
            var filter = $"{nameof(TicketIndex.SlaScore)} ne null" +
                         $" and {nameof(TicketIndex.ParentTicketId)} eq null" +
                         $" and {nameof(TicketIndex.MergedParentTicket)}/{nameof(TicketIndex.MergedParentTicket.Id)} eq null" +
                         $" and Sla/Name ne '{AzureSearchFilter.Escape(NoSlaName)}'";

            if (fromDate.HasValue)
            {
                filter += $" and {nameof(TicketIndex.ClosedDate)} ge '{AzureSearchFilter.Escape(FormatIndexDate(fromDate.Value))}'";
            }

            if (toDate.HasValue)
            {
                filter += $" and {nameof(TicketIndex.ClosedDate)} le '{AzureSearchFilter.Escape(FormatIndexDate(toDate.Value))}'";
            }

            var boardList = NonEmpty(boards);
            if (boardList.Count > 0)
            {
                var boardFilter = string.Join(" or ", boardList
                    .Select(s => $"Board/Name eq '{AzureSearchFilter.Escape(s)}'"));
                filter += $" and ({boardFilter})";
            }

            var statusList = NonEmpty(statuses);
            if (statusList.Count > 0)
            {
                var statusFilter = string.Join(" or ", statusList
                    .Select(s => $"Status/Name eq '{AzureSearchFilter.Escape(s)}'"));
                filter += $" and ({statusFilter})";
            }

            if (!string.IsNullOrEmpty(company))
            {
                filter += $" and Company/Identifier eq '{AzureSearchFilter.Escape(company.Trim())}'";
            }

            return filter;
        }

        /// <summary>
        /// Returns closed SLA tickets with only the six fields the closed-ticket metrics read. It
        /// uses the page size SlaQueryPageSize and leaves fetching to GetTickets.
        /// </summary>
        private async Task<List<TicketIndex>> GetClosedSlaTicketsAsync(DateTimeOffset startDate, DateTimeOffset? endDate, string? company = null, CancellationToken cancellationToken = default)
        {
            if (!_index.IsConfigured())
            {
                return new List<TicketIndex>();
            }

            // Settings are read for the fixed user id 1 in both arguments, not for the current
            // user as in GetSlaTicketsAsync. A missing setting becomes an empty string, which
            // splits to a single empty entry that NonEmpty discards.
            var userSettings = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var boards = userSettings[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD] ?? string.Empty;
            var closedStatuses = userSettings[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES] ?? string.Empty;

            var options = new SearchOptions
            {
                IncludeTotalCount = true,
                Filter = GetClosedTicketsConditions(
                    startDate,
                    endDate,
                    boards.Split(','),
                    closedStatuses.Split(','),
                    company),
                Size = SlaQueryPageSize,
                Select = { nameof(TicketIndex.Times), nameof(TicketIndex.ContactEmailAddress), nameof(TicketIndex.Company), nameof(TicketIndex.ClosedDate), nameof(TicketIndex.DateEntered), nameof(TicketIndex.Status) },
            };

            // "*" matches every document, so the filter alone decides which tickets are returned.
            return await GetTickets<TicketIndex>("*", _index.GetClient(), options, cancellationToken);
        }

        /// <summary>
        /// Returns the tickets together with a total count. Without ticket ids, the count is the
        /// index's count of all matches, and the list holds only the requested page. An
        /// unconfigured index gives an empty list and a count of 0.
        /// </summary>
        private async Task<(List<TicketIndex> tickets, long? totalItemsCount)> GetSlaTicketsAsync(
            DateTimeOffset? startDate,
            DateTimeOffset? endDate,
            string? company = null,
            string? owner = null,
            IList<string>? fields = null,
            int? page = null,
            int? pageSize = null,
            IList<int>? ticketIds = null,
            bool includeClosedTickets = false,
            bool closedTicketsOnly = false,
            CancellationToken cancellationToken = default)
        {
            if (!_index.IsConfigured())
            {
                return ([], 0);
            }

            // Board and closed-status lists come from the current user's own policy settings.
            var userSettings = _userController.GetUserSettings(_securityContext.User.UserId, _securityContext.User.UserId, UserSettings.CONNECT_WISE_POLICY);
            var boards = userSettings[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD] ?? string.Empty;
            var closedStatuses = userSettings[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES] ?? string.Empty;

            var options = new SearchOptions
            {
                IncludeTotalCount = true,
                Filter = GetUserSlaConditions(
                    startDate,
                    endDate,
                    boards.Split(','),
                    closedStatuses.Split(','),
                    company,
                    owner,
                    ticketIds,
                    includeClosedTickets,
                    closedTicketsOnly)
            };

            if (pageSize is not null)
            {
                options.Size = pageSize;
            }

            if (page is not null)
            {
                // Pages are 1-based, so skip is (page - 1) * pageSize. Page 3 with size 20 skips
                // 40 documents, and page 1 skips none. Without a page size, skip is page minus one
                // documents.
                int skip = (int)page - 1;
                if (skip > 0 && pageSize is not null)
                {
                    skip *= (int)pageSize;
                }

                options.Skip = skip;
            }

            // In the ticket-id path, the caller's fields (or CoreInfo, DateEntered and ClosedDate
            // by default) are selected. DateEntered, ClosedDate and Company are then added in
            // every case, so those three are always present.
            if (ticketIds is not null && ticketIds.Any())
            {
                foreach (string field in fields ?? new List<string> { nameof(TicketIndex.CoreInfo), nameof(TicketIndex.DateEntered), nameof(TicketIndex.ClosedDate) })
                {
                    options.Select.Add(field);
                }

                options.Select.Add(nameof(TicketIndex.DateEntered));
                options.Select.Add(nameof(TicketIndex.ClosedDate));
                options.Select.Add(nameof(TicketIndex.Company));

                var selectedTickets = await GetTickets<TicketIndex>("*", _index.GetClient(), options, cancellationToken);
                // The count returned here is the number of tickets fetched, not a total reported
                // by the index.
                return (selectedTickets, selectedTickets.Count);
            }
            else
            {
                // A caller-supplied field list replaces the default selection entirely, so any
                // field it leaves out is unset on the returned documents.
                if (fields is not null)
                {
                    foreach (string field in fields)
                    {
                        options.Select.Add(field);
                    }
                }
                else
                {
                    options.Select.Add(nameof(TicketIndex.Id));
                    options.Select.Add(nameof(TicketIndex.SlaScore));
                    options.Select.Add(nameof(TicketIndex.SlaScoreRespond));
                    options.Select.Add(nameof(TicketIndex.SlaScorePlan));
                    options.Select.Add(nameof(TicketIndex.SlaScoreResolved));
                    options.Select.Add(nameof(TicketIndex.SlaScoreKey));
                    options.Select.Add(nameof(TicketIndex.DateEntered));
                    options.Select.Add(nameof(TicketIndex.Summary));
                    options.Select.Add(nameof(TicketIndex.InitialDescription));
                    options.Select.Add(nameof(TicketIndex.DateResolved));
                    options.Select.Add(nameof(TicketIndex.ResolveMinutes));
                    options.Select.Add(nameof(TicketIndex.ClosedDate));
                    options.Select.Add(nameof(TicketIndex.Board));
                    options.Select.Add(nameof(TicketIndex.Status));
                    options.Select.Add(nameof(TicketIndex.Company));
                    options.Select.Add(nameof(TicketIndex.Priority));
                    options.Select.Add(nameof(TicketIndex.ContactEmailAddress));
                    options.Select.Add(nameof(TicketIndex.ContactPhoneNumber));
                    options.Select.Add(nameof(TicketIndex.ContactName));
                    options.Select.Add(nameof(TicketIndex.Times));
                }

                // A null search text with the filter gives filter-only matching. IncludeTotalCount
                // makes TotalCount the number of all matches, regardless of Skip and Size.
                Response<SearchResults<TicketIndex>> searchResult = await _index.GetClient().SearchAsync<TicketIndex>(null, options, cancellationToken);
                long? totalCount = searchResult.Value.TotalCount;
                List<TicketIndex> tickets = await CollectAllAsync(searchResult.Value, cancellationToken);
                return (tickets, totalCount);
            }
        }

        /// <summary>
        /// Reads every page the result enumerator yields and keeps only the documents, dropping
        /// scores. Cancellation is checked as each page is awaited.
        /// </summary>
        private static async Task<List<TicketIndex>> CollectAllAsync(SearchResults<TicketIndex> searchResults, CancellationToken cancellationToken)
        {
            var tickets = new List<TicketIndex>();

            await foreach (var page in searchResults.GetResultsAsync().AsPages().WithCancellation(cancellationToken))
            {
                tickets.AddRange(page.Values.Select(x => x.Document));
            }

            return tickets;
        }

        /// <summary>
        /// Produces display strings formatted with the "en" culture, so decimals use a period. The
        /// utilization rate comes from CalculateAverageUtilizationRateAsync for the same dates and
        /// owner, not from the tickets. Compliance is rounded to one decimal and gets a percent
        /// sign; for example, 92.46 becomes "92.5%".
        /// </summary>
        private async Task<IDictionary<ConnectWiseApiSlaScores, string>> BuildSlaResultAsync(List<TicketIndex> tickets, DateTimeOffset dateFrom, DateTimeOffset? dateTo = null, string? owner = null)
        {
            var culture = new CultureInfo("en");
            var averageSedBackRate = await CalculateAverageUtilizationRateAsync(dateFrom, dateTo, owner);

            // Lag starts as "0h 0m" and keeps that value when no ticket has any time entries.
            var result = new Dictionary<ConnectWiseApiSlaScores, string>
            {
                { ConnectWiseApiSlaScores.Lag, "0h 0m" },
                { ConnectWiseApiSlaScores.UtilizationRate, averageSedBackRate },
                { ConnectWiseApiSlaScores.Compliance, Math.Round(CalculationHelper.CalculateSlaCompliancePercentage(tickets), 1).ToString(culture) + "%" },
                { ConnectWiseApiSlaScores.Responded, CalculationHelper.CalculateSlaScore(tickets, x => x.SlaScoreRespond).ToString(culture) ?? "" },
                { ConnectWiseApiSlaScores.RespPlan, CalculationHelper.CalculateSlaScore(tickets, x => x.SlaScorePlan).ToString(culture) ?? "" },
                { ConnectWiseApiSlaScores.Resolved, CalculationHelper.CalculateSlaScore(tickets, x => x.SlaScoreResolved).ToString(culture) ?? "" },
            };

            // Each time entry gives the absolute distance, in ticks, between its DateEntered and
            // TimeEnd. Entries from all tickets are pooled, so a ticket with more entries weighs
            // more in the average.
            var slaDifferences = tickets.SelectMany(x => x.Times)
                .Select(time => Math.Abs((time.DateEntered - time.TimeEnd).Ticks))
                .ToList();

            if (slaDifferences.Any())
            {
                // Integer division truncates the mean to whole ticks. For entries of 1h and 2h30m
                // the mean is 1h45m, shown as "1h 45m". Whole days fold into the hour figure, so
                // 26h30m shows as "26h 30m".
                var average = slaDifferences.Sum() / slaDifferences.Count;
                var ts = new TimeSpan(average);
                result[ConnectWiseApiSlaScores.Lag] = $"{(int)ts.TotalHours}h {ts.Minutes}m";
            }

            return result;
        }
    }
}
