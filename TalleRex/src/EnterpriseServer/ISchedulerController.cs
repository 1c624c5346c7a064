/*
 * Declares the scheduler contract: reading tasks and schedules, paging them as DataSets, starting
 * and stopping, adding, updating and deleting. Runner instances use it to claim, fetch and release
 * schedules under an int instance id. Schedules appear both as ScheduleInfo records and as
 * complete SchedulerJob objects, and one can be built from a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer
{
    public interface ISchedulerController : IController
    {
        DateTime GetSchedulerTime();
        List<ScheduleTaskInfo> GetScheduleTasks(int UserID);
        ScheduleTaskInfo GetScheduleTask(string taskId);

        DataSet GetSchedules(int packageId);
        bool AnySchedule(int packageId, string taskId, ScheduleType typeId);

        DataSet GetSchedulesPaged(int packageId, bool recursive, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        SchedulerJob GetScheduleComplete(int scheduleId);
        int GetSchedulerInstanceId();
        /// <summary>
        /// The grab, next and release calls are keyed by an int instance id, the same type
        /// GetSchedulerInstanceId returns. GrabNextSchedule also takes a date and reports success
        /// as a bool.
        /// </summary>
        bool GrabNextSchedule(int instanceId, DateTime date);
        SchedulerJob GetNextSchedule(int instanceId);
        void ReleaseSchedule(int instanceId);
        SchedulerJob CreateCompleteScheduleFromDataSet(DataSet ds);

        ScheduleInfo GetSchedule(int scheduleId);
        List<ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurations(string taskId);
        /// <summary>
        /// Has the same signature as GetSchedule, so only the member name separates the two calls.
        /// </summary>
        ScheduleInfo GetScheduleInternal(int scheduleId);
        List<ScheduleTaskParameterInfo> GetScheduleParameters(string taskId, int scheduleId);

        // start stop
        int StartSchedule(int scheduleId);
        int StopSchedule(int scheduleId);

        // mutation
        void CalculateNextStartTime(ScheduleInfo schedule);
        int AddSchedule(ScheduleInfo schedule);
        int UpdateSchedule(ScheduleInfo schedule);

        ScheduleInfo GetSchedulerByTask(string taskId);
        void DeleteSchedules(string taskId);
        int DeleteSchedule(int scheduleId);

        List<ScheduleInfo> GetSchedulersByTask(string taskId);
    }
}
