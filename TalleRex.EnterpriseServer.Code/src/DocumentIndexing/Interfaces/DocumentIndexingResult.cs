/*
 * Plain data carriers for document indexing. One holds the outcome of an indexing run: per-outcome
 * counters, elapsed time and error messages. One holds a single search hit with its score. One
 * holds a status snapshot of document counts and configuration.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
	public class DocumentIndexingResult
	{
		public int DocumentsIndexed { get; set; }
		public int DocumentsUpdated { get; set; }
		public int DocumentsRemoved { get; set; }
		public int DocumentsSkipped { get; set; }
		public int DocumentsFailed { get; set; }
		public TimeSpan Duration { get; set; }
		/// <summary>
		/// Starts as an empty list, so errors can be added without a null check.
		/// </summary>
		public List<string> Errors { get; set; } = new List<string>();
	}

	public class DocumentSearchResult
	{
		public string DocumentId { get; set; }
		public string FileName { get; set; }
		public string WebUrl { get; set; }
		public string ExtractedContent { get; set; }
		public int UserId { get; set; }
		public string CustomerName { get; set; }
		public string TeamName { get; set; }
		public double Score { get; set; }
	}

	public class DocumentIndexingStatus
	{
		public long TotalDocuments { get; set; }
		public long VectorizedDocuments { get; set; }
		public long PendingDocuments { get; set; }
		public long FailedDocuments { get; set; }
		public DateTimeOffset? LastSyncTime { get; set; }
		public bool IsConfigured { get; set; }
	}
}
