/*
 * Declares the storage contract for background tasks. It covers reading tasks by id, schedule,
 * actor, guid or status; changing and deleting them; storing their parameters and log records; and
 * clearing current tasks. Tasks are keyed by a string taskId in the readers but by an int in
 * AddTask's result, the parameter calls and DeleteBackgroundTask, so callers need both keys.
 * Package-scoped counts are asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    public interface ITaskController
	{
		#region Readers
		BackgroundTask GetTask(string taskId);
		List<BackgroundTask> GetScheduleTasks(int scheduleId);
		/// <summary>
		/// Unlike the overload below, this one returns data-layer BackgroundTasksEntity rows rather
		/// than BackgroundTask objects.
		/// </summary>
		List<BackgroundTasksEntity> GetActiveScheduleTasks(string taskId);
		List<BackgroundTask> GetActiveScheduleTasks(string taskId, string itemIdParameterName, string itemIdParameterValue,
			string parameterName, string parameterValueRegex);
		List<BackgroundTask> GetActiveTasks(string taskName, int itemId, string parameterName, string parameterValueRegex);
		void UpdateTaskConcurrency(string taskId, int maxNumberOfSimultaneousTasks);
		List<BackgroundTask> GetTasks();
		List<BackgroundTask> GetTasks(int actorId);
		List<BackgroundTask> GetTasks(Guid guid);
		List<BackgroundTask> GetProcessTasks(BackgroundTaskStatus status);
		int GetRunningTasksCount(int userId);
		Task<int> GetFailedTasksCount(int packageId);
		Task<int> GetCompletedTasksCount(int packageId);
		Task<IDictionary<DayOfWeek, int>> GetCompletedTasksCountForLastWeek(int packageId);
		BackgroundTask GetTopTask(Guid guid);
		#endregion

		#region Manipulations
		int AddTask(BackgroundTask task);
		void UpdateTaskWithParams(BackgroundTask task);
		/// <summary>
		/// Unlike UpdateTask, this reports a bool result; stateChangedAlso defaults to false in
		/// both.
		/// </summary>
		bool UpdateTaskAndRemoveIfNeed(BackgroundTask task, bool stateChangedAlso = false);
		void UpdateTask(BackgroundTask task, bool stateChangedAlso = false);
		void UpdateBackgroundTaskParams(BackgroundTask task);
		void DeleteBackgroundTasks(Guid guid);
		void DeleteBackgroundTask(int id);
		#endregion

		#region Parameters
		void AddTaskParams(int taskId, List<BackgroundTaskParameter> parameters);
		List<BackgroundTaskParameter> GetTaskParams(int taskId);
		#endregion

		#region Log Records
		void AddLog(BackgroundTaskLogRecord log);
		List<BackgroundTaskLogRecord> GetLogs(BackgroundTask task, DateTime startLogTime);
		/// <summary>
		/// Log paging is keyed on record ids: this call takes the last id already seen, and the
		/// next takes an id to page older records from.
		/// </summary>
		List<BackgroundTaskLogRecord> GetLogRecordsNext(string taskId, int lastLogId);
		List<BackgroundTaskLogRecord> GetLogRecordsOldPage(string taskId, int logId);
		/// <summary>
		/// severityList holds the severity codes to include and pageSize bounds the page; the
		/// result comes wrapped in a BackgroundTaskTinyView.
		/// </summary>
		Task<BackgroundTaskTinyView> GetTaskWithLogRecordsNextBySeverityList(string taskId, int lastLogId, int[] severityList, int pageSize);
		Task<BackgroundTaskTinyView> GetTaskWithLogRecordsOldBySeverityList(string taskId, int beforeLogId, int[] severityList, int pageSize);
		Task<TaskLogSummary> GetTaskLogSummary(string taskId, int maxRecords);
		#endregion

		#region Cleanup
		void ForceClearCurrentTasks();
		#endregion
	}
}
