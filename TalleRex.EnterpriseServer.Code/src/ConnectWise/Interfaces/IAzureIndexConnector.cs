using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

/// <summary>
/// Defines methods for interacting with Azure Search index connectors.
/// </summary>
public interface IAzureIndexConnector
{
    /// <summary>
    /// Retrieves a ticket by its unique identifier from Azure.
    /// </summary>
    /// <typeparam name="T">The type of the ticket object.</typeparam>
    /// <param name="id">The unique identifier of the ticket to retrieve.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the ticket object.</returns>
    Task<T> GetTicket<T>(string id, CancellationToken cancellationToken);

    /// <summary>
    /// Retrieves a ticket by its unique identifier from Azure/TicketsAlt.
    /// </summary>
    /// <typeparam name="T">The type of the ticket object.</typeparam>
    /// <param name="id">The unique identifier of the ticket to retrieve.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the ticket object.</returns>
    Task<T> GetAltTicket<T>(string id, CancellationToken cancellationToken);

    /// <summary>
    /// Retrieves tickets from Azure indexes with the opened status.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="startDate">Tikets are retrieved from this date.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains opened tickets.</returns>
    Task<List<TicketLastUpdate>> GetOpenedTicketIds(CancellationToken cancellationToken, string startDate = null);

    /// <summary>
    /// Retrieves opened tickets from Azure search index.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains opened tickets.</returns>
    Task<List<Models.Ticket.TicketIndex>> GetOpenedTicketsAsync(int userId, CancellationToken cancellationToken);

    /// <summary>
    /// Adds or updates the specified tickets.
    /// </summary>
    /// <typeparam name="T">The type of the ticket object.</typeparam>
    /// <param name="tickets">A collection of tickets to add or update. Each ticket must have a unique identifier.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a list of ticket IDs of the
    /// added or updated tickets.
    /// </returns>
    Task<List<string>> AddOrUpdateTickets<T>(ICollection<T> tickets, CancellationToken cancellationToken) where T : class;

    /// <summary>
    /// Removes the specified ticket from Azure indexes.
    /// </summary>
    /// <param name="ticketId">Ticket unique identifier.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Awaitable task.</returns>
    Task RemoveTicket(string ticketId, CancellationToken cancellationToken);

    /// <summary>
    /// Gets a total count of tickets in an Azure Search index.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A total ticket count in an Azure Search index.</returns>
    Task<long> GetAzureIndexTicketsCount(CancellationToken cancellationToken);

    /// <summary>
    /// Gets the last date of tickets in the Azure Search index.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>The date of the last ticket from the index.</returns>
    Task<DateTime> TryGetLastIndexedTicketLastUpdatedUtcAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Retrieves ticket counts per company from the Azure index.
    /// </summary>
    /// <param name="size">The number of companies to return in the result.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A dictionary of companies with the corresponding ticket counts from Azure index.</returns>
    Task<Dictionary<string, long>> GetAzureIndexTicketCountsByClients(int size, CancellationToken cancellationToken);

    /// <summary>
    /// Retrieves the latest tickets from the Azure index, ordered by creation date in descending order.
    /// </summary>
    /// <param name="lastNItems">The number of items to retrieve. Must be greater than 0.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A list of TicketIndex objects representing the latest tickets, or an empty list if no tickets are found.</returns>
    Task<List<Models.Ticket.TicketIndex>> GetLatestTickets(int lastNItems, CancellationToken cancellationToken);

    /// <summary>
    /// Performs a semantic hybrid search on the index using the provided query.
    /// </summary>
    /// <param name="query">The natural language query to search.</param>
    /// <param name="topNItems">The number of top results to retrieve.</param>
    /// <returns>A list of search results representing the matching tickets.</returns>
    Task<List<SearchResult<Models.Ticket.TicketIndex>>> SemanticHybridSearch(string query, int topNItems);

    /// <summary>
    /// Performs a single vector search for the specified query and retrieves the top N closest tickets.
    /// </summary>
    /// <param name="query">The search query text.</param>
    /// <param name="topNItems">Number of nearest neighbors to retrieve.</param>
    /// <returns>A list of search results representing the matching tickets.</returns>
    Task<List<SearchResult<Models.Ticket.TicketIndex>>> SingleVectorSearch(string query, int topNItems);

