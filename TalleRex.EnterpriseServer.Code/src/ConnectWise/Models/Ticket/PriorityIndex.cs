/*
 * Extends ConnectWiseRef with a nullable sort value that the index can filter and facet on but not
 * search.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
	public class PriorityIndex : ConnectWiseRef
	{
		[SimpleField(IsFilterable = true, IsFacetable = true)]
		public int? Sort { get; set; }
	}
}
