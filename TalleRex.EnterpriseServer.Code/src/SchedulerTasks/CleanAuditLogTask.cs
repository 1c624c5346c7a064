/*
 * Deletes audit log records up to the end of the day a configured number of days ago, taking the
 * current time from an injected clock. Before anything else it checks the audit log migration
 * state and skips the run while a migration is active. If that state cannot be read, it logs a
 * warning and carries on. Parameters are then read and the dates and timeout logged. A single
 * deletion follows, made through a filter object with empty name fields and severity -1.
 */
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;
using NodaTime;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CleanAuditLogTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly IAuditLogController _auditLogController;
        private readonly IDataProvider _data;
        private readonly IClock _clock;

        public CleanAuditLogTask(
            ITaskManager taskManager,
            IAuditLogController auditLogController,
            IDataProvider dataProvider,
            IClock clock)
        {
            this._taskManager = taskManager;
            this._auditLogController = auditLogController;
            _data = dataProvider;
            _clock = clock;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // Skip the cleanup while the audit log database migration is active.
            try
            {
                var migrationState = _data.GetAuditLogMigrationState();
                if (migrationState.IsActivelyMigrating)
                {
                    _taskManager.Write(
                        $"Clean Audit Log skipped: Audit Log database migration is currently active (State = {migrationState.State}). The task will resume automatically once the migration reaches the Completed state.");
                    return;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Unable to read AuditLogMigrationState (pre-migration install?): {ex.Message}");
            }

            var startDate = new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero);
            // NodaTime converts the instant with a zero offset, so the cutoff's calendar day is
            // the UTC day, not the server's local one; the midnight, plus one day, minus one
            // second steps give 23:59:59 of that day, and NUMBER_OF_DAYS then moves it back.
            var now = _clock.GetCurrentInstant().ToDateTimeOffset();
            var endDate = now.Date;
            endDate = endDate.AddDays(1);
            endDate = endDate.AddSeconds(-1);

            int numOfDays;
            int timeout;

            // read parameters
            try
            {
                // Read with the invariant culture; a parse failure is logged and ends the run
                // before any deletion.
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
                _taskManager.ItemName = _taskManager.TopTask.ItemName + " (CLEAN AUDIT LOG)";

                _taskManager.WriteParameter("StartDate", startDate);
                _taskManager.WriteParameter("EndDate", endDate);
                _taskManager.WriteParameter("Timeout", timeout);

                var fromDatabase = new AuditLogClearFilter
                {
                    UserId = 1,
                    ItemId = 0,
                    ItemName = string.Empty,
                    StartDate = startDate,
                    EndDate = endDate,
                    SeverityId = -1,
                    SourceName = string.Empty,
                    TaskName = string.Empty
                };

                var removedRecords = _auditLogController.DeleteAuditLogRecords(fromDatabase, timeout);

                _taskManager.Write($"Clean Audit Log task finished successfully. {removedRecords} records removed");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to clean audit log.");
            }
        }
    }
}
