/*
 * Extends the name-only reference with an Id, kept as a string and indexed as searchable text.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseRefIdIdentifier : ConnectWiseRef
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Id { get; set; }
}
