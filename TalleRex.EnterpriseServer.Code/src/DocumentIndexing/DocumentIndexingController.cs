/*
 * Keeps a vector search index of team channel files in step with the files each user's documents
 * settings point to, and records per-file progress in the DocumentIndexState tracking table. The
 * batch methods walk the users returned by GetUsersWithDocumentsAsync and pass each one to
 * IndexUserDocumentsAsync. That method sends each file to IndexSingleDocumentAsync, which decides
 * whether to skip, extracts text, vectorizes, uploads through the connector and then writes the
 * tracking row. Sync runs indexing first and then removes index entries whose files no longer
 * exist. The index key "{userId}_{DriveItemId}" is built separately for indexing and for removal,
 * so both forms must stay identical.
 */
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing;

/// <summary>
///     Main controller for document indexing operations.
///     Orchestrates document fetching, content extraction, vectorization, and index management.
/// </summary>
public class DocumentIndexingController : IDocumentIndexingController
{
    /// <summary>
    /// Receives the vectorized entries on upload and the removal calls; keys are the
    /// "{userId}_{DriveItemId}" strings built in this class.
    /// </summary>
    private readonly IDocumentIndexConnector _indexConnector;
    private readonly IDocumentVectorizeService _vectorizeService;
    private readonly IDocumentContentExtractor _contentExtractor;
    private readonly IDocumentIndexClient _indexClient;
    private readonly IDocumentsController _documentsController;
    private readonly IUserController _userController;
    /// <summary>
    /// Each method that creates a context here disposes it before returning.
    /// UpdateDocumentStateAsync borrows the caller's context instead of creating one.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;
    /// <summary>
    /// Receives all progress, warning and error output; errors from the per-file and per-user loops
    /// are logged here instead of being thrown.
    /// </summary>
    private readonly ITaskManager _taskManager;

    public DocumentIndexingController(
        IDocumentsController documentsController,
        IDocumentIndexConnector indexConnector,
        IDocumentVectorizeService vectorizeService,
        IDocumentContentExtractor contentExtractor,
        IDocumentIndexClient indexClient,
        IUserController userController,
        IDbContextFactory dbContextFactory,
        ITaskManager taskManager
    )
    {
        _documentsController = documentsController;
        _indexConnector = indexConnector;
        _vectorizeService = vectorizeService;
        _contentExtractor = contentExtractor;
        _indexClient = indexClient;
        _userController = userController;
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
    }

    /// <summary>
    /// IndexDocumentAsync, RemoveDocumentFromIndexAsync and GetIndexingStatusAsync return early
    /// when this is false. The batch, sync and reindex methods do not check it themselves.
    /// </summary>
    public bool IsDocumentIndexingConfigured()
        => _indexClient.IsConfigured();

