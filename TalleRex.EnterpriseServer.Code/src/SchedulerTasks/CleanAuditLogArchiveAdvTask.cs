/*
 * Deletes audit log archive records older than a configured number of days, narrowed by item,
 * source and task name and optionally by severity. DoWorkAsync reads every parameter from the
 * scheduler's top task first. Any failure there is logged and ends the run before anything is
 * deleted. It then makes either one deletion with no severity filter or one deletion per selected
 * severity, writing the removed count after each call. Cancellation is passed on to the caller,
 * while any other failure is logged as a task error.
 */
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CleanAuditLogArchiveAdvTask : SchedulerTask
    {
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly IAuditLogArchiveController _auditLogArchiveController;

        public CleanAuditLogArchiveAdvTask(
            SecurityContext securityContext,
            ITaskManager taskManager,
            IAuditLogArchiveController auditLogArchiveController)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _auditLogArchiveController = auditLogArchiveController;
        }

        public override async Task DoWorkAsync()
        {
            // The awaited task is already complete, so the whole body runs synchronously on the
            // caller's thread.
            await Task.CompletedTask;
            var startDate = new DateTime(1900, 1, 1);
            var endDate = DateTime.Now;

            int numOfDays;
            int timeout;
            string sourceName;
            string taskName;
            string itemName;
            bool includeInformation;
            bool includeWarning;
            bool includeError;

            // read parameters
            try
            {
                // Convert turns a null parameter value into 0 or false, so NUMBER_OF_DAYS reads as
                // zero days and an INCLUDE_* flag as an excluded level; text that cannot be parsed
                // throws and lands in the catch below.
                numOfDays = Convert.ToInt32(_taskManager.TopTask.GetParamValue("NUMBER_OF_DAYS"));
                // The cutoff keeps the current time of day: with NUMBER_OF_DAYS = 30 at 14:20,
                // records up to 14:20 thirty days ago fall in range, and a negative value moves
                // the cutoff into the future.
                endDate = endDate.AddDays(-1 * numOfDays);
                // The task's maximum execution time is passed to every deletion below as its
                // timeout.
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
                // add item name
                _taskManager.ItemName = _taskManager.TopTask.ItemName + " (CLEAN AUDIT LOG ARCHIVE ADVANCED)";

                // With no severity flag set, one call with severity -1 is made in place of the
                // per-level calls, and the method returns so none of the blocks below run.
                if (!includeInformation && !includeWarning && !includeError)
                {
                    var removedRecords = _auditLogArchiveController.DeleteAuditLogRecords(
                        _securityContext.User.UserId,
                        1,
                        0,
                        itemName,
                        startDate,
                        endDate,
                        -1,
                        sourceName,
                        taskName,
                        timeout
                    );

                    _taskManager.Write($"Clean Audit Log Archive Advanced without Severity Level task finished successfully. {removedRecords} records removed");

                    return;
                }

                // The three levels are checked independently and each makes its own deletion with
                // 0, 1 or 2 as the severity; if a later call throws, deletions already made by
                // earlier ones stay and only the failure is logged.
                if (includeInformation)
                {
                    var removedRecords = _auditLogArchiveController.DeleteAuditLogRecords(
                        _securityContext.User.UserId,
                        1,
                        0,
                        itemName,
                        startDate,
                        endDate,
                        0,
                        sourceName,
                        taskName,
                        timeout
                    );

                    _taskManager.Write($"Clean Audit Log Archive Advanced Information Level task finished successfully. {removedRecords} records removed");
                }

                if (includeWarning)
                {
                    var removedRecords = _auditLogArchiveController.DeleteAuditLogRecords(
                        _securityContext.User.UserId,
                        1,
                        0,
                        itemName,
                        startDate,
                        endDate,
                        1,
                        sourceName,
                        taskName,
                        timeout
                        );

                    _taskManager.Write($"Clean Audit Log Archive Advanced Warning Level task finished successfully. {removedRecords} records removed");
                }

                if (includeError)
                {
                    var removedRecords = _auditLogArchiveController.DeleteAuditLogRecords(
                        _securityContext.User.UserId,
                        1,
                        0,
                        itemName,
                        startDate,
                        endDate,
                        2,
                        sourceName,
                        taskName,
                        timeout
                    );

                    _taskManager.Write($"Clean Audit Log Archive Advanced Error level task finished successfully. {removedRecords} records removed");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to clean Audit Log Archive advanced.");
            }
        }
    }
}
