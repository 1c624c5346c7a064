using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Provides facilities for starting and running background processes.
    /// </summary>
    public interface ITaskManager
    {
        //
        // Background thread job methods
        //
        System.Threading.Thread CreateSubThread(Guid? guid, Action action);

        /// <summary>
        /// Sub-threads are grouped by Guid, and aborting or deleting acts on the group for that
        /// guid.
        /// </summary>
        void AbortSubThreads(Guid guid);
        void DeleteSubThreads(Guid guid);

        /// <summary>
        /// Guid is readable and writable, but ItemId, ItemName and IndicatorMaximum are set-only,
        /// so their values can't be read back through this interface.
        /// </summary>
        Guid Guid { get; set; }
        int ItemId { set; }
        string ItemName { set; }
        int IndicatorMaximum { set; }
        int IndicatorCurrent { get; set; }
        int MaximumExecutionTime { get; set; }

        BackgroundTask TopTask { get; }

        /// <summary>
        /// The Func overload hands the action a ResultObject and returns a ResultObject.
        /// </summary>
        void RunActionInsideTask(string source, string taskName, Action action);
        ResultObject RunActionInsideTask(string source, string taskName, Func<ResultObject, ResultObject> action);
        void StartTask(string source, string taskName);
        /// <summary>
        /// An int third argument binds here as itemId, not to the object itemName overloads,
        /// because the exact int match wins over conversion to object.
        /// </summary>
        void StartTask(string source, string taskName, int itemId);
        void StartTask(string source, string taskName, int itemId, BackgroundTaskParameter parameter);
        void StartTask(string source, string taskName, int itemId, List<BackgroundTaskParameter> parameters);
        void StartTask(string source, string taskName, object itemName);
        void StartTask(string source, string taskName, object itemName, int itemId);
        void StartTask(string source, string taskName, object itemName, BackgroundTaskParameter parameter);
        void StartTask(string source, string taskName, object itemName, List<BackgroundTaskParameter> parameters);
        void StartTask(string source, string taskName, object itemName, int itemId, BackgroundTaskParameter parameter);
        void StartTask(string source, string taskName, object itemName, int itemId, List<BackgroundTaskParameter> parameters);
        void StartTask(string source, string taskName, object itemName, int itemId, int packageId, BackgroundTaskParameter parameter);
        /// <summary>
        /// Because itemName is object, a string third argument is itemName in the source-first
        /// overloads but taskName in the taskId-first ones; argument count and types decide which
        /// overload runs.
        /// </summary>
        void StartTask(string taskId, string source, string taskName, object itemName, int itemId);
        void StartTask(string taskId, string source, string taskName, object itemName, int itemId, int packageId);
        /// <summary>
        /// Among the StartTask overloads only these two take scheduleId and maximumExecutionTime;
        /// minimumRecordSeverityForSave defaults to 0.
        /// </summary>
        void StartTask(string source, string taskName, object itemName, int itemId, int scheduleId, int packageId, int maximumExecutionTime, List<BackgroundTaskParameter> parameters, int minimumRecordSeverityForSave = 0);
        void StartTask(string taskId, string source, string taskName, object itemName, int itemId, int scheduleId, int packageId, int maximumExecutionTime, List<BackgroundTaskParameter> parameters, int minimumRecordSeverityForSave = 0);
        void WriteParameter(string parameterName, object parameterValue);
        void Write(string text, params string[] textParameters);
        void Write(Guid guid, string text, params string[] textParameters);
        void WriteWarning(string text, params string[] textParameters);
        void WriteWarning(Guid guid, string text, params string[] textParameters);
        /// <summary>
        /// This overload returns an Exception, so a caller can write throw WriteError(ex).
        /// </summary>
        Exception WriteError(Exception ex);
        void WriteError(Exception ex, string text, params string[] textParameters);
        void WriteError(Guid guid, Exception ex, string text, params string[] textParameters);
        void WriteError(string text, params string[] textParameters);
        void CompleteTask();
        void UpdateParam(string name, Object value);
        /// <summary>
        /// UpdateParams takes a non-generic Hashtable, so names and values are untyped objects.
        /// </summary>
        void UpdateParams(Hashtable parameters);

        String FormatExecutionLog(BackgroundTask task);

        void PurgeCompletedTasks();

        bool HasErrors(BackgroundTask task);

        BackgroundTask GetTask(String taskId);

        BackgroundTask GetTaskWithLogRecords(String taskId, DateTime startLogTime);
        
        /// <summary>
        /// The result is a dictionary keyed by int, so it holds at most one task per key.
        /// </summary>
        Dictionary<int, BackgroundTask> GetScheduledTasks();

        void SetTaskNotifyOnComplete(String taskId);

        /// <summary>
        /// Task threads are registered under an int task id, while GetTask and StopTask take the
        /// task id as a string.
        /// </summary>
        void AddTaskThread(int taskId, Thread taskThread);
        /// <summary>
        /// withMessage defaults to true, so callers that omit it get the message.
        /// </summary>
        void StopTask(String taskId, Boolean withMessage = true);

        void ResetSyslog();

        List<BackgroundTask> GetUserTasks(int userId);
        List<BackgroundTask> GetUserCompletedTasks(int userId);
        int GetTasksNumber();

        /// <summary>
        /// Completes the background task with ResultObject result
        /// </summary>
        /// <param name="res">ResultObject</param>
        /// <param name="errorCode">Error code</param>
        /// <param name="ex">Exception</param>
        /// <param name="errorMessage">Error message</param>
        void CompleteResultTask(ResultObject res, string errorCode, Exception ex, string errorMessage);

        /// <summary>
        /// Completes the background task with ResultObject result
        /// </summary>
        /// <param name="res">ResultObject</param>
        /// <param name="errorCode">Error code</param>
        /// <param name="ex">Exception</param>
        void CompleteResultTask(ResultObject res, string errorCode, Exception ex);

        /// <summary>
        /// Completes the background task with ResultObject result
        /// </summary>
        /// <param name="res">ResultObject</param>
        /// <param name="errorCode">Error code</param>
        void CompleteResultTask(ResultObject res, string errorCode);

        /// <summary>
        /// Completes the background task with ResultObject result
        /// </summary>
        /// <param name="res">ResultObject</param>
        void CompleteResultTask(ResultObject res);

        /// <summary>
        /// Completes the background task, context ResultObject will be used
        /// </summary>
        void CompleteResultTask();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        T StartResultTask<T>(string source, string taskName) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="itemName">Item name</param>
        T StartResultTask<T>(string source, string taskName, object itemName) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="itemName">Item name</param>
        T StartResultTask<T>(string source, string taskName, object itemName, int packageId) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="packageId">Package Id</param>
        T StartResultTask<T>(string source, string taskName, int packageId) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="itemId">Item Id</param>
        /// <param name="parameter">BackgroundTaskParameter</param>
        T StartResultTask<T>(string source, string taskName, int itemId, BackgroundTaskParameter parameter) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="itemId">Item Id</param>
        /// <param name="parameters">List of BackgroundTaskParameters</param>
        T StartResultTask<T>(string source, string taskName, int itemId, List<BackgroundTaskParameter> parameters) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="itemId">Item Id</param>
        /// <param name="itemName">Item name</param>
        /// <param name="packageId">Package Id</param>
        T StartResultTask<T>(string source, string taskName, int itemId, object itemName, int packageId) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="taskId">Task Id</param>
        /// <param name="itemName">Item name</param>
        /// <param name="packageId">Package Id</param>
        T StartResultTask<T>(string source, string taskName, Guid taskId, object itemName, int packageId) where T : ResultObject, new();

        /// <summary>
        /// Starts the background task with ResultObject result
        /// </summary>
        /// <typeparam name="T">ResultObject</typeparam>
        /// <param name="source">Source</param>
        /// <param name="taskName">Task name</param>
        /// <param name="taskId">Task Id</param>
        /// <param name="itemId">Item Id</param>
        /// <param name="itemName">Item name</param>
        /// <param name="packageId">Package Id</param>
        T StartResultTask<T>(string source, string taskName, Guid taskId, int itemId, object itemName, int packageId) where T : ResultObject, new();
    }
}