    /// <summary>
    /// Performs a semantic search for the specified query and retrieves the top N relevant tickets from the index.
    /// </summary>
    /// <param name="query">The search query text.</param>
    /// <param name="topNItems">Number of relevant items to retrieve.</param>
    /// <returns>A list of search results representing the matching tickets.</returns>
    Task<List<SearchResult<Models.Ticket.TicketIndex>>> SemanticSearch(string query, int topNItems);

    /// <summary>
    /// Retrieves the total count of vectorized tickets in the Azure index.
    /// </summary>
    Task<long> GetLatestVectorizedTicketsCount(CancellationToken cancellationToken);

    /// <summary>
    /// Checks if the specified ticket exists in the Azure index.
    /// </summary>
    /// <param name="id">Ticket ID.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns><see langword="true"/> if the ticket exists, <see langword="false"/> otherwise.</returns>
    Task<bool> TicketExists(string id, CancellationToken cancellationToken);

    /// <summary>
    /// Gets the average skill scores for the specified member identifiers within a date range.
    /// </summary>
    /// <param name="memberIdentifiers">Array of member identifiers to filter by.</param>
    /// <param name="days">Number of days in the past to look. Defaults to 30.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>A dictionary containing skill names and their average scores (0-100 scale).</returns>
    Task<Dictionary<string, double>> GetAverageSkillScoresAsync(string[] memberIdentifiers, int days = 30, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets tickets for SLA reporting from Azure Search index.
    /// </summary>
    /// <param name="dateFrom">Start date for filtering tickets.</param>
    /// <param name="dateTo">End date for filtering tickets.</param>
    /// <param name="owner">Resource identifier to filter by.</param>
    /// <param name="includeClosedTickets">Whether to include closed tickets.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Collection of TicketIndex objects.</returns>
    Task<IEnumerable<Models.Ticket.TicketIndex>> GetSlaTicketsDataAsync(
        DateTimeOffset? dateFrom = null,
        DateTimeOffset? dateTo = null,
        string owner = null,
        bool includeClosedTickets = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets paginated tickets by type for a specific user.
    /// </summary>
    /// <param name="page">Page number (index).</param>
    /// <param name="pageSize">Number of tickets per page.</param>
    /// <param name="owner">Resource identifier.</param>
    /// <param name="type">Ticket type to filter by.</param>
    /// <param name="ticketIds">List of ticket IDs to filter by.</param>
    /// <param name="dateFrom">Start date for filtering tickets.</param>
    /// <param name="dateTo">End date for filtering tickets.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Tuple containing tickets and total count.</returns>
    Task<(IEnumerable<Models.Ticket.TicketIndex> tickets, long? totalCount)> GetSlaTicketDetailsAsync(
        int page,
        int pageSize,
        string owner,
        string type,
        IList<int> ticketIds = null,
        DateTime? dateFrom = null,
        DateTime? dateTo = null,
        CancellationToken cancellationToken = default);

	/// <summary>
	/// Retrieves SLA values including respond and resolution scores.
	/// </summary>
	/// <param name="cancellationToken">Cancellation token.</param>
	/// <returns>Dictionary with SLA values.</returns>
	Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesAsync(CancellationToken cancellationToken);

	/// <summary>
	/// Retrieves SLA values including respond and resolution scores for the specified user.
	/// </summary>
	/// <param name="cancellationToken">Cancellation token.</param>
	/// <returns>Dictionary with SLA values.</returns>
	Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByUserIdAsync(string owner, CancellationToken cancellationToken);

    /// <summary>
    /// Retrieves SLA values via Lucene filter query directly from the Azure search index.
    /// </summary>
    /// <param name="companyId">Company identifier or external ID.</param>
    /// <param name="startDate">Start date for the query range.</param>
    /// <param name="endDate">End date for the query range.</param>
    /// <param name="includeClosedTickets">Whether to include tickets that are already closed.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByDateRangeAsync(
        string companyId,
        DateTimeOffset startDate,
        DateTimeOffset endDate,
        bool includeClosedTickets = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves the count of closed tickets for the specified company within the provided date range, including personal metrics data.
    /// </summary>
    /// <param name="companyId">Target company identifier or external ID.</param>
    /// <param name="startDate">Start date for the query range.</param>
    /// <param name="endDate">End date for the query range.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <remarks>Named differently from old API impl GetClosedTicketsCountAsync due to differences in implementation.</remarks>
    Task<int> GetClosedTicketsCountByDateRangeAsync(
        string companyId,
        DateTimeOffset startDate,
        DateTimeOffset endDate,
        CancellationToken cancellationToken);

    /// <summary>
    /// Collects aggregated ticket sentiment data for the requested date range.
    /// </summary>
    /// <param name="startDate">Inclusive start of the timeframe.</param>
    /// <param name="endDate">Inclusive end of the timeframe.</param>
    /// <param name="company">Optional company identifier filter.</param>
    /// <param name="cancellationToken">Token used to cancel the request.</param>
    /// <returns>Sentiment aggregates consumed by the widget.</returns>
    Task<SentimentWidgetData> GetSentimentWidgetDataAsync(
        DateTimeOffset startDate,
        DateTimeOffset endDate,
        string company = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves the most recent negative sentiment tickets that match the provided filters.
    /// </summary>
    /// <param name="startDate">Inclusive start of the timeframe.</param>
    /// <param name="endDate">Inclusive end of the timeframe.</param>
    /// <param name="company">Optional company identifier filter.</param>
    /// <param name="cancellationToken">Token used to cancel the request.</param>
    /// <returns>The latest negative sentiment tickets.</returns>
    Task<List<NegativeSentimentTicket>> GetNegativeSentimentTicketsAsync(
        DateTimeOffset startDate,
        DateTimeOffset endDate,
        string company = null,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns per-member touchpoint metrics for tickets between from and to.
    /// </summary>
    Task<IReadOnlyList<MemberTouchpointMetric>> GetTouchpointMetricsAsync(
        DateTimeOffset from,
        DateTimeOffset to,
        CancellationToken cancellationToken);
    /// <summary>
    /// Returns metrics on old tickets in the range, where age is measured against oldTicketAgeDays.
    /// </summary>
    Task<OldTicketMetrics> GetOldTicketMetricsAsync(
        DateTimeOffset from,
        DateTimeOffset to,
        int oldTicketAgeDays,
        CancellationToken cancellationToken);
    /// <summary>
    /// Returns status transition metrics for the range, with followUpThreshold setting the limit
    /// used for follow-up counting.
    /// </summary>
    Task<StatusTransitionMetrics> GetStatusTransitionMetricsAsync(
        DateTimeOffset from,
        DateTimeOffset to,
        int followUpThreshold,
        CancellationToken cancellationToken);

    /// <summary>
    /// Collects service watch analytics for the supplied period and configurable SLA thresholds.
    /// </summary>
    /// <param name="from">Start date for contact and ticket metrics.</param>
    /// <param name="to">End date for contact and ticket metrics.</param>
    /// <param name="thresholds">Owner-defined thresholds used to segment queue health and stale/expiring tickets.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task<ServiceWatchData> GetServiceWatchDataAsync(
        DateTimeOffset from,
        DateTimeOffset to,
        ServiceWatchThresholds thresholds,
        CancellationToken cancellationToken);

    /// <summary>
    /// Collects service watch ticket lists used to populate clickable ticket detail modals.
    /// </summary>
    /// <param name="metric">Requested service watch ticket list.</param>
    /// <param name="page">Zero-based result page.</param>
    /// <param name="pageSize">Maximum number of tickets to return.</param>
    /// <param name="owner">Current owner identifier.</param>
    /// <param name="from">Start date for Activity ticket metrics.</param>
    /// <param name="to">End date for Activity ticket metrics.</param>
    /// <param name="thresholds">Owner-defined service watch thresholds.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task<(IReadOnlyList<Models.Ticket.TicketIndex> tickets, int totalCount)> GetServiceWatchTicketDetailsAsync(
        ServiceWatchDetailMetric metric,
        int page,
        int pageSize,
        string owner,
        DateTimeOffset from,
        DateTimeOffset to,
        ServiceWatchThresholds thresholds,
        CancellationToken cancellationToken);
}
