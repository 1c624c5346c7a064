/*
 * Extends ConnectWiseRef with an agreement type that the search index can search, filter and facet
 * on.
 */
using System;
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
	public class AgreementIndex : ConnectWiseRef
	{
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string Type { get; set; }
	}

}
