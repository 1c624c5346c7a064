/*
 * Reads and writes documents in an Azure AI Search index through the SearchClient that
 * IDocumentIndexClient hands out, which each method fetches for itself. Writes go out as
 * merge-or-upload or delete batches of at most ten, with a one-second pause between batches, and
 * the task manager logs the per-item outcome of each upload. Reads cover a per-user listing, total
 * and vectorized counts, and two similarity searches that first turn the query text into an
 * embedding with IEmbeddingService. Both search methods catch every exception, log it, and return
 * whatever results were collected before it happened.
 */
using Azure.Search.Documents;
using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;


namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Services
{
    public class DocumentIndexConnector : IDocumentIndexConnector
    {
        /// <summary>
        /// Shared by the upload and the per-user delete loops. With the pause below, 25 documents
        /// go out as batches of 10, 10 and 5 with two one-second waits, because no pause follows
        /// the final batch.
        /// </summary>
        private const int BatchSize = 10;
        private const int DelayBetweenBatchesMs = 1000;

        /// <summary>
        /// Source of the SearchClient: every method asks it for a client instead of keeping one in
        /// a field.
        /// </summary>
        private readonly IDocumentIndexClient _indexClient;
        private readonly IEmbeddingService _embeddingService;
        private readonly ITaskManager _taskManager;

        public DocumentIndexConnector(
            IDocumentIndexClient indexClient,
            IEmbeddingService embeddingService,
            ITaskManager taskManager)
        {
            _indexClient = indexClient;
            _embeddingService = embeddingService;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Returns the keys the service reported as succeeded, in batch order. Failed keys are only
        /// logged, so a caller must compare this list with its input to find failures. Null or
        /// empty input returns an empty list without contacting the service.
        /// </summary>
        public async Task<List<string>> AddOrUpdateDocumentsAsync(ICollection<DocumentIndex> documents, CancellationToken cancellationToken)
        {
            if (documents == null || documents.Count == 0)
            {
                return new List<string>();
            }

            var client = _indexClient.GetClient();
            // Materialised once so that Skip/Take can page through it by offset: i runs 0, 10, 20…
            // and each batch holds items i to i+9.
            var documentList = documents.ToList();
            var indexedIds = new List<string>();

            for (int i = 0; i < documentList.Count; i += BatchSize)
            {
                var batch = documentList.Skip(i).Take(BatchSize).ToList();
                // MergeOrUpload creates a document whose key is new and otherwise merges the
                // supplied fields into the stored one, so sending a document again updates it in
                // place.
                var batchActions = IndexDocumentsBatch.Create(batch.Select(d => IndexDocumentsAction.MergeOrUpload(d)).ToArray());

                var result = await client.IndexDocumentsAsync(batchActions, cancellationToken: cancellationToken);

                // When the response carries no value, nothing from this batch is logged or added
                // to indexedIds.
                if (result.HasValue)
                {
                    foreach (var item in result.Value.Results)
                    {
                        if (item.Succeeded)
                        {
                            _taskManager.Write($"Document {item.Key} indexed successfully (status: {item.Status})");
                            indexedIds.Add(item.Key);
                        }
                        else
                        {
                            _taskManager.WriteError($"Failed to index document {item.Key}: {item.ErrorMessage}");
                        }
                    }
                }

                // Rate limiting - wait between batches
                if (i + BatchSize < documentList.Count)
                {
                    // Cancelling during the pause throws out of the method. Batches already sent
                    // stay in the index, and their ids are not returned.
                    await Task.Delay(DelayBetweenBatchesMs, cancellationToken);
                }
            }

            return indexedIds;
        }

        /// <summary>
        /// Null or empty ids are ignored. Deletion is by the key field "Id", and the message is
        /// written once the call returns, without reading the per-item result.
        /// </summary>
        public async Task RemoveDocumentAsync(string documentId, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(documentId))
            {
                return;
            }

            var client = _indexClient.GetClient();

            var batch = IndexDocumentsBatch.Delete("Id", new[] { documentId });
            await client.IndexDocumentsAsync(batch, cancellationToken: cancellationToken);

            _taskManager.Write($"Document {documentId} removed from index");
        }

        /// <summary>
        /// Lists the user's documents with GetDocumentsByUserAsync, then deletes them by key using
        /// the same ten-per-batch, one-second-paced loop as uploads. Only documents that query
        /// returned are removed.
        /// </summary>
        public async Task RemoveDocumentsByUserAsync(int userId, CancellationToken cancellationToken)
        {
            var documentsToRemove = await GetDocumentsByUserAsync(userId, cancellationToken);

            if (documentsToRemove.Count == 0)
            {
                return;
            }

            var client = _indexClient.GetClient();
            var documentIds = documentsToRemove.Select(d => d.Id).ToList();

            // Process in batches
            for (int i = 0; i < documentIds.Count; i += BatchSize)
            {
                var batchIds = documentIds.Skip(i).Take(BatchSize).ToArray();
                var batch = IndexDocumentsBatch.Delete("Id", batchIds);
                await client.IndexDocumentsAsync(batch, cancellationToken: cancellationToken);

                if (i + BatchSize < documentIds.Count)
                {
                    await Task.Delay(DelayBetweenBatchesMs, cancellationToken);
                }
            }

            // The logged count is the number of keys sent for deletion.
            _taskManager.Write($"Removed {documentIds.Count} documents for user {userId}");
        }

        public async Task<List<DocumentIndex>> GetDocumentsByUserAsync(int userId, CancellationToken cancellationToken)
        {
            var client = _indexClient.GetClient();

            // UserId is an int, so the filter reads, for example, "UserId eq 42". Size asks the
            // service for at most 1000 matches.
            var options = new SearchOptions
            {
                Filter = $"{nameof(DocumentIndex.UserId)} eq {userId}",
                Size = 1000
            };

            // "*" matches every document, so the filter alone decides the result.
            var response = await client.SearchAsync<DocumentIndex>("*", options, cancellationToken);

            var documents = new List<DocumentIndex>();
            await foreach (var result in response.Value.GetResultsAsync().WithCancellation(cancellationToken))
            {
                documents.Add(result.Document);
            }

            return documents;
        }

        public async Task<long> GetDocumentCountAsync(CancellationToken cancellationToken)
        {
            var client = _indexClient.GetClient();
            return await client.GetDocumentCountAsync(cancellationToken);
        }

        public async Task<long> GetVectorizedDocumentCountAsync(CancellationToken cancellationToken)
        {
            var client = _indexClient.GetClient();

            // Size 0 returns no documents, while IncludeTotalCount still has the service report
            // how many match IsVectorized eq true. A missing count comes back as 0.
            var options = new SearchOptions
            {
                IncludeTotalCount = true,
                Filter = $"{nameof(DocumentIndex.IsVectorized)} eq true",
                Size = 0
            };

            var response = await client.SearchAsync<DocumentIndex>(options, cancellationToken);
            return response.Value.TotalCount ?? 0;
        }

        /// <summary>
        /// Hybrid query: the raw text drives keyword and semantic ranking, and its embedding drives
        /// a nearest-neighbour search on ContentEmbedding. Both k and the page size are topNItems.
        /// Only vectorized documents are searched, narrowed to one user when userIdFilter has a
        /// value. No cancellation token is accepted.
        /// </summary>
        public async Task<List<SearchResult<DocumentIndex>>> SemanticHybridSearchAsync(string query, int topNItems, int? userIdFilter = null)
        {
            var results = new List<SearchResult<DocumentIndex>>();

            try
            {
                var queryVectorEmbedding = await _embeddingService.GenerateEmbeddings(query);

                string filterExpression = "IsVectorized eq true";
                if (userIdFilter.HasValue)
                {
                    filterExpression += $" and {nameof(DocumentIndex.UserId)} eq {userIdFilter.Value}";
                }

                var searchOptions = new SearchOptions()
                {
                    VectorSearch = new()
                    {
                        Queries = { new VectorizedQuery(queryVectorEmbedding.ToArray()) { KNearestNeighborsCount = topNItems, Fields = { nameof(DocumentIndex.ContentEmbedding) } } }
                    },
                    SemanticSearch = new SemanticSearchOptions()
                    {
                        SemanticConfigurationName = "document-semantic-config",
                        QueryCaption = new QueryCaption(QueryCaptionType.Extractive),
                        QueryAnswer = new QueryAnswer(QueryAnswerType.Extractive)
                    },
                    Filter = filterExpression,
                    QueryType = SearchQueryType.Semantic,
                    Size = topNItems,
                    Select = {
                        nameof(DocumentIndex.Id),
                        nameof(DocumentIndex.FileName),
                        nameof(DocumentIndex.ExtractedContent),
                        nameof(DocumentIndex.WebUrl),
                        nameof(DocumentIndex.UserId),
                        nameof(DocumentIndex.CustomerName),
                        nameof(DocumentIndex.TeamName),
                        nameof(DocumentIndex.LastModifiedDateTime)
                    }
                };

                var client = _indexClient.GetClient();
                var response = await client.SearchAsync<DocumentIndex>(query, searchOptions);

                await foreach (var result in response.Value.GetResultsAsync())
                {
                    results.Add(result);
                }
            }
            catch (Exception ex)
            {
                // An embedding failure, a rejected filter or a service error all land here. The
                // list then holds whatever was enumerated before the failure, possibly nothing.
                _taskManager.WriteError(ex, "Error during semantic hybrid search");
            }

            return results;
        }

        /// <summary>
        /// Uses the same filter, k and field selection as the hybrid search, but with no text query
        /// and no semantic ranking.
        /// </summary>
        public async Task<List<SearchResult<DocumentIndex>>> VectorSearchAsync(string query, int topNItems, int? userIdFilter = null)
        {
            var results = new List<SearchResult<DocumentIndex>>();

            try
            {
                var queryVectorEmbedding = await _embeddingService.GenerateEmbeddings(query);

                string filterExpression = "IsVectorized eq true";
                if (userIdFilter.HasValue)
                {
                    filterExpression += $" and {nameof(DocumentIndex.UserId)} eq {userIdFilter.Value}";
                }

                var searchOptions = new SearchOptions()
                {
                    VectorSearch = new()
                    {
                        Queries = { new VectorizedQuery(queryVectorEmbedding.ToArray()) { KNearestNeighborsCount = topNItems, Fields = { nameof(DocumentIndex.ContentEmbedding) } } }
                    },
                    Filter = filterExpression,
                    Size = topNItems,
                    Select = {
                        nameof(DocumentIndex.Id),
                        nameof(DocumentIndex.FileName),
                        nameof(DocumentIndex.ExtractedContent),
                        nameof(DocumentIndex.WebUrl),
                        nameof(DocumentIndex.UserId),
                        nameof(DocumentIndex.CustomerName),
                        nameof(DocumentIndex.TeamName),
                        nameof(DocumentIndex.LastModifiedDateTime)
                    }
                };

                var client = _indexClient.GetClient();
                // Null search text makes this a pure vector query ranked by similarity to the
                // query embedding.
                var response = await client.SearchAsync<DocumentIndex>(null, searchOptions);

                await foreach (var result in response.Value.GetResultsAsync())
                {
                    results.Add(result);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error during vector search");
            }

            return results;
        }
    }
}