    /// <summary>
    ///     Indexes all documents for a specific user.
    /// </summary>
    public async Task<DocumentIndexingResult> IndexUserDocumentsAsync(int userId, CancellationToken cancellationToken)
    {
        // Counters start at zero. On the early return for an unconfigured user this object comes
        // back with no Duration set.
        DocumentIndexingResult result = new();
        Stopwatch stopwatch = Stopwatch.StartNew();

        // The outer catch records failures in settings lookup, user lookup or document listing as
        // an error message instead of throwing. Per-file failures are caught separately below so
        // that one bad file does not end the loop.
        try
        {
            _taskManager.Write($"Starting document indexing for user {userId}");

            // Get user's document profile configuration
            UserSettings teamSettings = _documentsController.GetTeamSettings(userId);
            // A null settings object and an empty drive ID both mean there is nothing to index.
            // The null-conditional indexer is what keeps null settings from throwing here.
            if (string.IsNullOrEmpty(teamSettings?[UserSettings.DOCUMENTS_USER_DRIVE_ID]))
            {
                _taskManager.Write($"User {userId} has no documentation configured, skipping");
                return result;
            }

            UserInfoInternal user = _userController.GetUserInternally(userId);
            string teamName = teamSettings[UserSettings.DOCUMENTS_USER_TEAM_DISPLAY_NAME];
            string channelName = teamSettings[UserSettings.DOCUMENTS_USER_CHANNEL_DISPLAY_NAME];

            // Get all documents
            TeamChannelDocumentExt[] allDocuments = await _documentsController.GetAllTeamsChannelDocuments(userId);
            // Folders are dropped, so only files are counted, indexed or reported in the log line
            // below.
            List<TeamChannelDocumentExt> files = allDocuments.Where(d => !d.IsFolder).ToList();

            _taskManager.Write($"Found {files.Count} files for user {userId}");

            foreach (TeamChannelDocumentExt file in files)
            {
                // The OperationCanceledException thrown here is outside the per-file try, so the
                // outer catch takes it. The method then still returns a result, with the
                // cancellation message in Errors.
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // True means the file was uploaded. False means it was unchanged or over the
                    // size limit, and both count as Skipped. Any exception counts as Failed.
                    bool indexed = await IndexSingleDocumentAsync(
                        userId,
                        user.Username,
                        teamSettings,
                        teamName,
                        channelName,
                        file,
                        result,
                        cancellationToken
                    );

                    if (indexed)
                        result.DocumentsIndexed++;
                    else
                        result.DocumentsSkipped++;
                }
                catch (Exception ex)
                {
                    // The failure is counted and recorded, and the loop moves on to the next file.
                    // The file's tracking row is left as it was, so the next run tries it again.
                    result.DocumentsFailed++;
                    result.Errors.Add($"Failed to index {file.Name}: {ex.Message}");
                    _taskManager.WriteError(ex, $"Error indexing document {file.DriveItemId}");
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error during document indexing for user {userId}");
            result.Errors.Add(ex.Message);
        }

        // Duration covers the whole run for this user, including files that failed.
        stopwatch.Stop();
        result.Duration = stopwatch.Elapsed;

        _taskManager.Write($"Document indexing complete for user {userId}: " +
                           $"Indexed={result.DocumentsIndexed}, Skipped={result.DocumentsSkipped}, " +
                           $"Failed={result.DocumentsFailed}, Duration={result.Duration}");

        return result;
    }

    /// <summary>
    ///     Indexes a single document with content extraction and vectorization.
    /// </summary>
    private async Task<bool> IndexSingleDocumentAsync(
        int userId,
        string userName,
        UserSettings teamSettings,
        string teamName,
        string channelName,
        TeamChannelDocumentExt document,
        DocumentIndexingResult result,
        CancellationToken cancellationToken,
        bool forceReindex = false
    )
    {
        // The context is owned by this call and is disposed in the finally block. It is handed to
        // UpdateDocumentStateAsync, so the tracking row is read and saved on this same context.
        EnterpriseServerContext db = _dbContextFactory.Create();

        try
        {
            // Check if document has been indexed and if it has changed
            DocumentIndexStateEntity? existingState = await db.DocumentIndexState
                .FirstOrDefaultAsync(s => s.UserID == userId && s.DriveItemId == document.DriveItemId,
                    cancellationToken);

            // Only a row already marked Indexed can cause a skip, and only when not forced. Rows
            // in Skipped, Deleted or any other status are always processed again.
            if (!forceReindex && existingState is
                {
                    IndexStatus: (int)DocumentIndexStatus.Indexed
                })
            {
                // Check if document has been modified since last index
                DateTimeOffset lastModified = existingState.LastModifiedDateTime;
                // Example: stored 10:00 and file 10:00 means skip; file 10:05 means reindex. A
                // null file date makes this lifted comparison false, so such a file is reindexed
                // on every run.
                if (document.LastModifiedDateTime <= lastModified)
                {
                    // Document hasn't changed, skip
                    return false;
                }
            }

            // Get max file size from policy
            int maxFileSizeMb = _userController.GetUserSettings(1, 1, UserSettings.DOCUMENT_INDEXING_POLICY)
                ?.GetInt(UserSettings.DOCUMENT_INDEXING_MAX_FILE_SIZE_MB,
                    UserSettings.DocumentIndexingPolicy_MaxFileSizeMb_DefaultValue) ?? 50;

            // Check file size
            if (document.Size > maxFileSizeMb * 1024 * 1024)
            {
                _taskManager.Write(
                    $"Skipping {document.Name}: file size exceeds limit ({document.Size / 1024 / 1024}MB > {maxFileSizeMb}MB)");

                // A Skipped row does not satisfy the up-to-date check above, so an oversized file
                // is checked again on every run.
                await UpdateDocumentStateAsync(db, userId, document, DocumentIndexStatus.Skipped,
                    "File size exceeds limit");
                return false;
            }

            // Extract content
            string extractedText = string.Empty;
            // Unsupported types are still indexed, with empty ExtractedContent, so their metadata
            // remains searchable.
            if (_contentExtractor.IsSupportedFileType(document.MimeType, document.Name))
            {
                // A failed download or extraction only produces a warning. extractedText stays
                // empty and indexing continues with metadata only.
                try
                {
                    byte[] fileContent = await _documentsController.DownloadTeamsChannelDocument(userId, document.DriveItemId);
                    extractedText = await _contentExtractor.ExtractTextAsync(
                        fileContent, document.MimeType, document.Name);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"Could not extract text from {document.Name}: {ex.Message}");
                    // Continue without content extraction - metadata-only indexing
                }
            }

            // Create document index entry
            string docId = $"{userId}_{document.DriveItemId}";
            // The Id has the same "{userId}_{DriveItemId}" form that both removal methods rebuild;
            // for example, user 42 and item "abc" give "42_abc". If only one side changed,
            // removals would miss entries. Null dates become DateTimeOffset.MinValue and a null
            // MIME type becomes empty.
            DocumentIndex indexDoc = new()
            {
                Id = docId.ToString(),
                UserId = userId,
                DriveId = teamSettings[UserSettings.DOCUMENTS_USER_DRIVE_ID],
                DriveItemId = document.DriveItemId,
                ParentFolderId = document.ParentFolderId,
                FileName = document.Name,
                FileSize = document.Size,
                MimeType = document.MimeType ?? string.Empty,
                FileExtension = Path.GetExtension(document.Name) ?? string.Empty,
                ExtractedContent = extractedText,
                WebUrl = document.WebUrl,
                CreatedDateTime = document.CreatedDateTime ?? DateTimeOffset.MinValue,
                LastModifiedDateTime = document.LastModifiedDateTime ?? DateTimeOffset.MinValue,
                CreatedBy = document.CreatedEditor?.DisplayName,
                LastModifiedBy = document.LastModifiedEditor?.DisplayName,
                CustomerName = userName,
                TeamName = teamName,
                ChannelName = channelName,
                IndexedDateTime = DateTimeOffset.UtcNow
            };

            // Vectorize and upload
            List<DocumentIndex> vectorizedDocs = await _vectorizeService.VectorizeDocumentAsync(indexDoc);
            // The vectorizer returns a list, and the whole list is uploaded in one call. If the
            // upload throws, the tracking update below never runs, so the previous state stays and
            // the file is retried on the next run.
            await _indexConnector.AddOrUpdateDocumentsAsync(vectorizedDocs, cancellationToken);

            // Update tracking table
            await UpdateDocumentStateAsync(db, userId, document, DocumentIndexStatus.Indexed, null);

            // This is the only path that returns true, and it is reached only after both the
            // upload and the tracking save succeed.
            return true;
        }
        finally
        {
            db.Dispose();
        }
    }

