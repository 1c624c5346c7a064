using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

/// <summary>
/// Interface for Azure Bus connector.
/// </summary>
public interface IAzureBusConnector
{
    /// <summary>
    /// Sends messages to the Azure Service Bus queue.
    /// </summary>
    /// <param name="queueType">Queue type.</param>
    /// <param name="messages">Collection of messages to send.</param>
    /// <param name="cancellationToken">Operation cancellation token.</param>
    /// <returns>Awaitable task.</returns>
    Task SendMessages(QueueType? queueType, TicketBusMessage[] messages, CancellationToken cancellationToken);
}
