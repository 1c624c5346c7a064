/*
 * Synchronizes the document index in a scheduled run, first checking that indexing is configured
 * and skipping the run if it is not. After a full sync it logs the result counters and then each
 * reported error as a separate warning. Cancellation is logged and rethrown; any other exception
 * is logged as an error and not rethrown. The finally block writes the completion line on every
 * exit path, including the early skip.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class DocumentIndexSyncTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_DOCUMENT_INDEX_SYNC";

        private readonly Defer<IDocumentIndexingController> _documentIndexingController;
        private readonly ITaskManager _taskManager;

        public DocumentIndexSyncTask(Defer<IDocumentIndexingController> documentIndexingController, ITaskManager taskManager)
        {
            _documentIndexingController = documentIndexingController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Starting DocumentIndexSyncTask");

                var documentIndexingController = _documentIndexingController.Value;

                if (!documentIndexingController.IsDocumentIndexingConfigured())
                {
                    _taskManager.Write("Document indexing is not configured, skipping sync");
                    // Returning here still passes through finally, so "Completed
                    // DocumentIndexSyncTask" is logged even for a skipped run.
                    return;
                }

                // CancellationToken.None is passed, so this task gives the sync no cancellation
                // signal; an OperationCanceledException can only come from inside the call.
                var result = await documentIndexingController.SyncAllDocumentsAsync(CancellationToken.None);

                _taskManager.Write($"Document sync completed: " +
                    $"Indexed={result.DocumentsIndexed}, " +
                    $"Updated={result.DocumentsUpdated}, " +
                    $"Removed={result.DocumentsRemoved}, " +
                    $"Skipped={result.DocumentsSkipped}, " +
                    $"Failed={result.DocumentsFailed}, " +
                    $"Duration={result.Duration}");

                // Counters are logged first; the individual error texts follow only when the list
                // is non-empty.
                if (result.Errors.Count > 0)
                {
                    _taskManager.WriteWarning("Errors encountered during sync:");
                    foreach (var error in result.Errors)
                    {
                        _taskManager.WriteWarning($"  - {error}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _taskManager.Write("Document sync task was cancelled");
                // Rethrowing lets the caller observe the cancellation instead of treating the run
                // as completed.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error during document sync task");
            }
            finally
            {
                _taskManager.Write("Completed DocumentIndexSyncTask");
            }
        }
    }
}