    /// <summary>
    ///     Updates the document index state in the tracking table.
    /// </summary>
    private async Task UpdateDocumentStateAsync(
        EnterpriseServerContext db,
        int userId,
        TeamChannelDocumentExt document,
        DocumentIndexStatus status,
        string? error)
    {
        // Rows are keyed by user plus drive item, the same match used in IndexSingleDocumentAsync.
        // No cancellation token is passed to this query or to the save below.
        DocumentIndexStateEntity? existingState = await db.DocumentIndexState
            .FirstOrDefaultAsync(s => s.UserID == userId && s.DriveItemId == document.DriveItemId);

        if (existingState == null)
        {
            // A row is created the first time a file is seen. New rows get an empty DriveId.
            existingState = new DocumentIndexStateEntity
            {
                UserID = userId,
                DriveId = string.Empty,
                DriveItemId = document.DriveItemId,
                FileName = document.Name,
                IsFolder = document.IsFolder
            };
            db.DocumentIndexState.Add(existingState);
        }

        // This stored value is what the skip check compares against on the next run. A null file
        // date is stored as MinValue.
        existingState.LastModifiedDateTime = document.LastModifiedDateTime ?? DateTimeOffset.MinValue;
        existingState.LastIndexedDateTime = DateTimeOffset.UtcNow;
        existingState.IndexStatus = (int)status;
        existingState.LastError = error;

        // Saves immediately, so each processed file costs one database round trip.
        await db.SaveChangesAsync();
    }

