/*
 * Base reference model carrying only a Name, indexed as searchable, filterable and facetable text.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseRef
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Name { get; set; }
}
