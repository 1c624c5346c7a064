/*
 * Reference with both Name, inherited from ConnectWiseRef, and Identifier, each searchable,
 * filterable and facetable.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseRefNameIdentifier : ConnectWiseRef
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Identifier { get; set; }
}
