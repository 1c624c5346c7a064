/*
 * Declares persistence operations for background tasks. It covers lookup by string id, schedule,
 * actor or Guid, and status queries. It also covers add, update and delete of tasks, their
 * parameter lists and their log records.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface ITaskController
    {
        BackgroundTask GetTask(string taskId);

        List<BackgroundTask> GetScheduleTasks(int scheduleId);

        List<BackgroundTask> GetTasks();

        List<BackgroundTask> GetTasks(int actorId);

        List<BackgroundTask> GetTasks(Guid guid);

        List<BackgroundTask> GetProcessTasks(BackgroundTaskStatus status);

        BackgroundTask GetTopTask(Guid guid);

        int AddTask(BackgroundTask task);

        /// <summary>
        /// Three update paths exist, and only UpdateTask reports a bool outcome; the other two
        /// return nothing.
        /// </summary>
        void UpdateTaskWithParams(BackgroundTask task);

        bool UpdateTask(BackgroundTask task);

        void UpdateBackgroundTaskParams(BackgroundTask task);

        void DeleteBackgroundTasks(Guid guid);

        void DeleteBackgroundTask(int id);

        void AddTaskParams(int taskId, List<BackgroundTaskParameter> parameters);

        List<BackgroundTaskParameter> GetTaskParams(int taskId);

        void AddLog(BackgroundTaskLogRecord log);

        List<BackgroundTaskLogRecord> GetLogs(BackgroundTask task, DateTime startLogTime);

        /// <summary>
        /// GetLogRecordsNext and GetLogRecordsOldPage take a string task id and an int log id.
        /// GetLogs instead takes a BackgroundTask and a start DateTime.
        /// </summary>
        List<BackgroundTaskLogRecord> GetLogRecordsNext(String taskId, int lastLogId);  

        List<BackgroundTaskLogRecord> GetLogRecordsOldPage(String taskId, int logId);
    }
}
