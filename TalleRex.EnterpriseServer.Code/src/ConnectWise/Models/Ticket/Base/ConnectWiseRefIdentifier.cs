/*
 * Standalone reference holding only an Identifier; it does not inherit Name from ConnectWiseRef.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseRefIdentifier
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Identifier { get; set; }
}
