using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// One-time scheduler task that runs a bulk "enable archive" operation and exits.
    /// When the run completes, the task deletes its own schedule via
    /// <see cref="ISchedulerController.DeleteSchedule"/> so the schedule list stays clean.
    /// </summary>
    public class EnableMailboxArchiveTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE";

        // Param keys read from the schedule's task parameters.
        /// <summary>The Exchange organization item id.</summary>
        public const string ItemIdParam = "ITEM_ID";
        /// <summary>Comma-delimited list of account id values.</summary>
        public const string AccountIdsParam = "ACCOUNT_IDS";
        /// <summary>Boolean flag: enable auto-expanding archive.</summary>
        public const string EnableAutoExpandingArchiveParam = "ENABLE_AUTO_EXPANDING_ARCHIVE";
        /// <summary>Integer ID of the actor that originated the action.</summary>
        public const string CreatedByParam = "CREATED_BY";

        /// <summary>
        /// A bulk run over many mailboxes can take hours. 14400 seconds is 4 × 3600.
        /// </summary>
        public const int MaxExecutionSeconds = 14400; // 4 hours

        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public EnableMailboxArchiveTask(
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager)
        {
            _exchangeOnlineController = exchangeOnlineController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Parses the comma-delimited account-id parameter into a typed int list. Defensive about
        /// whitespace and empty segments so a stray trailing comma doesn't blow up the run.
        /// </summary>
        public static List<int> ParseAccountIds(string value)
        {
            // Null is treated as empty, so a missing parameter yields an empty list rather than an
            // exception. For example, " 12, ,7," gives [12, 7]. A segment that is not an integer
            // still throws FormatException.
            return (value ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(x => x.Length > 0)
                .Select(x => Convert.ToInt32(x, CultureInfo.InvariantCulture))
                .ToList();
        }

        public override Task DoWorkAsync()
        {
            // try/finally guarantees that even if the work throws, the one-time schedule is deleted.
            var topTask = _taskManager.TopTask;
            // Each parameter parse sits inside the try, so a missing or malformed value is logged
            // as an error and the schedule is still removed.
            try
            {
                var itemId = Convert.ToInt32(
                    topTask.GetParamValue(ItemIdParam),
                    CultureInfo.InvariantCulture);
                var accountIds = ParseAccountIds(topTask.GetParamValue(AccountIdsParam)?.ToString());
                var enableAuto = Convert.ToBoolean(
                    topTask.GetParamValue(EnableAutoExpandingArchiveParam),
                    CultureInfo.InvariantCulture);
                var createdBy = Convert.ToInt32(
                    topTask.GetParamValue(CreatedByParam),
                    CultureInfo.InvariantCulture);

                _exchangeOnlineController.Value.RunEnableArchiveForMultipleMailboxes(
                    itemId, accountIds, enableAuto, createdBy);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates; the schedule is still deleted in the finally block.
                throw;
            }
            catch (Exception ex)
            {
                // General failures are logged and swallowed rather than rethrown, so the scheduler
                // sees a normal completion.
                _taskManager.WriteError(ex, "Bulk enable archive task failed.");
            }
            finally
            {
                try
                {
                    // This runs on success, on failure and on cancellation, so the one-time
                    // schedule never fires a second time.
                    _schedulerController.Value.DeleteSchedule(topTask.ScheduleId);
                }
                catch (Exception cleanupEx)
                {
                    // Best-effort cleanup.
                    _taskManager.WriteWarning(
                        cleanupEx,
                        "Could not delete the one-time enable-archive schedule {0}.",
                        topTask.ScheduleId.ToString(CultureInfo.InvariantCulture));
                }
            }

            // The work runs synchronously, and the method returns an already completed task.
            return Task.CompletedTask;
        }
    }
}
