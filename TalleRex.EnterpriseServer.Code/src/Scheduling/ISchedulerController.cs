/*
 * Declares the scheduler contract on top of IController: reading and paging schedules and their
 * task definitions; starting, stopping, pausing, enabling and deleting them; claiming and
 * releasing schedules per scheduler instance; reporting statuses and notification groups; creating
 * one-time tasks; and exporting schedule lists. Some members return Task and others are
 * synchronous. The file also declares the ScheduleFinished delegate type.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Scheduling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Scheduling
{
    public interface ISchedulerController : IController
    {
        DateTime GetSchedulerTime();
        List<ScheduleTaskInfo> GetScheduleTasks(int UserID);
        ScheduleTaskInfo GetScheduleTask(string taskId);
        int? GetScheduleTaskRoleId(string taskId);
        DataSet GetSchedules(int packageId);
        bool AnySchedule(int packageId, string taskId, ScheduleType typeId);
        /// <summary>
        /// enabledFilter and lastResultFilter are plain ints, not enums.
        /// </summary>
        DataSet GetSchedulesPaged(int packageId, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows, int enabledFilter, int lastResultFilter);
        SchedulerJob GetScheduleComplete(int scheduleId);
        int GetSchedulerInstanceId();
        /// <summary>
        /// Takes the instance id as an int, the same type GetSchedulerInstanceId returns;
        /// GetNextSchedule and ReleaseSchedule take it too.
        /// </summary>
        bool GrabNextSchedule(int instanceId, DateTimeOffset date);

        /// <summary>
        /// This overload adds an array of schedule ids to exclude.
        /// </summary>
        bool GrabNextSchedule(int instanceId, DateTimeOffset date, int[] excludedSchedules);

        SchedulerJob GetNextSchedule(int instanceId);
        void ReleaseSchedule(int instanceId);
        SchedulerJob CreateCompleteScheduleFromDataSet(DataSet ds);
        ScheduleInfo GetSchedule(int scheduleId);
        List<ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurations(string taskId);
        ScheduleInfo GetScheduleInternal(int scheduleId);
        List<ScheduleTaskParameterInfo> GetScheduleParameters(string taskId, int scheduleId);
        int StartSchedule(int scheduleId);
        int StopSchedule(int scheduleId);
        void SetTaskToPausing(int scheduleId);
        void PauseAllActiveScheduledTasks();
        IEnumerable<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask> GetActivePauseableScheduledTasks();
        int EnableOrDisableSchedule(int scheduleId, bool enable);
        void CalculateNextStartTime(ScheduleInfo schedule);
        int AddScheduleInternal(ScheduleInfo schedule);
        int AddSchedule(ScheduleInfo schedule);
        /// <summary>
        /// calculateNextStartTime defaults to true, so UpdateSchedule(schedule) is the same as
        /// UpdateSchedule(schedule, true).
        /// </summary>
        int UpdateSchedule(ScheduleInfo schedule, bool calculateNextStartTime = true);
        ScheduleInfo GetSchedulerByTask(string taskId);
        void DeleteSchedules(string taskId);
        int DeleteSchedule(int scheduleId);
        List<ScheduleInfo> GetSchedulersByTask(string taskId);
        /// <summary>
        /// This overload narrows the lookup by task id with a parameter id and value pair.
        /// </summary>
        List<ScheduleInfo> GetSchedulersByTask(string taskId, string parameterId, string parameterValue);
        List<ScheduleInfo> GetSchedulesByTask(int packageId, string taskId);
        Task<ScheduleStatus> GetScheduleStatus(int scheduleId);
        Dictionary<int, ScheduleStatus> GetSchedulesStatuses(int[] scheduleIds);
        Task<ScheduledTasksCountResult> GetScheduledTasksCount(int userId, int packageId);
        Task<int[]> GetScheduleNotificationGroups(int scheduleId);
        Task SetScheduleNotificationGroups(int scheduleId, int[] notificationGroupIds);
        Task<PagedData<ScheduleInfo>> GetNotificationGroupScheduledTasks(int notificationGroupId, string filterValue, string orderBy, int pageSize, int pageIndex);
        /// <summary>
        /// If only the required arguments are passed, maxExecutionTime is 0 and
        /// startTimeDelayInSeconds is 60. The AtTime variant takes an explicit DateTime in place of
        /// the delay.
        /// </summary>
        int CreateOneTimeTask(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams, int maxExecutionTime = 0, int startTimeDelayInSeconds = 60);
        int CreateOneTimeTaskAtTime(int packageId, string taskId, string scheduleName, ScheduleTaskParameterInfo[] taskParams, DateTime startTime, int maxExecutionTime = 0);
        /// <summary>
        /// Returns raw bytes; visibleColumns defaults to null when omitted.
        /// </summary>
        byte[] ExportScheduledTasks(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn,
            int enabledFilter, int lastResultFilter, string[] visibleColumns = null);
        List<ScheduleInfo> GetAllSchedulers(int packageId);
        int DisableScheduledTasksForPackages(List<int> packageIds, string reason);
    }

    /// <summary>
    /// Any method that takes a SchedulerJob and returns void matches this delegate.
    /// </summary>
    public delegate void ScheduleFinished(SchedulerJob schedule);
}
