using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Deletes live audit log records older than NUMBER_OF_DAYS, narrowed by item, source and task
    /// names, once per selected severity (SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED).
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

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            // The lower bound lies far in the past, so every record up to the cutoff qualifies.
            var startDate = new DateTime(1900, 1, 1);
            var endDate = DateTime.Now;
            int timeout;
            string sourceName, taskName, itemName;
            bool includeInformation, includeWarning, includeError;

            // Any missing or malformed parameter ends the task here, before anything is deleted.
            try
            {
                endDate = endDate.AddDays(-1 * Convert.ToInt32(_taskManager.TopTask.GetParamValue("NUMBER_OF_DAYS")));
                timeout = _taskManager.TopTask.MaximumExecutionTime;
                sourceName = (string)_taskManager.TopTask.GetParamValue("SOURCE_NAME");
                taskName = (string)_taskManager.TopTask.GetParamValue("TASK_NAME");
                itemName = (string)_taskManager.TopTask.GetParamValue("ITEM_NAME");
                includeInformation = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_INFORMATION"));
                includeWarning = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_WARNING"));
                includeError = Convert.ToBoolean(_taskManager.TopTask.GetParamValue("INCLUDE_ERROR"));
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Some parameters are absent or have incorrect value.");
                return;
            }

            try
            {
                _taskManager.ItemName = _taskManager.TopTask.ItemName + " (CLEAN AUDIT LOG ADVANCED)";

                // No severity selected: one call with -1, which removes records of every severity.
                // Otherwise one call per selected level: 0 information, 1 warning, 2 error.
                var levels = new List<(bool Selected, int Severity, string Name)>
                {
                    (!includeInformation && !includeWarning && !includeError, -1, "without Severity Level"),
                    (includeInformation, 0, "Information Level"),
                    (includeWarning, 1, "Warning Level"),
                    (includeError, 2, "Error level"),
                };
                foreach (var level in levels.Where(l => l.Selected))
                {
                    var removedRecords = _auditLogController.DeleteAuditLogRecords(new AuditLogClearFilter
                    {
                        UserId = 1,
                        ItemId = 0,
                        ItemName = itemName,
                        StartDate = startDate,
                        EndDate = endDate,
                        SeverityId = level.Severity,
                        SourceName = sourceName,
                        TaskName = taskName
                    }, timeout);
                    _taskManager.Write($"Clean Audit Log Advanced {level.Name} task finished successfully. {removedRecords} records removed");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to clean audit log advanced.");
            }
        }
    }
}
