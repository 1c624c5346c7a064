/*
 * Turns DocumentIndex records into embedded index entries. The file name and extracted text are
 * joined, stripped of markup, links and inline data, and sent to IEmbeddingService for a vector.
 * When the service reports the cleaned text is over its threshold, BuildPartialContent cuts the
 * text into pieces, preferring sentence ends. Each piece becomes its own entry, sharing a
 * ParentDocumentId and taking an id of the form parent_index. Input documents are modified in
 * place and reused as the first or only entry, and the batch method runs up to five documents at
 * once.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Services
{
    public class DocumentVectorizeService : IDocumentVectorizeService
    {
        private readonly IEmbeddingService _embeddingService;
        private readonly ITaskManager _taskManager;

        public DocumentVectorizeService(
            IEmbeddingService embeddingService,
            ITaskManager taskManager)
        {
            _embeddingService = embeddingService;
            _taskManager = taskManager;
        }

        /// <summary>
        /// A non-null document always yields at least one entry. Text that is empty after cleaning,
        /// or an embedding that fails, gives an entry with IsVectorized false rather than dropping
        /// it.
        /// </summary>
        public async Task<List<DocumentIndex>> VectorizeDocumentAsync(DocumentIndex document)
        {
            var result = new List<DocumentIndex>();

            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // When both parts are null this is just "\n\n", which the whitespace check catches.
            // Because the file name is included, a file with no extracted text still gets
            // embedded.
            var contentToEmbed = document.FileName + "\n\n" + (document.ExtractedContent ?? string.Empty);

            if (string.IsNullOrWhiteSpace(contentToEmbed))
            {
                document.IsVectorized = false;
                document.ChunkIndex = 0;
                result.Add(document);
                return result;
            }

            // Cleaning can empty text that held only markup, URLs or images, which is why the
            // check repeats.
            var cleanedContent = CleanTextForEmbedding(contentToEmbed);

            if (string.IsNullOrWhiteSpace(cleanedContent))
            {
                document.IsVectorized = false;
                document.ChunkIndex = 0;
                result.Add(document);
                return result;
            }

            try
            {
                var parentDocumentId = GetBaseId(document.Id);

                if (_embeddingService.CheckIfThresholdExceeded(cleanedContent))
                {
                    _taskManager.Write($"Document {document.Id}: Splitting into chunks (text exceeds threshold)", Array.Empty<string>());

                    var chunks = SplitIntoChunks(cleanedContent);
                    var totalChunks = chunks.Count;

                    _taskManager.Write($"Document {document.Id}: Split into {totalChunks} chunks", Array.Empty<string>());

                    for (int i = 0; i < chunks.Count; i++)
                    {
                        var chunkContent = chunks[i];
                        // Chunk 0 reuses and overwrites the incoming document, and later chunks
                        // are copies of its metadata. ExtractedContent becomes the chunk's cleaned
                        // text, which for chunk 0 starts with the file name.
                        var chunkDocument = i == 0 ? document : CloneDocumentForChunk(document, i);
                        chunkDocument.ChunkIndex = i;
                        chunkDocument.TotalChunks = totalChunks;
                        chunkDocument.ParentDocumentId = parentDocumentId;
                        var chunkId = $"{parentDocumentId}_{i}";
                        // Example: for document "x_y_2" the parent is "x_y". Chunk 0 keeps "x_y_2"
                        // and chunk 1 gets "x_y_1", but chunk 2 would repeat the original id, so
                        // it is given "x_y_0" instead.
                        chunkDocument.Id = i == 0 ? document.Id : (chunkId == document.Id ? $"{parentDocumentId}_0" : chunkId);
                        chunkDocument.ExtractedContent = chunkContent;

                        try
                        {
                            // A failure here marks only this chunk unvectorized. Later chunks are
                            // still embedded, and every chunk is returned.
                            chunkDocument.ContentEmbedding = await _embeddingService.GenerateEmbeddings(chunkContent);
                            chunkDocument.IsVectorized = true;
                            _taskManager.Write($"Document {chunkDocument.Id}: Chunk {i} vectorization complete", Array.Empty<string>());
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Failed to vectorize chunk {i} of document {document.Id}", Array.Empty<string>());
                            chunkDocument.IsVectorized = false;
                        }

                        result.Add(chunkDocument);
                    }
                }
                else
                {
                    // Unlike the chunk path, this path leaves ExtractedContent unchanged; only the
                    // embedding comes from the cleaned text.
                    document.ChunkIndex = 0;
                    document.TotalChunks = 1;
                    document.ParentDocumentId = parentDocumentId;

                    var chunkDocument = document;
                    chunkDocument.ContentEmbedding = await _embeddingService.GenerateEmbeddings(cleanedContent);
                    document.IsVectorized = true;

                    result.Add(document);
                    _taskManager.Write($"Document {document.Id}: Vectorization complete", Array.Empty<string>());
                }
            }
            catch (Exception ex)
            {
                // Reached when the single embedding fails, or on an error outside the per-chunk
                // try, such as a null Id in GetBaseId. The document comes back unvectorized as
                // chunk 0.
                _taskManager.WriteError(ex, $"Failed to vectorize document {document.Id}", Array.Empty<string>());
                document.IsVectorized = false;
                document.ChunkIndex = 0;
                result.Add(document);
            }

            return result;
        }

        public async Task<List<DocumentIndex>> VectorizeDocumentsAsync(List<DocumentIndex> documents)
        {
            var allChunks = new global::System.Collections.Concurrent.ConcurrentBag<DocumentIndex>();

            if (documents == null || documents.Count == 0)
            {
                return new List<DocumentIndex>();
            }

            _taskManager.Write($"Starting vectorization of {documents.Count} documents", Array.Empty<string>());

            var options = new ParallelOptions { MaxDegreeOfParallelism = 5 };

            await Parallel.ForEachAsync(documents, options, async (document, _) =>
            {
                try
                {
                    var chunks = await VectorizeDocumentAsync(document);
                    foreach (var chunk in chunks)
                    {
                        // ConcurrentBag is used because up to five workers add entries at the same
                        // time. Its order is unspecified, so chunks of one document need not stay
                        // together or in ChunkIndex order.
                        allChunks.Add(chunk);
                    }
                }
                catch (Exception ex)
                {
                    // A document whose call throws contributes no entries, and the other documents
                    // carry on.
                    _taskManager.WriteError(ex, $"Unexpected error vectorizing document {document.Id}, skipping");
                }
            });

            var result = allChunks.ToList();
            _taskManager.Write($"Vectorization complete: {documents.Count} documents -> {result.Count} chunks", Array.Empty<string>());

            return result;
        }

        /// <summary>
        /// Repeatedly takes a leading piece until the rest is within the threshold. For example,
        /// the piece "One. Two. Thr" is cut back to "One. Two.", and the next round starts at
        /// "Thr". A piece that ends on its sentence mark, or whose only mark is at index 0, is kept
        /// whole.
        /// </summary>
        private List<string> SplitIntoChunks(string text)
        {
            var chunks = new List<string>();
            var remainingText = text;

            while (!string.IsNullOrWhiteSpace(remainingText))
            {
                if (!_embeddingService.CheckIfThresholdExceeded(remainingText))
                {
                    chunks.Add(remainingText.Trim());
                    break;
                }

                var chunk = _embeddingService.BuildPartialContent(remainingText);
                
                var lastSentenceEnd = FindLastSentenceEnd(chunk);
                if (lastSentenceEnd > 0 && lastSentenceEnd < chunk.Length - 1)
                {
                    chunk = chunk.Substring(0, lastSentenceEnd + 1).Trim();
                }

                if (string.IsNullOrWhiteSpace(chunk))
                {
                    chunk = _embeddingService.BuildPartialContent(remainingText);
                }

                chunks.Add(chunk);
                // Removes chunk.Length characters from the front, treating the chunk as a prefix
                // of remainingText. Trim then drops the whitespace left at the cut.
                remainingText = remainingText.Substring(chunk.Length).Trim();
            }

            return chunks;
        }

        /// <summary>
        /// Copies metadata only; the caller's loop sets Id, ExtractedContent, ContentEmbedding and
        /// IsVectorized. TotalChunks and ParentDocumentId are copied from the original after the
        /// loop has already set them on chunk 0.
        /// </summary>
        private static DocumentIndex CloneDocumentForChunk(DocumentIndex original, int chunkIndex)
        {
            return new DocumentIndex
            {
                UserId = original.UserId,
                DriveId = original.DriveId,
                DriveItemId = original.DriveItemId,
                ParentFolderId = original.ParentFolderId,
                FileName = original.FileName,
                FileSize = original.FileSize,
                MimeType = original.MimeType,
                FileExtension = original.FileExtension,
                WebUrl = original.WebUrl,
                CreatedDateTime = original.CreatedDateTime,
                LastModifiedDateTime = original.LastModifiedDateTime,
                CreatedBy = original.CreatedBy,
                LastModifiedBy = original.LastModifiedBy,
                CustomerName = original.CustomerName,
                TeamName = original.TeamName,
                ChannelName = original.ChannelName,
                IndexedDateTime = original.IndexedDateTime,
                LastSyncDateTime = original.LastSyncDateTime,
                ChunkIndex = chunkIndex,
                TotalChunks = original.TotalChunks,
                ParentDocumentId = original.ParentDocumentId
            };
        }

        /// <summary>
        /// Drops the last underscore-separated part only when it parses as an int and there are at
        /// least three parts. So "a_b_3" gives "a_b", while "a_3" and "a_b_c" come back unchanged.
        /// </summary>
        private static string GetBaseId(string id)
        {
            var parts = id.Split('_');
            if (parts.Length >= 2 && int.TryParse(parts.Last(), out _) && parts.Length > 2)
            {
                return string.Join("_", parts.Take(parts.Length - 1));
            }
            return id;
        }

        /// <summary>
        /// Returns the highest index of '.', '!' or '?', or -1 when none occurs. A decimal point
        /// counts as a sentence end too.
        /// </summary>
        private static int FindLastSentenceEnd(string text)
        {
            if (string.IsNullOrEmpty(text)) return -1;

            var lastPeriod = text.LastIndexOf('.');
            var lastExclamation = text.LastIndexOf('!');
            var lastQuestion = text.LastIndexOf('?');

            return Math.Max(lastPeriod, Math.Max(lastExclamation, lastQuestion));
        }

        /// <summary>
        /// Order matters. Images go before the link rule so "![alt](src)" does not leave "!alt",
        /// and links become their text before bare URLs are stripped, because the URL pattern would
        /// otherwise swallow the closing parenthesis. Remaining tags become spaces, and the last
        /// pass collapses all whitespace to single spaces.
        /// </summary>
        private static string CleanTextForEmbedding(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;

            text = Regex.Replace(text, @"!\[.*?\]\(.*?\)", string.Empty);
            text = Regex.Replace(text, @"<img[^>]*>", string.Empty, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\[([^\]]+)\]\([^\)]+\)", "$1");
            text = Regex.Replace(text, @"<[^>]+>", " ");
            text = Regex.Replace(text, @"https?://\S+", string.Empty);
            text = Regex.Replace(text, @"data:[^;]+;base64,[A-Za-z0-9+/=]+", string.Empty);
            text = Regex.Replace(text, @"\s+", " ");

            return text.Trim();
        }
    }
}