    /// <summary>
    ///     Indexes all documents for all configured users.
    /// </summary>
    public async Task<DocumentIndexingResult> IndexAllUsersDocumentsAsync(CancellationToken cancellationToken)
    {
        // Per-user errors are absorbed inside IndexUserDocumentsAsync, so one failing user does
        // not stop the others.
        DocumentIndexingResult result = new();
        Stopwatch stopwatch = Stopwatch.StartNew();

        List<int> userIds = await GetUsersWithDocumentsAsync();
        _taskManager.Write($"Found {userIds.Count} users with documentation configured");

        foreach (int userId in userIds)
        {
            // Nothing in this method catches this check, so cancellation between users leaves it
            // as an exception and no totals are returned.
            cancellationToken.ThrowIfCancellationRequested();

            // DocumentsRemoved is not summed here because this path never removes anything.
            DocumentIndexingResult userResult = await IndexUserDocumentsAsync(userId, cancellationToken);
            result.DocumentsIndexed += userResult.DocumentsIndexed;
            result.DocumentsUpdated += userResult.DocumentsUpdated;
            result.DocumentsSkipped += userResult.DocumentsSkipped;
            result.DocumentsFailed += userResult.DocumentsFailed;
            result.Errors.AddRange(userResult.Errors);
        }

        stopwatch.Stop();
        result.Duration = stopwatch.Elapsed;

        return result;
    }

    /// <summary>
    ///     Synchronizes documents for a user, removing deleted documents from the index.
    /// </summary>
    public async Task<DocumentIndexingResult> SyncUserDocumentsAsync(int userId, CancellationToken cancellationToken)
    {
        // Indexing runs first and then removal. Removal lists the channel again instead of reusing
        // the listing made during indexing.
        DocumentIndexingResult result = new();
        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            // First index/update all documents
            DocumentIndexingResult indexResult = await IndexUserDocumentsAsync(userId, cancellationToken);
            result.DocumentsIndexed = indexResult.DocumentsIndexed;
            result.DocumentsUpdated = indexResult.DocumentsUpdated;
            result.DocumentsSkipped = indexResult.DocumentsSkipped;
            result.DocumentsFailed = indexResult.DocumentsFailed;
            result.Errors.AddRange(indexResult.Errors);

            // Then remove deleted documents
            await RemoveDeletedDocumentsAsync(userId, cancellationToken);
        }
        catch (Exception ex)
        {
            // Exceptions from RemoveDeletedDocumentsAsync end up here as a logged error and an
            // entry in Errors.
            _taskManager.WriteError(ex, $"Error during document sync for user {userId}");
            result.Errors.Add(ex.Message);
        }

        stopwatch.Stop();
        result.Duration = stopwatch.Elapsed;

