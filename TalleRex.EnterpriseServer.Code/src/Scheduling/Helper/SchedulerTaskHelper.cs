/*
 * Schedules a single run of a task for a package: each parameter is tagged with the task id, then
 * an enabled OneTime schedule starting one minute from now is registered.
 */
namespace TalleRex.EnterpriseServer.Code.Scheduling.Helper
{
    using System;

    public class SchedulerTaskHelper
    {
        public static int CreateOneTimeTask(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams, int maxExecutionTime = 0)
        {
            // The array is changed in place, so the caller's parameter objects keep the new
            // TaskId; a null array throws here before anything is scheduled.
            foreach(ScheduleTaskParameterInfo param in taskParams)
            {
                param.TaskId = taskId;
            }

            // Returns whatever AddSchedule returns; a maxExecutionTime of 0 becomes 28800, and any
            // other value, even negative, passes through unchanged.
            return SchedulerController.AddSchedule(new ScheduleInfo()
            {
                PackageId = packageId
                , TaskId = taskId
                , ScheduleName = scheduleName
                , ScheduleTypeId = "OneTime"
                , FromTime = new DateTime(2000, 1, 1, 0, 0, 0)
                , ToTime = new DateTime(2000, 1, 1, 23, 59, 59)
                , Interval = 3600
                , StartTime = DateTime.Now.AddMinutes(1)
                , MaxExecutionTime = maxExecutionTime == 0 ? 28800 : maxExecutionTime
                , PriorityId = "Normal"
                , Enabled = true
                , WeekMonthDay = 1
                , HistoriesNumber = 0
                , Parameters = taskParams
            });
        }
    }
}
