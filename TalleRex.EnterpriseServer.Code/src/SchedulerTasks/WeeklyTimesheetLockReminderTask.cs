/*
 * Runs a weekly timesheet-lock reminder as a scheduled background task. DoWorkAsync opens its own
 * task entry with StartTask. It reads the EMAIL_ADDRESSES parameter from the top task and turns it
 * into a distinct list with GetEmailAddresses. It then passes that list and the schedule id to
 * ITimesheetLockReminderService. Errors and cancellation are logged and rethrown, and the started
 * task is disposed in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Background task for weekly timesheet lock reminder
    /// </summary>
    public class WeeklyTimesheetLockReminderTask : SchedulerTask
    {
        private readonly ITimesheetLockReminderService _timesheetLockReminderService;
        private readonly ITaskManager _taskManager;

        public WeeklyTimesheetLockReminderTask(
            ITimesheetLockReminderService timesheetLockReminderService,
            ITaskManager taskManager)
        {
            _timesheetLockReminderService = timesheetLockReminderService;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // The returned handle is disposed in finally, so it is released after success, failure
            // or cancellation.
            var task = _taskManager.StartTask("CHECK_IN", "WEEKLY_TIMESHEET_LOCK_REMINDER");
            try
            {
                await Task.CompletedTask;

                //the emails will be separated by comma or semicolon
                var emailForSend = ScheduleTaskParametersHelper.GetStringParameter(_taskManager.TopTask, "EMAIL_ADDRESSES", _taskManager, "");
                // A blank parameter yields an empty list, and the service is still called with it.
                var emailAddresses = GetEmailAddresses(emailForSend);

                var scheduleId = _taskManager.TopTask.ScheduleId;

                _taskManager.Write($"Task started at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");

                await _timesheetLockReminderService.ExecuteWeeklyReminderAsync(emailAddresses, scheduleId);

                _taskManager.Write($"Task completed successfully at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            }
            catch (OperationCanceledException)
            {
                _taskManager.Write("Task was cancelled");
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to execute WeeklyTimesheetLockReminderTask");
                // Rethrowing after logging lets the caller see the failure instead of a normal
                // completion.
                throw;
            }
            finally
            {
                // The null-conditional call covers StartTask returning null.
                task?.Dispose();
            }
        }

        private static List<string> GetEmailAddresses(string emailForSend)
        {
            if (string.IsNullOrWhiteSpace(emailForSend))
            {
                // Returns an empty list rather than null, so callers can enumerate the result
                // without a check.
                return new List<string>();
            }

            return emailForSend
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim())
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .Distinct()
                .ToList();
        }
    }
}
