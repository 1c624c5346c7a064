namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;

/// <summary>
/// ConnectWise access used to read ticket email documents.
/// </summary>
public interface ITicketEmailSource
{
    /// <summary>
    /// Find the company identifier of the ticket's ConnectWise company.
    /// </summary>
    Task<string> GetTicketCompanyIdentifierAsync(int ticketId);

    /// <summary>
    /// Resolve an organization to its ConnectWise company identifier.
    /// </summary>
    string GetOrganizationCompanyIdentifier(int itemId);

    /// <summary>
    /// List ConnectWise ticket documents.
    /// </summary>
    Task<IReadOnlyList<TicketDocument>> ListDocumentsAsync(int ticketId);

    /// <summary>
    /// Download a ConnectWise ticket document.
    /// </summary>
    Task<byte[]> DownloadDocumentAsync(int documentId);
}
