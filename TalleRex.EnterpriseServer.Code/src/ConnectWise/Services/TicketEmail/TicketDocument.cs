namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;

/// <summary>
/// A ticket document: its id, file name and length.
/// </summary>
public sealed record TicketDocument(int Id, string FileName, long Length);
