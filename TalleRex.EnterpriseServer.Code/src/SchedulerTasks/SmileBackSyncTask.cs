using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Synchronization task for SmileBack integration.
    /// Fetches SmileBack report data for a rolling window and logs the resulting metrics.
    /// </summary>
    public class SmileBackSyncTask : SchedulerTask
    {
        private readonly Defer<ISmileBackController> smileBackController;
        private readonly ITaskManager taskManager;

        // ========================================================
        // CONSTANTS
        // ========================================================

        /// <summary>Task category for logging.</summary>
        private const string TaskCategory = "SMILEBACK_SYNC";

        /// <summary>Task action for synchronization.</summary>
        private const string SyncAction = "SYNC_DATA";

        /// <summary>
        /// Default number of days to sync if not otherwise configured.
        /// This is the rolling date range - a 30-day window ending today.
        /// </summary>
        private const int DefaultDaysToSync = 30;

        public SmileBackSyncTask(
            Defer<ISmileBackController> smileBackController,
            ITaskManager taskManager)
        {
            this.smileBackController = smileBackController;
            this.taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            using var task = taskManager.StartTask(TaskCategory, SyncAction);

            try
            {
                // Logged in local server time, matching the local-date window computed below.
                taskManager.Write($"SmileBack sync started at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");

                // Check if integration is enabled
                if (!smileBackController.Value.IsIntegrationEnabled())
                {
                    taskManager.WriteWarning("SmileBack integration is disabled. Skipping sync.");
                    return;
                }

                // Calculate date range for sync
                // Always use a rolling window: 30 days back from today through end of today
                // This ensures we always get the most recent ongoing data

                // End date is always end of today
                DateTime endDate = DateTimeOffset.Now.Date.AddDays(1).AddSeconds(-1);

                // Start date is always 30 days back from today (midnight local time)
                DateTime startDate = DateTimeOffset.Now.Date.AddDays(-(DefaultDaysToSync - 1));

                taskManager.Write($"Syncing SmileBack data for period: {startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}");

                // Clean up old records first (keep last 7 days)
                int deletedCount = await smileBackController.Value.CleanupOldRecordsAsync(daysToKeep: 7);
                if (deletedCount > 0)
                {
                    taskManager.Write($"Cleaned up {deletedCount} old SmileBack history records.");
                }

                // Fetch report data
                var reportData = await smileBackController.Value.GetReportData(startDate, endDate, null);

                // Null is treated as "no data yet", logged as a warning, and does not fail the
                // task.
                if (reportData != null)
                {
                    taskManager.Write("SmileBack sync completed successfully.");
                    taskManager.Write($"  - Total Reviews: {reportData.TotalReviewsCount}");
                    taskManager.Write($"  - Rated Reviews: {reportData.RatedReviewsCount}");
                    // Invariant culture keeps the log format the same on any server locale, e.g.
                    // 87.50%.
                    taskManager.Write("  - Rated Percentage: " + reportData.RatedPercentage.ToString("F2", CultureInfo.InvariantCulture) + "%");
                    taskManager.Write("  - Score: " + reportData.Score.ToString("F2", CultureInfo.InvariantCulture));
                }
                else
                {
                    taskManager.WriteWarning("SmileBack sync returned no data or data fetch is in progress.");
                }

                taskManager.Write($"SmileBack sync finished at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged as a plain line, not an error, and then rethrown.
                taskManager.Write("SmileBack sync task was cancelled");
                throw;
            }
            catch (Exception exception)
            {
                taskManager.WriteError(exception, "Failed to execute SmileBack sync task");
                throw;
            }
        }
    }
}
