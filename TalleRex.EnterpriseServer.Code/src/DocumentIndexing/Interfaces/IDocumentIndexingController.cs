using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
    /// <summary>
    /// Service for managing document indexing in Azure AI Search.
    /// Handles document discovery, content extraction, and incremental synchronization.
    /// </summary>
    public interface IDocumentIndexingController
    {
        /// <summary>
        /// Performs a full document sync (indexes new documents and cleans up deleted ones)
        /// for a specific user.
        /// </summary>
        /// <param name="userId">The user ID to index documents for.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Indexing result containing statistics.</returns>
        Task<DocumentIndexingResult> IndexUserDocumentsAsync(int userId, CancellationToken cancellationToken);

        /// <summary>
        /// Performs a full document sync (indexes new documents and cleans up deleted ones)
        /// for all users with linked documents.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Aggregated indexing result for all users.</returns>
        Task<DocumentIndexingResult> IndexAllUsersDocumentsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Performs an incremental sync for a specific user, only indexing changed or new documents,
        /// and removing deleted ones.
        /// </summary>
        /// <param name="userId">The user ID to sync documents for.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Indexing result containing statistics.</returns>
        Task<DocumentIndexingResult> SyncUserDocumentsAsync(int userId, CancellationToken cancellationToken);

        /// <summary>
        /// Performs an incremental sync for all users, only indexing changed or new documents,
        /// and removing deleted ones.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>Aggregated indexing result for all users.</returns>
        Task<DocumentIndexingResult> SyncAllDocumentsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Removes documents from the index that have been deleted from OneDrive.
        /// Checks against the known document set to identify orphaned entries.
        /// </summary>
        /// <param name="userId">The user ID whose index to clean up.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        Task RemoveDeletedDocumentsAsync(int userId, CancellationToken cancellationToken);

        /// <summary>
        /// Forces re-indexing of a single document, regardless of its current status.
        /// Useful for user-triggered refresh requests.
        /// </summary>
        /// <param name="userId">The user ID.</param>
        /// <param name="driveItemId">The OneDrive item ID to re-index.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        Task ReindexDocumentAsync(int userId, string driveItemId, CancellationToken cancellationToken);

        /// <summary>
        /// Indexes a single document given its metadata.
        /// Checks timestamps to determine whether indexation is necessary.
        /// </summary>
        /// <param name="userId">The user ID who owns the document.</param>
        /// <param name="document">The document metadata.</param>
        /// <param name="forceReindex">If True, forces reindexation regardless of timestamps. Default: False.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        /// <returns>True if the document was indexed successfully.</returns>
        Task<bool> IndexDocumentAsync(int userId, TeamChannelDocumentExt document, bool forceReindex, CancellationToken cancellationToken);

        /// <summary>
        /// Removes a single document from the search index.
        /// </summary>
        /// <param name="userId">The user ID who owns the document.</param>
        /// <param name="driveItemId">The OneDrive item ID to remove.</param>
        /// <param name="cancellationToken">Cancellation token for the operation.</param>
        Task RemoveDocumentFromIndexAsync(int userId, string driveItemId, CancellationToken cancellationToken);

        /// <summary>
        /// Searches for documents in the index matching the given query using hybrid vector + keyword search with semantic ranking.
        /// </summary>
        /// <param name="query">The search query.</param>
        /// <param name="topN">Maximum number of results to return.</param>
        /// <param name="userIdFilter">Optional user ID to filter results. If null, searches across all users.</param>
        /// <returns>List of matching documents with relevance scores.</returns>
        Task<List<DocumentSearchResult>> SearchDocumentsAsync(string query, int topN, int? userIdFilter = null);

        /// <summary>
        /// Gets the current indexing status for the document index.
        /// </summary>
        /// <returns>Status information including document count and index health.</returns>
        Task<DocumentIndexingStatus> GetIndexingStatusAsync();

        /// <summary>
        /// Gets a list of user IDs that have indexed documents in the search index.
        /// </summary>
        /// <returns>List of user IDs with indexed documents.</returns>
        Task<List<int>> GetUsersWithDocumentsAsync();

        /// <summary>
        /// Checks whether document indexing is properly configured.
        /// </summary>
        /// <returns>True if document indexing is configured and available.</returns>
        bool IsDocumentIndexingConfigured();
    }
}
