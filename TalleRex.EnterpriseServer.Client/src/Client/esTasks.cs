/*
 * Wraps the server's task endpoints as client calls: each public method posts a request to an
 * "esTasks/..." address and hands back the decoded result. The address comes from
 * EnviromentHelper.GetUri, and the sending goes through SendPostRequestAsync, both inherited from
 * ServiceProxy. Methods come in pairs: the Async one awaits the request, and the blocking one runs
 * the same request through AsyncHelpers.RunSync. Both halves of a pair build the same body and use
 * the same endpoint string, so a change to one must be copied to the other. Every call checks
 * IsSuccess and throws the response's own exception before touching Data, so a failed call never
 * returns a value.
 */
namespace TalleRex.EnterpriseServer.Client
{
	using TalleRex.Base.BaseProxy.Base;
	using TalleRex.Base.BaseProxy.Base.Models;
	using TalleRex.Base.BaseProxy.Helpers;
	using TalleRex.EnterpriseServer.Base;
	using TalleRex.EnterpriseServer.Base.Tasks;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// Declares no fields, so nothing is carried from one call to the next inside this class. Any
	/// connection, address or credential state lives in the ServiceProxy base. The order in which
	/// the methods are called does not matter on the client side.
	/// </summary>
	public class esTasks : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

		/// <summary>
		/// Posts the task id by itself as the whole request body, not wrapped in an object, so the
		/// server receives a bare string. A null or empty id is not checked here and is sent as
		/// given.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask GetTask(string taskId)
		{
			// RunSync receives a lambda rather than a started task, so the request is created
			// inside the helper. The blocking method then works with the finished response result,
			// just as the async twin does after its await.
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask, object>(this.EnviromentHelper.GetUri("esTasks/GetTask"), taskId));
			// The failure check must come before reading Data. Without it, a failed call would
			// silently return whatever Data holds, such as null for reference types or 0 for ints,
			// instead of surfacing the error to the caller.
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		/// <summary>
		/// Has the same endpoint, body and error handling as GetTask. It only awaits instead of
		/// blocking, and the exception from GetException surfaces when the returned task is
		/// awaited.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask> GetTaskAsync(string taskId)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask, object>(this.EnviromentHelper.GetUri("esTasks/GetTask"), taskId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask GetTaskWithLogRecords(string taskId, System.DateTime startLogTime)
		{
			// The anonymous object takes its property names from the parameter names. The body
			// therefore has members called taskId and startLogTime, and renaming either parameter
			// changes the member names in the request.
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecords"), new { taskId, startLogTime }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		/// <summary>
		/// Async twin of GetTaskWithLogRecords, sending the same two-member body to the same
		/// endpoint.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask> GetTaskWithLogRecordsAsync(string taskId, System.DateTime startLogTime)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecords"), new { taskId, startLogTime });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Returns a BackgroundTaskTinyView rather than a full BackgroundTask. The client passes
		/// its four arguments through untouched. For example, ("t1", 40, new[] { 1, 2 }, 25) builds
		/// a body with taskId "t1", lastLogId 40, severityList [1, 2] and pageSize 25. Null or
		/// empty severity arrays and a zero or negative page size are not rejected here.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView GetTaskWithLogRecordsNextBySeverityList(string taskId, int lastLogId, System.Int32[] severityList, int pageSize)
		{
			// All four arguments share a single anonymous body object, so the server must read
			// them by member name. Their order inside the braces only decides the order of the
			// properties.
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecordsNextBySeverityList"), new { taskId, lastLogId, severityList, pageSize }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView> GetTaskWithLogRecordsNextBySeverityListAsync(string taskId, int lastLogId, System.Int32[] severityList, int pageSize)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecordsNextBySeverityList"), new { taskId, lastLogId, severityList, pageSize });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Differs from the Next variant only in its endpoint and in naming its id argument
		/// beforeLogId. The body member is therefore called beforeLogId instead of lastLogId, so
		/// the two methods are not interchangeable even with the same numbers.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView GetTaskWithLogRecordsOldBySeverityList(string taskId, int beforeLogId, System.Int32[] severityList, int pageSize)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecordsOldBySeverityList"), new { taskId, beforeLogId, severityList, pageSize }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		/// <summary>
		/// Async twin of GetTaskWithLogRecordsOldBySeverityList, using the identical beforeLogId
		/// body shape.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView> GetTaskWithLogRecordsOldBySeverityListAsync(string taskId, int beforeLogId, System.Int32[] severityList, int pageSize)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskTinyView, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskWithLogRecordsOldBySeverityList"), new { taskId, beforeLogId, severityList, pageSize });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Returns a plain array of log records with no page size in the request. Any limit on how
		/// many records come back is applied by the server, not here.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[] GetLogRecordsNext(string taskId, int lastLogId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[], object>(this.EnviromentHelper.GetUri("esTasks/GetLogRecordsNext"), new { taskId, lastLogId }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[]> GetLogRecordsNextAsync(string taskId, int lastLogId)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[], object>(this.EnviromentHelper.GetUri("esTasks/GetLogRecordsNext"), new { taskId, lastLogId });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Sends the id under the member name logId, unlike the lastLogId and beforeLogId names
		/// used by the other paging calls. A caller reusing a body shape from those calls would not
		/// match this endpoint.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[] GetLogRecordsOldPage(string taskId, int logId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[], object>(this.EnviromentHelper.GetUri("esTasks/GetLogRecordsOldPage"), new { taskId, logId }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[]> GetLogRecordsOldPageAsync(string taskId, int logId)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord[], object>(this.EnviromentHelper.GetUri("esTasks/GetLogRecordsOldPage"), new { taskId, logId });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Has no arguments, so it posts an empty anonymous object. The request still carries a
		/// body, and the result is read as Int32.
		/// </summary>
		public int GetTasksNumber()
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetTasksNumber"), new { }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		/// <summary>
		/// A failure throws here too, so a returned 0 means the server reported zero. It never
		/// stands for a failed request.
		/// </summary>
		public async Task<int> GetTasksNumberAsync()
		{
			var responseResult = await this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetTasksNumber"), new { });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// The filter string is the entire body, as with GetTask. A null filter is passed on
		/// unchanged, and any meaning of an empty filter is decided by the server.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[] GetRunningTasks(string nameFilter)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetRunningTasks"), nameFilter));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[]> GetRunningTasksAsync(string nameFilter)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetRunningTasks"), nameFilter);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Bundles taskId with maxRecords in one body. The client applies no bound to maxRecords,
		/// so zero or negative values reach the server as given.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.TaskLogSummary GetTaskLogSummary(string taskId, int maxRecords)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.TaskLogSummary, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskLogSummary"), new { taskId, maxRecords }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.TaskLogSummary> GetTaskLogSummaryAsync(string taskId, int maxRecords)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.TaskLogSummary, object>(this.EnviromentHelper.GetUri("esTasks/GetTaskLogSummary"), new { taskId, maxRecords });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Posts the user id as a bare integer body. GetUserCompletedTasks below sends the same
		/// shape to a different endpoint.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[] GetUserTasks(int userId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetUserTasks"), userId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[]> GetUserTasksAsync(int userId)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetUserTasks"), userId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Sends the enum value itself as the body. Its serialized form, name or number, depends on
		/// how the base class serializes, not on this method.
		/// </summary>
		public System.String[] GetProcessTaskNames(TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskStatus status)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.String[], object>(this.EnviromentHelper.GetUri("esTasks/GetProcessTaskNames"), status));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<System.String[]> GetProcessTaskNamesAsync(TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskStatus status)
		{
			var responseResult = await this.SendPostRequestAsync<System.String[], object>(this.EnviromentHelper.GetUri("esTasks/GetProcessTaskNames"), status);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Has the same request shape as GetUserTasks. Only the endpoint string tells the two
		/// apart.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[] GetUserCompletedTasks(int userId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetUserCompletedTasks"), userId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[]> GetUserCompletedTasksAsync(int userId)
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetUserCompletedTasks"), userId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Commands with no result use the non-generic SendPostRequestAsync overload. Only success
		/// is checked, and a normal return means the server accepted the call.
		/// </summary>
		public void SetTaskNotifyOnComplete(string taskId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/SetTaskNotifyOnComplete"), taskId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task SetTaskNotifyOnCompleteAsync(string taskId)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/SetTaskNotifyOnComplete"), taskId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Stopping one task sends the bare id. StopTasks further down is the batch form that posts
		/// an array instead.
		/// </summary>
		public void StopTask(string taskId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/StopTask"), taskId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task StopTaskAsync(string taskId)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/StopTask"), taskId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// The limit travels beside the task id in one object under the member name
		/// maxNumberOfSimultaneousTasks. The client does not check for zero or negative values.
		/// </summary>
		public void UpdateTaskConcurrency(string taskId, int maxNumberOfSimultaneousTasks)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/UpdateTaskConcurrency"), new { taskId, maxNumberOfSimultaneousTasks }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task UpdateTaskConcurrencyAsync(string taskId, int maxNumberOfSimultaneousTasks)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/UpdateTaskConcurrency"), new { taskId, maxNumberOfSimultaneousTasks });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// PauseTask and ResumeTask build identical bodies and differ only in endpoint. A pause
		/// followed by a resume is two separate requests, with no ordering enforced on the client.
		/// </summary>
		public void PauseTask(string taskId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/PauseTask"), taskId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task PauseTaskAsync(string taskId)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/PauseTask"), taskId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Mirror of PauseTask that posts the same bare id to the resume endpoint.
		/// </summary>
		public void ResumeTask(string taskId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ResumeTask"), taskId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task ResumeTaskAsync(string taskId)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ResumeTask"), taskId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Takes no arguments and posts an empty object. Which tasks count as active and scheduled
		/// is decided entirely on the server.
		/// </summary>
		public void PauseAllActiveScheduledTasks()
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/PauseAllActiveScheduledTasks"), new { }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task PauseAllActiveScheduledTasksAsync()
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/PauseAllActiveScheduledTasks"), new { });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Read counterpart to PauseAllActiveScheduledTasks: it posts the same empty body and
		/// returns the matching tasks as an array.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[] GetActivePauseableScheduledTasks()
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetActivePauseableScheduledTasks"), new { }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[]> GetActivePauseableScheduledTasksAsync()
		{
			var responseResult = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask[], object>(this.EnviromentHelper.GetUri("esTasks/GetActivePauseableScheduledTasks"), new { });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// The whole string array is the body. An empty or null array is sent as given, and a
		/// single failure response throws for the whole batch.
		/// </summary>
		public void StopTasks(string[] taskIds)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/StopTasks"), taskIds));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task StopTasksAsync(string[] taskIds)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/StopTasks"), taskIds);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Posts an empty body. Like the other void calls, it reports nothing back except by
		/// throwing on failure.
		/// </summary>
		public void ForceClearCurrentTasks()
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ForceClearCurrentTasks"), new { }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task ForceClearCurrentTasksAsync()
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ForceClearCurrentTasks"), new { });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Same array-as-body shape as StopTasks, aimed at the restart endpoint.
		/// </summary>
		public void RestartTasks(string[] taskIds)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/RestartTasks"), taskIds));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task RestartTasksAsync(string[] taskIds)
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/RestartTasks"), taskIds);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// Parameterless command that posts an empty object and checks only for success.
		/// </summary>
		public void ResetSyslog()
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ResetSyslog"), new { }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}
		public async Task ResetSyslogAsync()
		{
			var responseResult = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esTasks/ResetSyslog"), new { });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

		}

		/// <summary>
		/// The boolean result is the server's answer about the connection test. A transport or
		/// server failure throws instead of returning false, so callers must catch exceptions as
		/// well as check the value. All four settings, including ignoreCertErrors, are forwarded
		/// unchanged.
		/// </summary>
		public bool TestSyslogConnection(string host, string protocol, string format, bool ignoreCertErrors)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Boolean, object>(this.EnviromentHelper.GetUri("esTasks/TestSyslogConnection"), new { host, protocol, format, ignoreCertErrors }));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<bool> TestSyslogConnectionAsync(string host, string protocol, string format, bool ignoreCertErrors)
		{
			var responseResult = await this.SendPostRequestAsync<System.Boolean, object>(this.EnviromentHelper.GetUri("esTasks/TestSyslogConnection"), new { host, protocol, format, ignoreCertErrors });
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Takes a user id and posts it as a bare integer body, reading back an Int32 count.
		/// </summary>
		public int GetRunningTasksCount(int userId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetRunningTasksCount"), userId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<int> GetRunningTasksCountAsync(int userId)
		{
			var responseResult = await this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetRunningTasksCount"), userId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// GetFailedTasksCount and GetCompletedTasksCount both send a bare package id and read an
		/// Int32. Only their endpoints differ.
		/// </summary>
		public int GetFailedTasksCount(int packageId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetFailedTasksCount"), packageId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<int> GetFailedTasksCountAsync(int packageId)
		{
			var responseResult = await this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetFailedTasksCount"), packageId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// Same bare package-id body as GetFailedTasksCount, sent to the completed-count endpoint.
		/// </summary>
		public int GetCompletedTasksCount(int packageId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetCompletedTasksCount"), packageId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		public async Task<int> GetCompletedTasksCountAsync(int packageId)
		{
			var responseResult = await this.SendPostRequestAsync<System.Int32, object>(this.EnviromentHelper.GetUri("esTasks/GetCompletedTasksCount"), packageId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}

		/// <summary>
		/// The response is deserialized straight into an IDictionary keyed by DayOfWeek. Which days
		/// appear as keys, and whether missing days mean zero, depends on the server's reply. This
		/// method adds no defaults.
		/// </summary>
		public System.Collections.Generic.IDictionary<System.DayOfWeek,System.Int32> GetCompletedTasksCountForLastWeek(int packageId)
		{
			var responseResult = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<System.Collections.Generic.IDictionary<System.DayOfWeek, System.Int32>, object>(this.EnviromentHelper.GetUri("esTasks/GetCompletedTasksCountForLastWeek"), packageId));
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}
		/// <summary>
		/// Async twin that sends the same package-id body and returns the dictionary exactly as
		/// deserialized.
		/// </summary>
		public async Task<System.Collections.Generic.IDictionary<System.DayOfWeek,System.Int32>> GetCompletedTasksCountForLastWeekAsync(int packageId)
		{
			var responseResult = await this.SendPostRequestAsync<System.Collections.Generic.IDictionary<System.DayOfWeek, System.Int32>, object>(this.EnviromentHelper.GetUri("esTasks/GetCompletedTasksCountForLastWeek"), packageId);
			if (!responseResult.IsSuccess)
				throw responseResult.GetException();

			return responseResult.Data;
		}


	}
}
