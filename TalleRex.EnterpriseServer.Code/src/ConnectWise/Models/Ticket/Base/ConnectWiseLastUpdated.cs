/*
 * Root base model holding last-update time and author as strings, each searchable, filterable and
 * facetable in the Azure Search index.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseLastUpdated
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? LastUpdated { get; set;}

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? UpdatedBy { get; set;}
}
