namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;

/// <summary>
/// Represents a ticket-related message payload sent via the message bus.
/// </summary>
public class TicketBusMessage
{
    /// <summary>
    /// Gets or sets the ticket identifier.
    /// </summary>
    public required string TicketId { get; set; }

    /// <summary>
    /// Gets or sets the JSON serialized message data.
    /// </summary>
    public required string MessageData { get; set; }

    /// <summary>
    /// Gets or sets an optional delay (in minutes) before the message should be made visible.
    /// </summary>
    public int? DelayMinutes { get; set; }
}
