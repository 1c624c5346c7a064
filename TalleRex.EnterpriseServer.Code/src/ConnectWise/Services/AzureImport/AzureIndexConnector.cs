using Azure.Search.Documents;
using Azure.Search.Documents.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TicketIndexBase = TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.TicketIndex;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    /// <summary>
    /// Azure Index Connector
    /// </summary>
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Azure Index Client
        /// </summary>
        private readonly IAzureIndexClient _index;

        /// <summary>
        /// Controller to use to get user info
        /// </summary>
        private readonly IUserController _userController;

        /// <summary>
        /// Embedding service
        /// </summary>
        private readonly IEmbeddingService _embeddingService;

        /// <summary>
        /// Service to hold what tasks are currently being run
        /// </summary>
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Controller to get users time entries in range
        /// </summary>
        private readonly ITimeEntryService _timeEntryService;

        /// <summary>
        /// ConnectWiseController
        /// </summary>
        private readonly IConnectWiseController _connectWiseController;

        /// <summary>
        /// Maximum number of retries for transient indexing failures.
        /// </summary>
        private const int MaxIndexingRetries = 3;

        /// <summary>
        /// Name of the SLA shown when a ticket has no SLA.
        /// </summary>
        private const string NoSlaName = "No SLA";

        /// <summary>
        /// Delimiter between resource names on a ticket
        /// </summary>
        private const string ResourcesDelimiters = ", ";
        private const int SlaQueryPageSize = 1000;

        private const int MaxTicketDrainSkip = 100000;

        /// <summary>
        /// Is used to get tickets from Azure Index
        /// </summary>
        public AzureIndexConnector(
            IAzureIndexClient index, 
            IUserController userController,
            IEmbeddingService embeddingService,
            ITaskManager taskManager,
            ITimeEntryService timeEntryService,
            IConnectWiseController connectWiseController,
            Common.SecurityContext securityContext
        ) {
            _index = index;
            _userController = userController;
            _embeddingService = embeddingService;
            _taskManager = taskManager;
            _timeEntryService = timeEntryService;
            _connectWiseController = connectWiseController;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Gets ticket from Azure Index
        /// </summary>
        /// <typeparam name="T">Ticket object</typeparam>
        /// <param name="id">ID of the ticket</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public async Task<T> GetTicket<T>(string id, CancellationToken cancellationToken)
        {
            // Size 1 with SingleOrDefault gives the default value when the ID is absent. Because
            // at most one document comes back, SingleOrDefault cannot throw here.
            var searchOptions = new SearchOptions()
            {
                Filter = $"Id eq '{AzureSearchFilter.Escape(id)}'",
                Size = 1
            };

            var results = await GetTickets<T>("*", _index.GetClient(), searchOptions, cancellationToken);
            return results.SingleOrDefault();
        }

        /// <summary>
        /// Gets ticket from Alt Azure Index
        /// </summary>
        /// <typeparam name="T">Ticket object</typeparam>
        /// <param name="id">ID of the ticket</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public async Task<T> GetAltTicket<T>(string id, CancellationToken cancellationToken)
        {
            // This is the same lookup as GetTicket, but it runs against the alternate client.
            var searchOptions = new SearchOptions()
            {
                Filter = $"Id eq '{AzureSearchFilter.Escape(id)}'",
                Size = 1
            };

            var results = await GetTickets<T>("*", _index.GetAltClient(), searchOptions, cancellationToken);
            return results.SingleOrDefault();
        }

        /// <summary>
        /// Gets opened ticket ids and last updated dates from Azure Index
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of <see cref="TicketLastUpdate"/></returns>
        public async Task<List<TicketLastUpdate>> GetOpenedTicketIds(CancellationToken cancellationToken, string startDate = null)
        {
            var searchOptions = new SearchOptions
            {
                Select =
                {
                    nameof(TicketIndexBase.Id),
                    nameof(TicketIndexBase.LastUpdated)
                },
                Filter = $"ClosedFlag eq false{(!string.IsNullOrEmpty(startDate) ? $" and {nameof(TicketIndexBase.LastUpdated)} ge '{AzureSearchFilter.Escape(startDate)}'" : "")}"
            };

            // GetTickets walks every page, so this returns all open tickets rather than only the
            // service's default first page.
            return (await GetTickets<TicketLastUpdate>("*", _index.GetClient(), searchOptions, cancellationToken)).ToList();
        }

        /// <summary>
        /// Gets opened ticket from Azure Index
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of <see cref="TicketIndex"/></returns>
        public async Task<List<TicketIndex>> GetOpenedTicketsAsync(int userId, CancellationToken cancellationToken)
        {
            // Zero is rejected before any lookup. A user without a company identifier is also
            // rejected, because the filter would otherwise match no company or the wrong one.
            if (userId == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userId));
            }

            var user = _userController.GetUser(userId);
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            if (string.IsNullOrEmpty(user.ConnectWiseCompanyId))
            {
                throw new ArgumentNullException(nameof(user.ConnectWiseCompanyId));
            }
            // The policy is read with fixed tenant and environment values of 1, not the requesting
            // user's settings, so every user gets the same status and board filter.
            var userSettings = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            // Apply ticket status policy: only include tickets whose status is not blacklisted
            var closedStatuses = userSettings[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];
            var monitoredBoards = userSettings[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD];

            // The company identifier is trimmed and escaped so that spaces or quotes stored on the
            // user record cannot break the OData filter.
            var filter = $"ClosedFlag eq false and Company/Identifier eq '{AzureSearchFilter.Escape(user.ConnectWiseCompanyId.Trim())}'";
            if (!string.IsNullOrEmpty(closedStatuses))
            {
                // Each configured status becomes its own 'ne' clause joined with 'and', so a
                // ticket is excluded if it matches any listed status. For example, "Closed,
                // Resolved" gives Status/Name ne 'Closed' and Status/Name ne 'Resolved'.
                var excludedStatusNames = closedStatuses.Split(',')
                    .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s.Trim())}'");
                filter += $" and {string.Join(" and ", excludedStatusNames)}";
            }

            if (!string.IsNullOrEmpty(monitoredBoards))
            {
                // Board names are joined with 'or' inside parentheses so the whole group binds as
                // one condition under the surrounding 'and' clauses. An empty setting puts no
                // limit on boards.
                var boardNames = monitoredBoards.Split(',')
                    .Select(s => $"Board/Name eq '{AzureSearchFilter.Escape(s.Trim())}'");
                filter += $" and ({string.Join(" or ", boardNames)})";
            }

            var searchOptions = new SearchOptions
            {
                Filter = $"({filter})",
                Select =
                {
                    nameof(TicketIndexBase.Id),
                    nameof(TicketIndexBase.Summary),
                    nameof(TicketIndexBase.Times),
                    nameof(TicketIndexBase.Owner)
                }
            };

            // This reads only the first page the service returns and does not follow further
            // pages. A company with many open tickets may therefore get a partial list, unlike
            // GetTickets, which walks every page.
            var result = (await _index.GetClient().SearchAsync<TicketIndex>("*", searchOptions, cancellationToken)).Value;
            return result.GetResults().Select(x => x.Document).ToList();
        }

        /// <summary>
        /// Gets count of tickets in index
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Count of tickets</returns>
        // Check the document count in the index
        public async Task<long> GetAzureIndexTicketsCount(CancellationToken cancellationToken)
        {
            // Returns the count of every document in the index, including closed tickets.
            return await _index.GetClient().GetDocumentCountAsync(cancellationToken);
        }

        /// <summary>
        /// Gets ticket counts by clients
        /// </summary>
        /// <param name="size">Size of the list</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public async Task<Dictionary<string, long>> GetAzureIndexTicketCountsByClients(int size, CancellationToken cancellationToken)
        {
            var userSettings = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            // Apply ticket status policy: only include tickets whose status is not blacklisted
            var closedStatuses = userSettings[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];
            var monitoredBoards = userSettings[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD];

            var filter = "ClosedFlag eq false";
            if (!string.IsNullOrEmpty(closedStatuses))
            {
                var excludedStatusNames = closedStatuses.Split(',')
                    .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s.Trim())}'");
                filter += $" and {string.Join(" and ", excludedStatusNames)}";
            }

            if (!string.IsNullOrEmpty(monitoredBoards))
            {
                var boardNames = monitoredBoards.Split(',')
                    .Select(s => $"Board/Name eq '{AzureSearchFilter.Escape(s.Trim())}'");
                filter += $" and ({string.Join(" or ", boardNames)})";
            }

            // The facet asks for up to 10000 company names, so companies beyond that are missing
            // from the counts before size is applied.
            SearchOptions searchOptions = new SearchOptions()
            {
                Filter = $"({filter})",
                Facets = { $"{nameof(TicketIndexBase.Company)}/{nameof(TicketIndexBase.Company.Name)},count:10000,sort:count" }
            };

            // Execute the search and gets the counts of tickets by client.
            var facets = (await _index.GetClient().SearchAsync<TicketIndex>("*", searchOptions, cancellationToken)).Value.Facets[$"{nameof(TicketIndexBase.Company)}/{nameof(TicketIndexBase.Company.Name)}"];
            // Facet counts are sorted by count in descending order and then cut to size, so size 5
            // keeps the five clients with the most open tickets. Building the dictionary with
            // ToDictionary throws if two facet values give the same string, and a missing count
            // becomes 0.
            return facets.ToDictionary(facet => facet.Value.ToString(), facet => facet.Count ?? default).OrderByDescending(pair => pair.Value).Take(size)
                                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Create or Update tickets to Azure Index
        /// </summary>
        /// <param name="tickets">List of tickets</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of new ticket IDs created as searchable documents</returns>
        public async Task<List<string>> AddOrUpdateTickets<T>(ICollection<T> tickets, CancellationToken cancellationToken) where T : class
        {
            var ticketList = tickets.ToList();
            var newTicketIds = new List<string>();

            // Enforce the index's complex collection limits on every ticket before indexing
            foreach (var t in ticketList.OfType<TicketIndex>())
            {
                // The limiter runs on every ticket before any batch is sent, so each document that
                // is indexed is already trimmed. Only items of type TicketIndex are checked, and
                // other T values pass through unchanged.
                TicketIndexCollectionLimiter.EnforceComplexCollectionLimit(t, _taskManager);
            }

            // Process tickets in batches of 10
            for (int i = 0; i < ticketList.Count; i += 10)
            {
                // Batches hold at most ten tickets. For example, 25 tickets go out as 10, 10 and
                // 5, taking three index calls and two delays.
                var batch = ticketList.Skip(i).Take(10).ToList();

                var client = _index.GetClient();
                // The retry waits 2^retry seconds, so with MaxIndexingRetries at 3 the waits grow
                // as 2, 4 and 8 seconds if retry counts from 1. The pending documents go out again
                // with MergeOrUpload, so resending a ticket that already landed updates it rather
                // than duplicating it.
                var results = await SearchIndexingRetry.IndexAsync(
                    batch,
                    pending => client.IndexDocumentsAsync(
                        IndexDocumentsBatch.Create(pending.Select(IndexDocumentsAction.MergeOrUpload).ToArray()),
                        null,
                        cancellationToken),
                    MaxIndexingRetries,
                    retry => TimeSpan.FromSeconds(Math.Pow(2, retry)),
                    message => _taskManager.Write(message),
                    cancellationToken);

                // Process the results
                if (results != null)
                {
                    // Log results and mark new ticket IDs
                    foreach (var ticket in results)
                    {
                        // A failed item is logged and skipped. The batch and the loop carry on, so
                        // the caller never sees an exception for a single bad ticket.
                        if (ticket.Succeeded)
                        {
                            _taskManager.Write($"Success on updating ticket {ticket.Key}, status: {ticket.Status}, details: {ticket.ErrorMessage}");

                            // Mark new tickets
                            if (ticket.Status == 201)
                            {
                                newTicketIds.Add(ticket.Key);
                            }
                        }
                        else
                        {
                            _taskManager.WriteError($"Error on updating ticket {ticket.Key}, status: {ticket.Status}, details: {ticket.ErrorMessage}");
                        }
                    }
                }
                else
                {
                    // A null result means the whole batch gave no per-item outcome. None of its
                    // tickets are counted as new, and processing moves on to the next batch.
                    _taskManager.WriteError("Result doesn't have Value");
                }

                // Waits one second between batches but not after the last one, so a final partial
                // batch returns without the extra delay. Cancelling the token during the wait
                // throws and drops the IDs gathered so far.
                if (i + 10 < ticketList.Count)
                {
                    // Add a delay after each batch
                    await Task.Delay(1000, cancellationToken);
                }
            }

            return newTicketIds;
        }

        /// <summary>
        /// Gets count of tickets which are vectorized in index
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Count of tickets</returns>
        // Check the document count in the index
        public async Task<long> GetLatestVectorizedTicketsCount(CancellationToken cancellationToken)
        {
            // Size 0 with IncludeTotalCount returns only the count and no documents.
            SearchOptions searchOptions = new()
            {
                IncludeTotalCount = true,
                Filter = $"{nameof(TicketIndex.IsDocumentVectorized)} eq true",
                Size = 0
            };

            var documentCount = (await _index.GetClient().SearchAsync<TicketIndex>(searchOptions, cancellationToken)).Value;
            // A missing total count is reported as 0.
            return documentCount.TotalCount ?? default;
        }

        /// <summary>
        /// Finds is document already exist
        /// </summary>
        /// <param name="id">Ticket Id</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public async Task<bool> TicketExists(string id, CancellationToken cancellationToken)
        {
            var searchOptions = new SearchOptions
            {
                IncludeTotalCount = true,
                Filter = $"{nameof(TicketIndexBase.Id)} eq '{AzureSearchFilter.Escape(id)}'",
                Size = 0
            };

            var result = await _index.GetClient().SearchAsync<TicketIndex>(searchOptions, cancellationToken);
            // A TotalCount of exactly 1 means the ticket exists. Both zero and a missing count
            // give false.
            var count = result.Value.TotalCount;
            return count == 1;
        }

        /// <summary>
        /// Gets all SLA ticket data from the Azure Search index.
        /// </summary>
        public async Task<IEnumerable<TicketIndex>> GetSlaTicketsDataAsync(
            DateTimeOffset? dateFrom = default,
            DateTimeOffset? dateTo = default,
            string? owner = null,
            bool includeClosedTickets = false,
            CancellationToken cancellationToken = default
        )
        {
            // A missing dateFrom falls back to GetStartDate, while a missing dateTo is passed on
            // as null.
            var (tickets, _) = await GetSlaTicketsAsync(dateFrom ?? GetStartDate(), dateTo, owner: owner, includeClosedTickets: includeClosedTickets, cancellationToken: cancellationToken);
            return tickets;
        }

        /// <summary>
        /// Gets paginated SLA ticket data from the Azure Search index.
        /// </summary>
        public async Task<(IEnumerable<TicketIndex> tickets, long? totalCount)> GetSlaTicketDetailsAsync(
            int page,
            int pageSize,
            string owner,
            string type,
            IList<int>? ticketIds = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            CancellationToken cancellationToken = default
        )
        {
            // When type is set, the owner filter is dropped. Closed tickets are always left out,
            // and a missing start date falls back to GetStartDate.
            var (tickets, count) = await GetSlaTicketsAsync(
                dateFrom ?? GetStartDate(),
                dateTo ?? null,
                owner: string.IsNullOrEmpty(type) ? owner : null,
                fields: GetSlaTicketFields(),
                page: page,
                pageSize: pageSize,
                ticketIds: ticketIds,
                includeClosedTickets: false,
                cancellationToken: cancellationToken
            );
            return (tickets, count);
        }

        /// <summary>
        /// Gets SLA values for the current month.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesAsync(CancellationToken cancellationToken = default)
        {
            var startDate = GetStartDate();
            // Both the query and the SLA result share the same start date value, so the two cannot
            // disagree if time passes between calls.
            var (tickets, _) = await GetSlaTicketsAsync(startDate, null, cancellationToken: cancellationToken);
            return await BuildSlaResultAsync(tickets, startDate);
        }

        /// <summary>
        /// Gets SLA values for the current month filtered by user.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByUserIdAsync(string owner, CancellationToken cancellationToken)
        {
            var startDate = GetStartDate();
            var (tickets, _) = await GetSlaTicketsAsync(startDate, null, owner: owner, cancellationToken: cancellationToken);
            return await BuildSlaResultAsync(tickets, startDate, owner: owner);
        }

        /// <summary>
        /// Gets SLA values filtered by company and date range.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByDateRangeAsync(
            string companyId,
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            bool includeClosedTickets = false,
            CancellationToken cancellationToken = default
        )
        {
            var (tickets, _) = await GetSlaTicketsAsync(startDate, endDate, company: companyId, includeClosedTickets: includeClosedTickets, cancellationToken: cancellationToken);
            return await BuildSlaResultAsync(tickets, startDate, endDate);
        }

        /// <summary>
        /// Gets count of closed tickets by company within date range.
        /// </summary>
        public async Task<int> GetClosedTicketsCountByDateRangeAsync(
            string companyId,
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            CancellationToken cancellationToken
        )
        {
            // The result is the number of closed SLA tickets the helper returns for this company
            // and date range.
            var tickets = await GetClosedSlaTicketsAsync(startDate, endDate, companyId, cancellationToken);
            return tickets.Count;
        }

        /// <summary>
        /// Gets latest tickets from Azure index
        /// </summary>
        /// <param name="lastNItems">Amount of tickets to return</param>
        /// <returns>List of tickets</returns>
        public async Task<List<TicketIndex>> GetLatestTickets(int lastNItems, CancellationToken cancellationToken)
        {
            // Size comes straight from lastNItems, and the newest open tickets by DateEntered come
            // first.
            var searchOptions = new SearchOptions
            {
                Filter = $"{nameof(TicketIndex.ClosedFlag)} eq false",
                OrderBy = { $"{nameof(TicketIndexBase.DateEntered)} desc" },
                Size = lastNItems,
                Select = { "*" }
            };

            var searchResult = await _index.GetClient().SearchAsync<TicketIndex>("*", searchOptions, cancellationToken);
            var result = searchResult.Value.GetResults();

            return result.Select(result => result.Document).ToList();
        }

        /// <summary>
        /// Removes ticket by id from Azure Index
        /// </summary>
        /// <param name="ticketId">Ticket's ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public async Task RemoveTicket(string ticketId, CancellationToken cancellationToken)
        {
            // Deletes the document by its Id key. The caller gets no report of whether a matching
            // document was there.
            await _index.GetClient().DeleteDocumentsAsync("Id", new List<string> { ticketId }, null, cancellationToken);
        }

        private async Task<List<T>> GetTickets<T>(string searchText, SearchClient searchClient, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            // GetResultsAsync().AsPages() fetches the following pages lazily, so the enumeration
            // honours the token while it continues loading results.
            var results = await searchClient.SearchAsync<T>(searchText, searchOptions, cancellationToken);
            var result = new List<T>();

            // Iterate through all pages of results
            await foreach (var page in results.Value.GetResultsAsync().AsPages().WithCancellation(cancellationToken))
            {
                // Add the current page's results to the total results
                result.AddRange(page.Values.Select(v => v.Document));
            }

            return result;
        }
    }
}
