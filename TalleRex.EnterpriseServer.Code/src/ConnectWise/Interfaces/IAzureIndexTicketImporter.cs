using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

/// <summary>
/// Interface for the Azure index ticket importer.
/// </summary>
public interface IAzureIndexTicketImporter
{
    /// <summary>
    /// Gets all opened ticket IDs from the Azure index.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="startDate">Tikets are retrieved from this date.</param>
    /// <returns>Awaitable task.</returns>
    Task<List<TicketLastUpdate>> GetAzureOpenedTicketIds(CancellationToken cancellationToken, string startDate = null);

    /// <summary>
    /// Imports or updates a ticket in the azure index.
    /// </summary>
    /// <param name="ticketId">Ticket ID.</param>
    /// <param name="skipAfterHours">Whether to skip after-hours tickets.</param>
    /// <param name="topTask">Apps background task.</param>
    /// <returns>Awaitable task.</returns>
    Task<ImportTicketResult> ImportTicket(int ticketId, bool? skipAfterHours, BackgroundTask topTask);

    /// <summary>
    /// Imports or updates a SOC ticket in the azure index.
    /// </summary>
    /// <param name="ticketId">Ticket ID.</param>
    /// <param name="skipAfterHours">Whether to skip after-hours tickets.</param>
    /// <param name="topTask">Apps background task.</param>
    /// <returns>Awaitable task.</returns>
    Task<ImportTicketResult> ImportSocTicket(int ticketId, bool? skipAfterHours, BackgroundTask topTask);

    /// <summary>
    /// Imports n service tickets in the background.
    /// </summary>
    /// <param name="importParams">Ticket import parameters.</param>
    /// <returns>Awaitable task with detailed operation results.</returns>
    Task<ImportTicketResult> ImportTickets(ImportTicketsParameters importParams);

    /// <summary>
    /// Gets ticket processing error logs if available.
    /// </summary>
    /// <returns>Error logs.</returns>
    string GetTicketErrors();

    /// <summary>
    /// Gets the progress status of running ticket import job.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Import job progress.</returns>
    public Task<ImportTicketProgress> GetImportTicketProgress(CancellationToken cancellationToken);
}
