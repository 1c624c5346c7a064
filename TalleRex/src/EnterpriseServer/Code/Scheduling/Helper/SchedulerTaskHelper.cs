/*
 * Creates a one-time scheduled task for a package through a lazily resolved scheduler controller
 * and returns the result of AddSchedule.
 */
namespace TalleRex.EnterpriseServer.Code.Scheduling.Helper
{
    using global::TalleRex.CoreEnterpriseServer;
    using global::TalleRex.EnterpriseServer.Scheduling;
    using System;

    public class SchedulerTaskHelper : ISchedulerTaskHelper
    {
        private readonly Lazy<ISchedulerController> _schedulerController;

        public SchedulerTaskHelper(Lazy<ISchedulerController> schedulerController)
        {
            this._schedulerController = schedulerController;
        }

        public int CreateOneTimeTask(int packageId, String taskId, String scheduleName, ScheduleTaskParameterInfo[] taskParams, int maxExecutionTime = 0)
        {
            // Each parameter object in the caller's array is stamped with the task id in place; a
            // null array throws here before any schedule is added.
            foreach (var taskParam in taskParams)
            {
                taskParam.TaskId = taskId;
            }

            // The schedule starts one minute after the current local time; a maxExecutionTime of 0
            // is replaced by 28800, and any other value passes through unchanged.
            return this._schedulerController.Value.AddSchedule(new ScheduleInfo()
            {
                PackageId = packageId,
                TaskId = taskId,
                ScheduleName = scheduleName,
                ScheduleTypeId = "OneTime",
                FromTime = DateTime.Parse("2000-01-01 00:00:00"),// set 24 hour time range
                ToTime = DateTime.Parse("2000-01-01 23:59:59"),
                Interval = 3600,
                StartTime = DateTime.Now.AddMinutes(1),
                MaxExecutionTime = maxExecutionTime == 0 ? 28800 : maxExecutionTime,
                PriorityId = "Normal",
                Enabled = true,
                WeekMonthDay = 1,
                HistoriesNumber = 0,
                Parameters = taskParams
            });
        }
    }
}
