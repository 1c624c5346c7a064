/*
 * Pairs a filterable numeric ticket Id with a searchable Summary; TicketIndex nests it as
 * MergedParentTicket.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

public class TicketReferenceIndex
{
	[SimpleField(IsFilterable = true, IsFacetable = true)]
	public int? Id { get; set; }

	[SearchableField]
	public string Summary { get; set; }
}
