using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Models
{
	/// <summary>
	/// One record per chunk of a source document. Id is the search key, so each chunk needs its own
	/// Id; chunks of one file share ParentDocumentId and are ordered by ChunkIndex (0 to
	/// TotalChunks - 1). The defaults 0 and 1 describe an unchunked file. ContentEmbedding carries
	/// no field attribute, so building the index from these attributes alone gives it no vector
	/// field definition. Only properties marked filterable or sortable here can be used in filter
	/// or order-by expressions, and changing an attribute changes the index schema.
	/// </summary>
	public class DocumentIndex
	{
		/// <summary>
		/// Unique document identifier
		/// </summary>
		[SearchableField(IsKey = true, IsFilterable = true)]
		public string Id { get; set; }

		/// <summary>
		/// Index of this chunk within the parent document (0-based)
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public int ChunkIndex { get; set; } = 0;

		/// <summary>
		/// ID of the parent document (for chunked documents)
		/// </summary>
		[SimpleField(IsFilterable = true)]
		public string ParentDocumentId { get; set; }

		/// <summary>
		/// Total number of chunks for this document
		/// </summary>
		[SimpleField(IsFilterable = true)]
		public int TotalChunks { get; set; } = 1;

		/// <summary>
		/// User ID
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public int UserId { get; set; }

		/// <summary>
		/// Graph Drive ID
		/// </summary>
		[SimpleField(IsFilterable = true)]
		public string DriveId { get; set; }

		/// <summary>
		/// Graph Drive Item ID
		/// </summary>
		[SimpleField(IsFilterable = true)]
		public string DriveItemId { get; set; }

		/// <summary>
		/// Parent folder/channel ID
		/// </summary>
		[SimpleField(IsFilterable = true)]
		public string ParentFolderId { get; set; }

		/// <summary>
		/// File name
		/// </summary>
		[SearchableField(IsFilterable = true, IsSortable = true)]
		public string FileName { get; set; }

		/// <summary>
		/// File size in bytes
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public long FileSize { get; set; }

		/// <summary>
		/// MIME type
		/// </summary>
		[SearchableField(IsFilterable = true)]
		public string MimeType { get; set; }

		/// <summary>
		/// File extension (e.g., .pdf, .docx)
		/// </summary>
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string FileExtension { get; set; }

		/// <summary>
		/// Extracted text content
		/// </summary>
		[SearchableField]
		public string ExtractedContent { get; set; }

		/// <summary>
		/// Direct link to document in Graph
		/// </summary>
		[SimpleField]
		public string WebUrl { get; set; }

		/// <summary>
		/// When the file was created
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public DateTimeOffset CreatedDateTime { get; set; }

		/// <summary>
		/// When the file was last modified
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public DateTimeOffset LastModifiedDateTime { get; set; }

		/// <summary>
		/// Created by user
		/// </summary>
		[SearchableField(IsFilterable = true)]
		public string CreatedBy { get; set; }

		/// <summary>
		/// Last modified by user
		/// </summary>
		[SearchableField(IsFilterable = true)]
		public string LastModifiedBy { get; set; }

		/// <summary>
		/// Customer name
		/// </summary>
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string CustomerName { get; set; }

		/// <summary>
		/// Team name
		/// </summary>
		[SearchableField(IsFilterable = true, IsFacetable = true)]
		public string TeamName { get; set; }

		/// <summary>
		/// Channel name (if Teams file)
		/// </summary>
		[SearchableField(IsFilterable = true)]
		public string ChannelName { get; set; }

		/// <summary>
		/// Whether content has been vectorized
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public bool IsVectorized { get; set; }

		/// <summary>
		/// When this document was indexed
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public DateTimeOffset IndexedDateTime { get; set; }

		/// <summary>
		/// When this document was last synced from Graph
		/// </summary>
		[SimpleField(IsFilterable = true, IsSortable = true)]
		public DateTimeOffset? LastSyncDateTime { get; set; }

		/// <summary>
		/// Embedding vector for semantic search
		/// </summary>
		public List<float> ContentEmbedding { get; set; } = new List<float>();
	}
}
