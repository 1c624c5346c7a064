/*
 * Declares the runtime for background tasks. It starts tasks, exposes the current one through
 * AsyncLocalGuid and TopTask, and writes progress, parameters, warnings and errors into it. It
 * also offers interruption points where running code meets stop and pause requests. The many
 * StartTask overloads differ only in which of taskId, itemName, itemId, packageId, scheduleId,
 * parameters, execution limit, severity threshold and owner ids the caller supplies. Several
 * Write, WriteWarning and WriteError overloads have twins that take an explicit task guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    public interface ITaskManager
    {
        /// <summary>
        /// Read-only here; InitAsyncLocalGuid is the member that returns a Guid without taking one,
        /// and its newTask argument defaults to false.
        /// </summary>
        Guid AsyncLocalGuid { get; }
        /// <summary>
        /// ItemId and ItemName are write-only: callers can set them, but the interface offers no
        /// getter.
        /// </summary>
        int ItemId { set; }
        string ItemName { set; }
        /// <summary>
        /// IndicatorMaximum and IndicatorCurrent form a readable and writable pair of ints.
        /// MaximumExecutionTime is likewise a readable and writable int.
        /// </summary>
        int IndicatorMaximum { get; set; }
        int IndicatorCurrent { get; set; }
        int MaximumExecutionTime { get; set; }
        BackgroundTask TopTask { get; }
        /// <summary>
        /// One variant hands back the Thread it created and the other a Task that can be awaited;
        /// DeleteSubThreads takes a Guid to choose which sub threads to remove.
        /// </summary>
        Thread CreateSubThread(Action action);
        Task CreateSubThreadTask(Action action);
        void DeleteSubThreads(Guid guid);
        void RunActionAndTaskWhenError(string source, string taskName, Action action);
        /// <summary>
        /// The new() constraint means T must have a public parameterless constructor, so an
        /// implementation can create a T without running the action.
        /// </summary>
        T RunActionAndTaskWhenError<T>(string source, string taskName, Func<T> action) where T : new();
        /// <summary>
        /// suppressErrorLog defaults to false in both the synchronous and the asynchronous form.
        /// </summary>
        void RunActionInsideTask(string source, string taskName, Action action, bool suppressErrorLog = false);
        Task RunActionInsideTaskAsync(string source, string taskName, Func<Task> action, bool suppressErrorLog = false);


        /// <summary>
        /// Here the action maps a ResultObject to a ResultObject, and this overload returns a
        /// ResultObject rather than void.
        /// </summary>
        ResultObject RunActionInsideTask(string source, string taskName, Func<ResultObject, ResultObject> action);
        /// <summary>
        /// Every StartTask overload returns a RunningBackgroundTask and takes source and taskName.
        /// An int argument directly after taskName is itemId, while an object argument there is
        /// itemName.
        /// </summary>
        RunningBackgroundTask StartTask(string source, string taskName);
        RunningBackgroundTask StartTask(string source, string taskName, int itemId);
        RunningBackgroundTask StartTask(string source, string taskName, int itemId, BackgroundTaskParameter parameter);
        RunningBackgroundTask StartTask(string source, string taskName, int itemId, List<BackgroundTaskParameter> parameters);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, BackgroundTaskParameter parameter);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, List<BackgroundTaskParameter> parameters);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, BackgroundTaskParameter parameter);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, List<BackgroundTaskParameter> parameters);
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, int packageId, BackgroundTaskParameter parameter);
        /// <summary>
        /// These overloads take a string taskId first, ahead of source and taskName, so the caller
        /// supplies the task identifier.
        /// </summary>
        RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId);
        RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId, int packageId);
        /// <summary>
        /// This is the fullest form. minimumRecordSeverityForSave defaults to 0 and both user ids
        /// default to null, so callers may omit them.
        /// </summary>
        RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, int scheduleId,
            int packageId,  int maximumExecutionTime, List<BackgroundTaskParameter> parameters, 
            int minimumRecordSeverityForSave = 0, int? ownerUserId = null, int? effectiveUserId = null);
        RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId, int scheduleId, int packageId,
            int maximumExecutionTime, List<BackgroundTaskParameter> parameters,
            int minimumRecordSeverityForSave = 0, int? ownerUserId = null, int? effectiveUserId = null); 
        void WriteParameter(string parameterName, object parameterValue);
        void Write(string text, params string[] textParameters);
        void Write(Guid guid, string text, params string[] textParameters);
        /// <summary>
        /// A provider's log written into a task: a null guid means the current one.
        /// </summary>
        void Write(ExternalLog log, Guid? guid, bool useRecordDates = false, string prefix = null);
        void WriteWarning(string text, params string[] textParameters);
        void WriteWarning(Guid guid, string text, params string[] textParameters);
        void WriteWarning(Exception ex, string text, params string[] textParameters);
        void WriteWarning(Guid guid, Exception ex, string text, params string[] textParameters);
        /// <summary>
        /// These WriteError overloads return an Exception, so a caller can write throw
        /// WriteError(ex); the text-only overload below returns void.
        /// </summary>
        Exception WriteError(Exception ex);
        Exception WriteError(Exception ex, string text, params string[] textParameters);
        Exception WriteError(Exception ex, string methodName);
        Exception WriteError(Guid guid, Exception ex, string text, params string[] textParameters);
        void WriteError(string text, params string[] textParameters);
        void CompleteTask(BackgroundTask task);
        void UpdateParam(string name, object value);
        void UpdateParams(Hashtable parameters);
        string FormatExecutionLog(BackgroundTask task);
        string FormatExecutionLog(ExecutionLog executionLog);
        void PurgeCompletedTasks();
        bool HasErrors(BackgroundTask task);
        BackgroundTask GetTask(string taskId);
        BackgroundTask GetTaskWithLogRecords(string taskId, DateTime startLogTime);
        Dictionary<int, BackgroundTask> GetActiveScheduledTasks();
        void SetTaskNotifyOnComplete(string taskId);
        void AddTaskThread();
        /// <summary>
        /// withMessage defaults to true and isStopping to false.
        /// </summary>
        void StopTask(string taskId, bool withMessage = true, bool isStopping = false);
        void PauseTask(string taskId);
        void ResumeTask(string taskId);
        /// <summary>
        /// The parameterless form takes no id, while the overload after it takes an explicit Guid
        /// taskId along with a message.
        /// </summary>
        void InterruptionPoint();
        void InterruptionPoint(Guid taskId, string message);
        void InterruptionPoint(string message);
        void ResetSyslog();
        bool TestSyslogConnection(string host, string protocol, string format, bool ignoreCertErrors);

        /// <summary>
        /// Gets all running tasks that owned by provided user
        /// </summary>
        /// <param name="userId">Owner</param>
        /// <returns>List of running tasks that owned by provided user</returns>
        List<BackgroundTask> GetUserTasks(int userId);

        /// <summary>
        /// Gets all completed tasks that owned by provided user
        /// </summary>
        /// <param name="userId">Owner</param>
        /// <returns>List of completed tasks that owned by provided user</returns>
        List<BackgroundTask> GetUserCompletedTasks(int userId);

        /// <summary>
        /// Gets total number of task
        /// </summary>
        /// <returns>Total number of task</returns>
        int GetTasksNumber();

        /// <summary>
        /// These are counterparts of Write, WriteWarning and WriteError whose names mark them as
        /// not hitting an interruption point.
        /// </summary>
        void WriteWithoutInterruptionPoint(string text);
        void WriteWarningWithoutInterruptionPoint(string text);
        void WriteErrorWithoutInterruptionPoint(string text);
        void WriteErrorWithoutInterruptionPoint(string text, Exception ex);

        bool IsTopTaskPausing();
        void TryDeleteOneTimeSchedule(BackgroundTask task);

        Guid InitAsyncLocalGuid(bool newTask = false);
    }
}
