using TalleRex.EnterpriseServer.Base.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;

/// <summary>
/// Parameters for importing tickets from ConnectWise to Azure Search.
/// </summary>
public class ImportTicketsParameters
{
    /// <summary>
    /// Indicates whether to re-sync open tickets.
    /// </summary>
    public bool ReSyncOpenTickets { get; set; }

    /// <summary>
    /// Indicates whether to use the alternative index for TicketIndexWithHistory.
    /// </summary>
    public bool UseAltIndex { get; set; }

    /// <summary>
    /// Indicates whether to close child tickets associated with a parent ticket.
    /// </summary>
    public bool CloseChildTickets { get; set; }

    /// <summary>
    /// Optional: filter to only import (and close if applicable) tickets in this ConnectWise queue.
    /// </summary>
    public QueueType? Queue { get; set; }

    /// <summary>
    /// Optional: filter to only import tickets updated on or after this date.
    /// </summary>
    public DateTimeOffset? LastUpdatedDate { get; set; }

    /// <summary>
    /// Optional: stop the sync when a record updated at or before this date is received.
    /// </summary>
    public DateTimeOffset? SyncTicketsStopDate { get; set; }

    /// <summary>
    /// Indicates whether to send a bus message to continue processing after a delay.
    /// </summary>
    public bool SendBusMessage { get; set; }

    /// <summary>
    /// Page size for fetching tickets.
    /// </summary>
    public int? TicketsPageSize { get; set; }

    /// <summary>
    /// Optional: if set, skip after-hours tickets.
    /// </summary>
    public bool? SkipAfterHours { get; set; }

    /// <summary>
    /// The background task for tracking progress and status.
    /// </summary>
    public BackgroundTask? TopTask { get; set; }

    /// <summary>
    /// Counter to track progress during the ticket import process.
    /// </summary>
    public int TicketsImported { get; set; }

    /// <summary>
    /// Cancellation token to support task cancellation.
    /// </summary>
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// Optional: only process specific ticket IDs. If null or empty, processes all relevant tickets.
    /// </summary>
    public List<string>? TicketIds { get; set; }
}
