/*
 * Base model that adds entry date and author, both kept as text, to the inherited last-update
 * fields; all four are searchable, filterable and facetable.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

public class ConnectWiseDateEntered : ConnectWiseLastUpdated
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? DateEntered { get; set;  }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? EnteredBy { get; set;  }
}
