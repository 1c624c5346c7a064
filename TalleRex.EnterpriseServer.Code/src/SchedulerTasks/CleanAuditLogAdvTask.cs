/*
 * Deletes audit log records older than a configured number of days, driven by the parameters of
 * the scheduler's top task. DoWorkAsync first reads every parameter inside its own try block. A
 * read failure is written as a task error and nothing is deleted. Only after that does it build
 * AuditLogClearFilter objects and pass each one, with the task's maximum execution time, to the
 * audit log controller. Counts and failures go to the task manager's log and are not thrown to the
 * caller.
 */
using System;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Deletes audit log records older than NUMBER_OF_DAYS, filtered by item, source and task
    /// names, and optionally by severity.
    /// </summary>
    public class CleanAuditLogAdvTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly IAuditLogController _auditLogController;

        public CleanAuditLogAdvTask(ITaskManager taskManager, IAuditLogController auditLogController)
        {
            _taskManager = taskManager;
            _auditLogController = auditLogController;
        }

        /// <summary>
        /// The only await is on an already completed task, so the whole body runs synchronously
        /// before the returned task completes.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            int numberOfDays;
            // The lower bound lies far in the past, so every record up to dateTo qualifies.
            var dateFrom = new DateTime(1900, 1, 1);
            var dateTo = DateTime.Now;
            var maximumExecutionTime = 0;
            var sourceName = string.Empty;
            var taskName = string.Empty;
            var itemName = string.Empty;
            bool includeInfo, includeWarn, includeError;

            // Any missing or malformed parameter ends the task here, before anything is deleted.
            try
            {
                numberOfDays = Convert.ToInt32(_taskManager.TopTask.GetParamValue("NUMBER_OF_DAYS"));
                // The cut-off keeps the time of day. With 30 days at 14:00, records up to 14:00
                // thirty days ago go.
                dateTo = dateTo.AddDays(-1 * numberOfDays);
                // The top task's own maximum execution time is passed unchanged to every delete
                // call below.
                maximumExecutionTime = _taskManager.TopTask.MaximumExecutionTime;
                // Each name is read with a direct cast, so a parameter holding a non-string value
                // throws InvalidCastException and ends up in the catch below.
                sourceName = (string)_taskManager.TopTask.GetParamValue("SOURCE_NAME");
                taskName = (string)_taskManager.TopTask.GetParamValue("TASK_NAME");
                itemName = (string)_taskManager.TopTask.GetParamValue("ITEM_NAME");
                // Convert.ToBoolean accepts text such as "True" or "false" in any case. Other
                // text, such as "1", throws FormatException and stops the task in the catch.
                includeInfo = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_INFORMATION"));
                includeWarn = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_WARNING"));
                includeError = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_ERROR"));
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Some parameters are absent or have incorrect value.");
                return;
            }

            // Holds only the count from the most recent delete call. It is reassigned, not summed,
            // so each message reports the count for its own level alone.
            var success = 0;
            try
            {
                // Adds a suffix to the top task's item name for the log entries written below. For
                // example, an item "Nightly" appears as "Nightly (CLEAN AUDIT LOG ADVANCED)".
                _taskManager.ItemName = _taskManager.TopTask.ItemName + " (CLEAN AUDIT LOG ADVANCED)";
                // With no severity selected, one call passes -1, which is logged as without
                // severity level.
                if (!includeInfo && !includeWarn && !includeError)
                {
                    // Every filter in this method uses the same names, date range, UserId 1 and
                    // ItemId 0. Only SeverityId differs between the four possible calls.
                    success = _auditLogController.DeleteAuditLogRecords(new AuditLogClearFilter { UserId = 1, ItemId = 0, ItemName = itemName,
                            StartDate = dateFrom, EndDate = dateTo, SeverityId = -1, SourceName = sourceName, TaskName = taskName }, maximumExecutionTime);
                    _taskManager.Write(
                        string.Format("Clean Audit Log Advanced without Severity Level task finished successfully. {0} records removed",
                            success));
                }
                else
                {
                    // Otherwise there is one call per selected level: 0 information, 1 warning, 2
                    // error. Each count is logged right after its call.
                    if (includeInfo)
                    {
                        success = _auditLogController.DeleteAuditLogRecords(new AuditLogClearFilter { UserId = 1, ItemId = 0, ItemName = itemName,
                                StartDate = dateFrom, EndDate = dateTo, SeverityId = 0, SourceName = sourceName, TaskName = taskName }, maximumExecutionTime);
                        _taskManager.Write(
                            string.Format("Clean Audit Log Advanced Information Level task finished successfully. {0} records removed",
                                success));
                    }
                    if (includeWarn)
                    {
                        success = _auditLogController.DeleteAuditLogRecords(new AuditLogClearFilter { UserId = 1, ItemId = 0, ItemName = itemName,
                                StartDate = dateFrom, EndDate = dateTo, SeverityId = 1, SourceName = sourceName, TaskName = taskName }, maximumExecutionTime);
                        _taskManager.Write(
                            string.Format("Clean Audit Log Advanced Warning Level task finished successfully. {0} records removed",
                                success));
                    }
                    if (includeError)
                    {
                        success = _auditLogController.DeleteAuditLogRecords(new AuditLogClearFilter { UserId = 1, ItemId = 0, ItemName = itemName,
                                StartDate = dateFrom, EndDate = dateTo, SeverityId = 2, SourceName = sourceName, TaskName = taskName }, maximumExecutionTime);
                        _taskManager.Write(
                            string.Format("Clean Audit Log Advanced Error level task finished successfully. {0} records removed",
                                success));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in any delete call skips the remaining levels. Records removed by
                // earlier calls stay removed, and their counts have already been logged.
                _taskManager.WriteError(ex, "Failed to clean audit log advanced.");
            }
        }
    }
}