        return result;
    }

    /// <summary>
    ///     Synchronizes documents for all users.
    /// </summary>
    public async Task<DocumentIndexingResult> SyncAllDocumentsAsync(CancellationToken cancellationToken)
    {
        // The same aggregation as IndexAllUsersDocumentsAsync, but each user goes through the sync
        // path. The cancellation check in the loop is likewise left uncaught.
        DocumentIndexingResult result = new();
        Stopwatch stopwatch = Stopwatch.StartNew();

        List<int> userIds = await GetUsersWithDocumentsAsync();
        _taskManager.Write($"Syncing documents for {userIds.Count} users");

        foreach (int userId in userIds)
        {
            cancellationToken.ThrowIfCancellationRequested();

            DocumentIndexingResult userResult = await SyncUserDocumentsAsync(userId, cancellationToken);
            result.DocumentsIndexed += userResult.DocumentsIndexed;
            result.DocumentsUpdated += userResult.DocumentsUpdated;
            result.DocumentsRemoved += userResult.DocumentsRemoved;
            result.DocumentsSkipped += userResult.DocumentsSkipped;
            result.DocumentsFailed += userResult.DocumentsFailed;
            result.Errors.AddRange(userResult.Errors);
        }

        stopwatch.Stop();
        result.Duration = stopwatch.Elapsed;

        return result;
    }

    /// <summary>
    ///     Removes documents that no longer exist from the search index.
    /// </summary>
    public async Task RemoveDeletedDocumentsAsync(int userId, CancellationToken cancellationToken)
    {
        // Compares the current channel files with tracking rows marked Indexed. Rows with no
        // matching file are removed from the index and marked Deleted. Example: tracked {A,B,C}
        // and current {A,C} removes only B. An empty listing removes every Indexed entry for the
        // user.
        EnterpriseServerContext db = _dbContextFactory.Create();

        try
        {
            // Get current documents from the team channel
            TeamChannelDocumentExt[] currentDocuments = await _documentsController.GetAllTeamsChannelDocuments(userId);
            // Folders are excluded the same way as in indexing, and the set gives constant-time
            // lookups for the comparison below.
            HashSet<string> currentDocIds = currentDocuments
                .Where(d => !d.IsFolder)
                .Select(d => d.DriveItemId)
                .ToHashSet();

            // Get indexed documents from tracking table
            List<DocumentIndexStateEntity> indexedDocs = await db.DocumentIndexState
                .Where(s => s.UserID == userId && s.IndexStatus == (int)DocumentIndexStatus.Indexed)
                .ToListAsync(cancellationToken);

            // Find documents to remove
            List<DocumentIndexStateEntity> docsToRemove = indexedDocs
                .Where(s => !currentDocIds.Contains(s.DriveItemId))
                .ToList();

            // With nothing to remove the method returns without saving; the finally block still
            // disposes the context.
            if (docsToRemove.Count == 0)
                return;

            _taskManager.Write($"Removing {docsToRemove.Count} deleted documents for user {userId}");

            foreach (DocumentIndexStateEntity doc in docsToRemove)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // If removing one entry fails, the failure is logged and the row stays Indexed, so
                // the next sync tries it again.
                try
                {
                    string docId = $"{userId}_{doc.DriveItemId}";
                    await _indexConnector.RemoveDocumentAsync(docId, cancellationToken);

                    // The status change is only tracked in memory until the save after the loop.
                    doc.IndexStatus = (int)DocumentIndexStatus.Deleted;
                    doc.LastIndexedDateTime = DateTimeOffset.UtcNow;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error removing deleted document {doc.DriveItemId}");
                }
            }

            // One save covers every status change made in the loop. A cancellation thrown mid-loop
            // skips this save, so rows already removed from the index keep their Indexed status
            // and are retried later.
            await db.SaveChangesAsync(cancellationToken);
        }
        finally
        {
            db.Dispose();
        }
    }

    /// <summary>
    ///     Reindexes a specific document.
    /// </summary>
    public async Task ReindexDocumentAsync(int userId, string driveItemId, CancellationToken cancellationToken)
    {
        // Unlike IndexDocumentAsync, this method catches nothing and does not check the drive ID
        // or the index configuration, so failures reach the caller.
        UserSettings teamSettings = _documentsController.GetTeamSettings(userId);
        UserInfoInternal user = _userController.GetUserInternally(userId);
        string teamName = teamSettings[UserSettings.DOCUMENTS_USER_TEAM_DISPLAY_NAME];
        string channelName = teamSettings[UserSettings.DOCUMENTS_USER_CHANNEL_DISPLAY_NAME];

        // Get the specific document
        TeamChannelDocumentExt[] documents = await _documentsController.GetAllTeamsChannelDocuments(userId);
        // Matches on DriveItemId across the whole listing, taking the first hit.
        TeamChannelDocumentExt? document = documents.FirstOrDefault(d => d.DriveItemId == driveItemId);

        // A missing file only produces a warning; its tracking row is left untouched.
        if (document == null)
        {
            _taskManager.WriteWarning($"Document {driveItemId} not found for user {userId}");
            return;
        }

        DocumentIndexingResult result = new();
        // forceReindex indexes it again even when it is unchanged and already Indexed.
        await IndexSingleDocumentAsync(userId, user.Username, teamSettings, teamName, channelName,
            document, result, cancellationToken, forceReindex: true);
    }

    /// <summary>
    ///     Indexes a single document with optional force reindex.
    /// </summary>
    public async Task<bool> IndexDocumentAsync(
        int userId,
        TeamChannelDocumentExt document,
        bool forceReindex,
        CancellationToken cancellationToken)
    {
        // False covers every non-indexed outcome: not configured, a folder, no drive ID,
        // unchanged, over the size limit, or an exception. The caller cannot tell these apart.
        if (!IsDocumentIndexingConfigured())
            return false;

        // Skip folders
        if (document.IsFolder)
            return false;

        try
        {
            UserSettings teamSettings = _documentsController.GetTeamSettings(userId);
            if (string.IsNullOrEmpty(teamSettings?[UserSettings.DOCUMENTS_USER_DRIVE_ID]))
                return false;

            UserInfoInternal user = _userController.GetUserInternally(userId);
            string teamName = teamSettings[UserSettings.DOCUMENTS_USER_TEAM_DISPLAY_NAME];
            string channelName = teamSettings[UserSettings.DOCUMENTS_USER_CHANNEL_DISPLAY_NAME];

            DocumentIndexingResult result = new();
            return await IndexSingleDocumentAsync(
                userId,
                user.Username,
                teamSettings,
                teamName,
                channelName,
                document,
                result,
                cancellationToken,
                forceReindex);
        }
        catch (Exception ex)
        {
            // The error is logged and turned into false rather than rethrown.
            _taskManager.WriteError(ex,
                $"Error indexing document {document.DriveItemId} for user {userId}");
            return false;
        }
    }

    /// <summary>
    ///     Removes a specific document from the search index.
    /// </summary>
    public async Task RemoveDocumentFromIndexAsync(int userId, string driveItemId, CancellationToken cancellationToken)
    {
        // No-op unless a tracking row exists with status Indexed. Files never indexed, files
        // skipped for size and files already deleted are left alone.
        if (!IsDocumentIndexingConfigured())
            return;

        try
        {
            using EnterpriseServerContext db = _dbContextFactory.Create();

            DocumentIndexStateEntity? docState = await db.DocumentIndexState
                .FirstOrDefaultAsync(s => s.UserID == userId && s.DriveItemId == driveItemId, cancellationToken);

            if (docState == null || docState.IndexStatus != (int)DocumentIndexStatus.Indexed)
                return;

            // Remove from search index
            string docKey = $"{userId}_{driveItemId}";
            // Uses the same key form that IndexSingleDocumentAsync gave the entry. If this throws,
            // the row stays Indexed because the save below is never reached.
            await _indexConnector.RemoveDocumentAsync(docKey, cancellationToken);

            // Update tracking status
            docState.IndexStatus = (int)DocumentIndexStatus.Deleted;
            docState.LastIndexedDateTime = DateTimeOffset.UtcNow;
            await db.SaveChangesAsync(cancellationToken);

            _taskManager.Write(
                $"Removed document {driveItemId} from index for user {userId}");
        }
        catch (Exception ex)
        {
            // Both connector and database failures are only logged; callers get no signal that
            // removal failed.
            _taskManager.WriteError(ex,
                $"Error removing document {driveItemId} from index for user {userId}");
        }
    }

    /// <summary>
    ///     Searches documents using vector search.
    /// </summary>
    public async Task<List<DocumentSearchResult>> SearchDocumentsAsync(
        string query,
        int topN,
        int? userIdFilter = null)
    {
        // Each hit is flattened into a DocumentSearchResult. Content is cut to 500 characters plus
        // "...", and a missing score becomes 0.
        var results = await _indexConnector.VectorSearchAsync(query, topN, userIdFilter);

        return results.Select(r => new DocumentSearchResult
        {
            DocumentId = r.Document.Id,
            FileName = r.Document.FileName,
            WebUrl = r.Document.WebUrl,
            ExtractedContent = TruncateContent(r.Document.ExtractedContent, 500),
            UserId = r.Document.UserId,
            CustomerName = r.Document.CustomerName,
            TeamName = r.Document.TeamName,
            Score = r.Score ?? 0
        }).ToList();
    }

    /// <summary>
    ///     Gets indexing status and statistics.
    /// </summary>
    public async Task<DocumentIndexingStatus> GetIndexingStatusAsync()
    {
        // When the client is not configured, only IsConfigured is set and every count keeps its
        // default.
        DocumentIndexingStatus status = new()
        {
            IsConfigured = _indexClient.IsConfigured()
        };

        if (!status.IsConfigured)
            return status;

        try
        {
            // These connector calls are given CancellationToken.None, so they cannot be cancelled
            // from here.
            status.TotalDocuments = await _indexConnector.GetDocumentCountAsync(CancellationToken.None);
            status.VectorizedDocuments = await _indexConnector.GetVectorizedDocumentCountAsync(CancellationToken.None);

            using EnterpriseServerContext db = _dbContextFactory.Create();
            // The Pending and Failed counts cover all users' rows in the tracking table.
            status.PendingDocuments = await db.DocumentIndexState
                .CountAsync(s => s.IndexStatus == (int)DocumentIndexStatus.Pending);
            status.FailedDocuments = await db.DocumentIndexState
                .CountAsync(s => s.IndexStatus == (int)DocumentIndexStatus.Failed);

            // Get last sync time
            status.LastSyncTime = await db.DocumentIndexState
                .Where(s => s.LastIndexedDateTime != null)
                .OrderByDescending(s => s.LastIndexedDateTime)
                .Select(s => s.LastIndexedDateTime)
                .FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            // A failure partway through keeps the fields already filled and still returns the
            // status.
            _taskManager.WriteError(ex, "Error getting indexing status");
        }

        return status;
    }

    /// <summary>
    ///     Gets all users who have document indexing configured.
    /// </summary>
    public async Task<List<int>> GetUsersWithDocumentsAsync()
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Get users with documents settings configured
        List<int> userIdsWithSettings = await db.UserSettings
            .Where(s => s.SettingsName == UserSettings.DOCUMENTS_USER_SETTINGS)
            .Select(s => s.UserID)
            .Distinct()
            .ToListAsync();

        // Filter to only those with drive ID set (actual documentation configured)
        List<int> result = new List<int>();
        // A settings row alone is not enough. The drive ID must be non-empty, the same test
        // IndexUserDocumentsAsync applies. Distinct above means each user's settings are read only
        // once.
        foreach (int userId in userIdsWithSettings)
        {
            string driveId = _documentsController.GetTeamSettings(userId)?[UserSettings.DOCUMENTS_USER_DRIVE_ID];
            if (!string.IsNullOrEmpty(driveId))
                result.Add(userId);
        }

        return result;
    }

    /// <summary>
    /// Example: 600 characters with maxLength 500 gives the first 500 plus "...", 503 in total.
    /// Exactly 500 characters, null or empty input is returned unchanged.
    /// </summary>
    private static string TruncateContent(string content, int maxLength)
    {
        if (string.IsNullOrEmpty(content) || content.Length <= maxLength)
            return content;

        return content.Substring(0, maxLength) + "...";
    }
}
