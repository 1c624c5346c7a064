/*
 * Deletes every audit log archive record up to the end of the day a configured number of days ago,
 * with no item, source, task or severity filter. Parameters are read first, and a bad value ends
 * the run with an error. The computed dates and timeout are logged before the single deletion, and
 * its removed count is written on success.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CleanAuditLogArchiveTask : SchedulerTask
    {
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly IAuditLogArchiveController _auditLogArchiveController;

        public CleanAuditLogArchiveTask(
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
            await Task.CompletedTask;
            var startDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Local);
            var endDate = DateTime.Now;
            // Truncating to midnight, adding a day and taking one second back gives 23:59:59
            // today; NUMBER_OF_DAYS = 7 then moves it to 23:59:59 seven days ago, and 0 keeps the
            // whole of today in range.
            endDate = endDate.Date;
            endDate = endDate.AddDays(1);
            endDate = endDate.AddSeconds(-1);

            int numOfDays;
            int timeout;

            // read parameters
            try
            {
                // Parsed with the invariant culture so the number does not depend on the server's
                // regional settings; a null value reads as 0.
                numOfDays = Convert.ToInt32(_taskManager.TopTask.GetParamValue("NUMBER_OF_DAYS"), CultureInfo.InvariantCulture);
                endDate = endDate.AddDays(-1 * numOfDays);
                timeout = _taskManager.TopTask.MaximumExecutionTime;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Some parameters are absent or have incorrect value.");
                return;
            }

            try
            {
                // add item name
                _taskManager.ItemName = _taskManager.TopTask.ItemName + " (CLEAN AUDIT LOG ARCHIVE)";

                _taskManager.WriteParameter("SecurityContextUserId", _securityContext.User.UserId);
                _taskManager.WriteParameter("StartDate", startDate);
                _taskManager.WriteParameter("EndDate", endDate);
                _taskManager.WriteParameter("Timeout", timeout);

                var removedRecords = _auditLogArchiveController.DeleteAuditLogRecords(
                    _securityContext.User.UserId,
                    1,
                    0,
                    "",
                    startDate,
                    endDate,
                    -1,
                    "",
                    "",
                    timeout);

                _taskManager.Write($"Clean Audit Log Archive task finished successfully. {removedRecords} records removed");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to clean Audit Log Archive.");
            }
        }
    }
}
