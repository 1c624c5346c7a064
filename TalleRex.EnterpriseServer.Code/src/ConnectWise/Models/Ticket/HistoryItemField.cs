/*
 * Records one history revision for the search index: the revision number and date are filterable
 * and facetable, and the revert patch lines are also searchable.
 */
using System;
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
	public class HistoryItemField
	{
		[SimpleField(IsFilterable = true, IsFacetable = true)]
		public int Revision { get; set; }

		[SimpleField(IsFilterable = true, IsFacetable = true)]
		public DateTimeOffset Date { get; set; }

		/// <summary>
		/// Starts as an empty array, so a new item never has a null patch.
		/// </summary>
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string[] RevertPatch { get; set; } = Array.Empty<string>();
	}
}
