using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
    /// <summary>
    /// Low-level connector for Azure AI Search document index operations.
    /// Handles index management and CRUD operations for the document search index.
    /// </summary>
    public interface IDocumentIndexConnector
    {

        /// <summary>
        /// Indexes a new document or updates an existing one if it exits already.
        /// </summary>
        /// <param name="documents">Collection of documents to index.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>

        Task<List<string>> AddOrUpdateDocumentsAsync(ICollection<DocumentIndex> documents, CancellationToken cancellationToken);

        /// <summary>
        /// Removes a document from the index.
        /// </summary>
        /// <param name="documentId">The unique document identifier (driveItemId).</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        Task RemoveDocumentAsync(string documentId, CancellationToken cancellationToken);


        /// <summary>
        /// Removes all documents indexed for a specific user.
        /// </summary>
        /// <param name="userId">The user ID whose documents should be removed.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        Task RemoveDocumentsByUserAsync(int userId, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves all indexed documents for a specific user.
        /// </summary>
        /// <param name="userId">The user ID to filter by.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>List of indexed documents for the user.</returns>
        Task<List<DocumentIndex>> GetDocumentsByUserAsync(int userId, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the total count of documents in the index.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Number of documents in the index.</returns>
        Task<long> GetDocumentCountAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Gets the total count of documents that have vector embeddings in the index.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Number of vectorized documents.</returns>
        Task<long> GetVectorizedDocumentCountAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Performs a semantic hybrid search combining vector similarity search, keyword search, and semantic ranking.
        /// Produces the best results by merging vector and keyword results and then re-ranking them with a semantic model.
        /// </summary>
        /// <param name="query">The search query text.</param>
        /// <param name="topNItems">Maximum number of results to return.</param>
        /// <param name="userIdFilter">Optional user ID to filter results.</param>
        /// <returns>List of matching document index entries.</returns>
        Task<List<SearchResult<DocumentIndex>>> SemanticHybridSearchAsync(string query, int topNItems, int? userIdFilter = null);

        /// <summary>
        /// Performs a pure vector similarity search.
        /// </summary>
        /// <param name="query">The search query text.</param>
        /// <param name="topNItems">Maximum number of results to return.</param>
        /// <param name="userIdFilter">Optional user ID to filter results.</param>
        /// <returns>List of matching document index entries.</returns>
        Task<List<SearchResult<DocumentIndex>>> VectorSearchAsync(string query, int topNItems, int? userIdFilter = null);
    }
}
