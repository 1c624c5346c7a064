using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

/// <summary>
/// Outcome of matching a company identifier to organizations: one, none or several.
/// </summary>
public enum OrganizationResolutionStatus
{
    Resolved,
    None,
    Ambiguous
}

/// <summary>
/// Send is the only value that sends the ticket; every other value names the reason it was skipped.
/// </summary>
public enum SocEmailTicketIntakeDecision
{
    Send,
    PolicyDisabled,
    TicketClosed,
    NotSocBoard,
    AlreadyLinked,
    NoOrganization,
    AmbiguousOrganization
}

public interface ISocEmailTicketIntakeService
{
    /// <summary>
    /// Processes a batch of tickets and returns the number handled.
    /// </summary>
    Task<int> SendMessagesAsync(IReadOnlyCollection<TicketIndex> tickets, CancellationToken cancellationToken);

    /// <summary>
    /// Processes a single ticket and returns the resulting decision.
    /// </summary>
    Task<SocEmailTicketIntakeDecision> SendTicketAsync(TicketIndex ticket, CancellationToken cancellationToken);
}
