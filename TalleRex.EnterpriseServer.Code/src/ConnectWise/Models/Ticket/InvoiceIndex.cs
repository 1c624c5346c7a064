/*
 * Extends ConnectWiseRefNameIdentifier with billing and apply-to types, both searchable,
 * filterable and facetable in the search index.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
	public class InvoiceIndex : ConnectWiseRefNameIdentifier
	{
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string BillingType { get; set; }

		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string ApplyToType { get; set; }
	}

}
