using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.Tasks
{
    /// <summary>
    /// The runtime task manager. Every thread of work (a request, a scheduler thread, a background
    /// job) has its own async-local Guid; the tasks started under it form a stack whose first task
    /// is the root. Log lines of nested tasks go into the root's log, indented by depth, with a
    /// start line in their parent; when the root completes, its run goes to the audit log
    /// (IAuditLogController.CreateAuditLogEntry) and stays among the completed tasks until purged.
    /// The running tasks are kept by this process, so every scope's manager sees the same tasks, and
    /// stored through IDataProvider's background-task procedures (a row per task sharing the Guid,
    /// its parameters and log lines) for the scheduler and the task views; the rows go once the
    /// root completes.
    /// </summary>
    public class TaskManager : ITaskManager
    {
        private const int SeverityInformation = 0;
        private const int SeverityWarning = 1;
        private const int SeverityError = 2;

        private static readonly AsyncLocal<Guid> CurrentGuid = new AsyncLocal<Guid>();

        // Tasks started under each Guid, root first.
        private static readonly ConcurrentDictionary<Guid, List<BackgroundTask>> TaskStacks = new ConcurrentDictionary<Guid, List<BackgroundTask>>();

        // Every running task of this process by its TaskId, and what the task model itself does not hold.
        private static readonly ConcurrentDictionary<string, TaskState> RunningTasks = new ConcurrentDictionary<string, TaskState>();

        // Completed root tasks, kept until PurgeCompletedTasks.
        private static readonly ConcurrentDictionary<string, TaskState> CompletedTasks = new ConcurrentDictionary<string, TaskState>();

        private static readonly ConcurrentDictionary<Guid, List<Thread>> SubThreads = new ConcurrentDictionary<Guid, List<Thread>>();

        private readonly ITaskInterruptionSingleton _interruption;
        private readonly IServiceProvider _serviceProvider;

        private sealed class TaskState
        {
            public BackgroundTask Task;
            public bool IsRoot;
            public int IndicatorCurrent;
            public int IndicatorMaximum;
            public bool NotifyOnComplete;
            public readonly ManualResetEventSlim Resumed = new ManualResetEventSlim(true);
        }

        public TaskManager(ITaskInterruptionSingleton interruption, IServiceProvider serviceProvider)
        {
            _interruption = interruption;
            _serviceProvider = serviceProvider;
        }

        #region Current task

        /// <summary>
        /// The Guid of this thread of work; the first read gives the thread one.
        /// </summary>
        public Guid AsyncLocalGuid
        {
            get
            {
                if (CurrentGuid.Value == Guid.Empty)
                    CurrentGuid.Value = Guid.NewGuid();
                return CurrentGuid.Value;
            }
        }

        /// <summary>
        /// newTask gives this thread of work a new Guid even when it has one, so it does not write
        /// into tasks of the thread that started it.
        /// </summary>
        public Guid InitAsyncLocalGuid(bool newTask = false)
        {
            if (newTask || CurrentGuid.Value == Guid.Empty)
                CurrentGuid.Value = Guid.NewGuid();
            return CurrentGuid.Value;
        }

        /// <summary>
        /// The outermost running task of this thread of work (the one a schedule run starts with the schedule's
        /// parameters), or null: tasks read their parameters and schedule from it inside their own nested tasks,
        /// as IsTopTaskPausing asks the same task.
        /// </summary>
        public BackgroundTask TopTask => RootTask;

        private BackgroundTask RootTask
        {
            get
            {
                List<BackgroundTask> stack = Stack(false);
                if (stack == null) return null;
                lock (stack) return stack.Count > 0 ? stack[0] : null;
            }
        }

        private TaskState TopState => TopTask is { } task && RunningTasks.TryGetValue(task.TaskId, out TaskState state) ? state : null;

        public int ItemId
        {
            set { if (TopTask is { } task) task.ItemId = value; }
        }

        public string ItemName
        {
            set { if (TopTask is { } task) task.ItemName = value; }
        }

        public int IndicatorMaximum
        {
            get => TopState?.IndicatorMaximum ?? 0;
            set { if (TopState is { } state) { state.IndicatorMaximum = value; StoreState(state); } }
        }

        public int IndicatorCurrent
        {
            get => TopState?.IndicatorCurrent ?? 0;
            set { if (TopState is { } state) { state.IndicatorCurrent = value; StoreState(state); } }
        }

        public int MaximumExecutionTime
        {
            get => TopTask?.MaximumExecutionTime ?? 0;
            set { if (TopTask is { } task) task.MaximumExecutionTime = value; }
        }

        private List<BackgroundTask> Stack(bool create)
        {
            Guid guid = CurrentGuid.Value;
            if (guid == Guid.Empty) return null;
            return create ? TaskStacks.GetOrAdd(guid, _ => new List<BackgroundTask>()) : TaskStacks.TryGetValue(guid, out var stack) ? stack : null;
        }

        #endregion

        #region Start and complete

        public RunningBackgroundTask StartTask(string source, string taskName) =>
            StartTask(null, source, taskName, null, 0, 0, 0, 0, null);

        public RunningBackgroundTask StartTask(string source, string taskName, int itemId) =>
            StartTask(null, source, taskName, null, itemId, 0, 0, 0, null);

        public RunningBackgroundTask StartTask(string source, string taskName, int itemId, BackgroundTaskParameter parameter) =>
            StartTask(null, source, taskName, null, itemId, 0, 0, 0, [parameter]);

        public RunningBackgroundTask StartTask(string source, string taskName, int itemId, List<BackgroundTaskParameter> parameters) =>
            StartTask(null, source, taskName, null, itemId, 0, 0, 0, parameters);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName) =>
            StartTask(null, source, taskName, itemName, 0, 0, 0, 0, null);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId) =>
            StartTask(null, source, taskName, itemName, itemId, 0, 0, 0, null);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, BackgroundTaskParameter parameter) =>
            StartTask(null, source, taskName, itemName, 0, 0, 0, 0, [parameter]);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, List<BackgroundTaskParameter> parameters) =>
            StartTask(null, source, taskName, itemName, 0, 0, 0, 0, parameters);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, BackgroundTaskParameter parameter) =>
            StartTask(null, source, taskName, itemName, itemId, 0, 0, 0, [parameter]);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, List<BackgroundTaskParameter> parameters) =>
            StartTask(null, source, taskName, itemName, itemId, 0, 0, 0, parameters);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, int packageId, BackgroundTaskParameter parameter) =>
            StartTask(null, source, taskName, itemName, itemId, 0, packageId, 0, [parameter]);

        public RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId) =>
            StartTask(taskId, source, taskName, itemName, itemId, 0, 0, 0, null);

        public RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId, int packageId) =>
            StartTask(taskId, source, taskName, itemName, itemId, 0, packageId, 0, null);

        public RunningBackgroundTask StartTask(string source, string taskName, object itemName, int itemId, int scheduleId,
            int packageId, int maximumExecutionTime, List<BackgroundTaskParameter> parameters,
            int minimumRecordSeverityForSave = 0, int? ownerUserId = null, int? effectiveUserId = null) =>
            StartTask(null, source, taskName, itemName, itemId, scheduleId, packageId, maximumExecutionTime, parameters,
                minimumRecordSeverityForSave, ownerUserId, effectiveUserId);

        /// <summary>
        /// A task started while another runs under the same Guid is nested: its parent gets a start
        /// line and its own lines go into the root's log one level deeper. The owner and effective
        /// user are the signed-in principal's unless given.
        /// </summary>
        public RunningBackgroundTask StartTask(string taskId, string source, string taskName, object itemName, int itemId, int scheduleId, int packageId,
            int maximumExecutionTime, List<BackgroundTaskParameter> parameters,
            int minimumRecordSeverityForSave = 0, int? ownerUserId = null, int? effectiveUserId = null)
        {
            var principal = CurrentPrincipal();
            string itemNameText = itemName?.ToString() ?? string.Empty;

            var task = new BackgroundTask
            {
                Guid = AsyncLocalGuid,
                TaskId = string.IsNullOrEmpty(taskId) ? Guid.NewGuid().ToString("N") : taskId,
                Source = source,
                TaskName = taskName,
                ItemName = itemNameText,
                ItemId = itemId,
                ScheduleId = scheduleId,
                PackageId = packageId,
                MaximumExecutionTime = maximumExecutionTime,
                MinimumRecordSeverityForSave = minimumRecordSeverityForSave,
                UserId = ownerUserId ?? principal?.UserId ?? 0,
                EffectiveUserId = effectiveUserId ?? principal?.EffectiveUserId ?? 0,
                StartDate = DateTime.Now,
                Status = BackgroundTaskStatus.Run,
                Params = parameters?.Where(p => p != null).ToList() ?? new List<BackgroundTaskParameter>(),
            };

            List<BackgroundTask> stack = Stack(true);
            bool isRoot;
            BackgroundTaskLogRecord startRecord = null;
            lock (stack)
            {
                isRoot = stack.Count == 0;
                if (!isRoot)
                    startRecord = AddRecord(stack, SeverityInformation, source + "_" + taskName, [itemNameText], null, innerTaskStart: 1);
                stack.Add(task);
            }

            var state = new TaskState { Task = task, IsRoot = isRoot };
            RunningTasks[task.TaskId] = state;
            Store(data =>
            {
                task.Id = data.AddBackgroundTask(task.Guid, task.TaskId, task.ScheduleId, task.PackageId, task.UserId, task.EffectiveUserId,
                    task.TaskName, task.ItemId, task.ItemName, task.StartDate, 0, 0, task.MaximumExecutionTime, task.Source, task.Severity,
                    false, false, task.Status, task.MinimumRecordSeverityForSave);
                foreach (BackgroundTaskParameter parameter in task.Params)
                    StoreParam(data, task, parameter);
            });
            if (!isRoot)
                StoreLog(RootOf(task.Guid), startRecord);
            if (!_interruption.TaskThreadExists(task.Guid))
                _interruption.AddTaskThread(task.Guid, Thread.CurrentThread);

            return new RunningBackgroundTask(task, this);
        }

        /// <summary>
        /// Finishes the task and the tasks nested in it. A root task ends its thread of work: it is
        /// written to the audit log and kept among the completed tasks.
        /// </summary>
        public void CompleteTask(BackgroundTask task)
        {
            if (task == null) return;

            List<BackgroundTask> stack = TaskStacks.TryGetValue(task.Guid, out var s) ? s : null;
            bool root = true;
            if (stack != null)
            {
                lock (stack)
                {
                    int index = stack.FindIndex(t => t.TaskId == task.TaskId);
                    if (index >= 0)
                    {
                        root = index == 0;
                        for (int i = stack.Count - 1; i >= index; i--)
                        {
                            Finish(stack[i]);
                            if (i > 0)
                            {
                                RunningTasks.TryRemove(stack[i].TaskId, out _);
                                int nestedId = stack[i].Id;
                                Store(data => data.DeleteBackgroundTask(nestedId));
                            }
                        }
                        stack.RemoveRange(index, stack.Count - index);
                    }
                    if (stack.Count == 0)
                        TaskStacks.TryRemove(task.Guid, out _);
                }
            }
            else
            {
                Finish(task);
            }

            if (!root) return;

            RunningTasks.TryRemove(task.TaskId, out TaskState state);
            state ??= new TaskState { Task = task };
            CompletedTasks[task.TaskId] = state;
            state.Resumed.Set();
            _interruption.ClearThread(task.Guid, null);
            DeleteSubThreads(task.Guid);

            Store(data => data.DeleteBackgroundTasks(task.Guid));
            WriteAuditLog(task);
        }

        private BackgroundTask RootOf(Guid guid)
        {
            if (!TaskStacks.TryGetValue(guid, out var stack)) return null;
            lock (stack) return stack.Count > 0 ? stack[0] : null;
        }

        /// <summary>
        /// A storage failure is traced and the task goes on: the task's run does not hang on its record.
        /// </summary>
        private void Store(Action<IDataProvider> action)
        {
            var dataProvider = _serviceProvider?.GetService<IDataProvider>();
            if (dataProvider == null) return;
            try
            {
                action(dataProvider);
            }
            catch (Exception ex)
            {
                global::System.Diagnostics.Trace.TraceError("Background task storage failed: " + ex);
            }
        }

        private void StoreState(TaskState state)
        {
            BackgroundTask task = state.Task;
            Store(data => data.UpdateBackgroundTask(task.Guid, task.Id, task.ScheduleId, task.PackageId, task.TaskName, task.ItemId,
                task.ItemName, task.Completed ? task.FinishDate : DateTime.Now, state.IndicatorCurrent, state.IndicatorMaximum,
                task.MaximumExecutionTime, task.Source, task.Severity, task.Completed, state.NotifyOnComplete, task.Status,
                task.MinimumRecordSeverityForSave));
        }

        private static void StoreParam(IDataProvider data, BackgroundTask task, BackgroundTaskParameter parameter)
        {
            data.AddBackgroundTaskParam(task.Id, parameter.Name,
                Convert.ToString(parameter.Value, global::System.Globalization.CultureInfo.InvariantCulture),
                parameter.Value?.GetType().FullName);
        }

        private void StoreLog(BackgroundTask root, BackgroundTaskLogRecord record)
        {
            if (root == null || record == null) return;
            string xmlParameters = null;
            if (record.TextParameters != null)
            {
                using var writer = new StringWriter();
                new global::System.Xml.Serialization.XmlSerializer(typeof(string[])).Serialize(writer, record.TextParameters);
                xmlParameters = writer.ToString();
            }
            Store(data => data.AddBackgroundTaskLog(root.Id, record.Date, record.ExceptionStackTrace, record.InnerTaskStart == 1,
                record.Severity, record.Text, record.TextIdent, xmlParameters));
        }

        private static void Finish(BackgroundTask task)
        {
            task.FinishDate = DateTime.Now;
            task.Completed = true;
        }

        private void WriteAuditLog(BackgroundTask task)
        {
            var auditLog = _serviceProvider?.GetService<IAuditLogController>();
            if (auditLog == null) return;

            try
            {
                auditLog.CreateAuditLogEntry(CurrentPrincipal()?.Identity?.Name, task);
            }
            catch (Exception ex)
            {
                // The task has run whatever its log's fate; a failing audit log must not fail it.
                global::System.Diagnostics.Trace.TraceError("Task " + task.Source + "_" + task.TaskName + " could not be written to the audit log: " + ex);
            }
        }

        private Common.EnterpriseServerPrincipal CurrentPrincipal()
        {
            try
            {
                return _serviceProvider?.GetService<Common.SecurityContext>()?.User;
            }
            catch
            {
                // No principal signed in (a scheduler or start-up thread).
                return null;
            }
        }

        #endregion

        #region Run actions in tasks

        public void RunActionAndTaskWhenError(string source, string taskName, Action action)
        {
            RunActionAndTaskWhenError<object>(source, taskName, () =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Runs the action outside any task; only when it throws is a task written, holding the error,
        /// and the caller gets a new T.
        /// </summary>
        public T RunActionAndTaskWhenError<T>(string source, string taskName, Func<T> action) where T : new()
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                using (StartTask(source, taskName))
                {
                    WriteError(ex);
                }
                return new T();
            }
        }

        /// <summary>
        /// The error is written to the task (unless suppressErrorLog) and not thrown on.
        /// </summary>
        public void RunActionInsideTask(string source, string taskName, Action action, bool suppressErrorLog = false)
        {
            using (StartTask(source, taskName))
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    if (!suppressErrorLog) WriteError(ex);
                }
            }
        }

        public async Task RunActionInsideTaskAsync(string source, string taskName, Func<Task> action, bool suppressErrorLog = false)
        {
            using (StartTask(source, taskName))
            {
                try
                {
                    await action();
                }
                catch (Exception ex)
                {
                    if (!suppressErrorLog) WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The action gets a successful result to fill; when it throws, that result is marked failed
        /// with the error and returned.
        /// </summary>
        public ResultObject RunActionInsideTask(string source, string taskName, Func<ResultObject, ResultObject> action)
        {
            var result = new ResultObject { IsSuccess = true };
            using (StartTask(source, taskName))
            {
                try
                {
                    return action(result);
                }
                catch (Exception ex)
                {
                    WriteError(ex);
                    result.AddError(source + "_" + taskName, ex);
                    return result;
                }
            }
        }

        #endregion

        #region Sub-threads

        /// <summary>
        /// The sub-thread shares this thread of work's Guid, so it writes into the same task and
        /// stops with it.
        /// </summary>
        public Thread CreateSubThread(Action action)
        {
            Guid guid = AsyncLocalGuid;
            Thread thread = null;
            thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    _interruption.RemoveSubThread(thread);
                }
            });
            SubThreads.GetOrAdd(guid, _ => new List<Thread>()).Add(thread);
            _interruption.AddSubThread(thread);
            return thread;
        }

        public Task CreateSubThreadTask(Action action)
        {
            // The Guid is made before Task.Run captures the context, so the task shares it.
            _ = AsyncLocalGuid;
            return Task.Run(action);
        }

        public void DeleteSubThreads(Guid guid)
        {
            if (SubThreads.TryRemove(guid, out var threads))
            {
                foreach (Thread thread in threads)
                    _interruption.RemoveSubThread(thread);
            }
        }

        public void AddTaskThread()
        {
            _interruption.AddTaskThread(AsyncLocalGuid, Thread.CurrentThread);
        }

        /// <summary>
        /// A stored task that this thread of work now runs (a manual run the scheduler picked up,
        /// TaskController.UpdateTaskAndRemoveIfNeed) becomes its root task, when it has none yet.
        /// </summary>
        internal void Adopt(BackgroundTask task)
        {
            if (task.Guid != AsyncLocalGuid) return;
            List<BackgroundTask> stack = Stack(true);
            lock (stack)
            {
                if (stack.Count > 0) return;
                stack.Add(task);
            }
            RunningTasks[task.TaskId] = new TaskState { Task = task, IsRoot = true };
            if (!_interruption.TaskThreadExists(task.Guid))
                _interruption.AddTaskThread(task.Guid, Thread.CurrentThread);
        }

        #endregion

        #region Writing

        public void WriteParameter(string parameterName, object parameterValue)
        {
            if (TopTask is not { } task) return;
            var parameter = new BackgroundTaskParameter(parameterName, parameterValue);
            task.Params.Add(parameter);
            Store(data => StoreParam(data, task, parameter));
        }

        /// <summary>
        /// Sets the parameter of that name, or adds it; the stored parameters are written anew.
        /// </summary>
        public void UpdateParam(string name, object value)
        {
            if (TopTask is not { } task) return;
            var parameter = task.Params.FirstOrDefault(p => p.Name == name);
            if (parameter != null) parameter.Value = value;
            else task.Params.Add(new BackgroundTaskParameter(name, value));
            Store(data =>
            {
                data.DeleteBackgroundTaskParams(task.Id);
                foreach (BackgroundTaskParameter p in task.Params.ToList())
                    StoreParam(data, task, p);
            });
        }

        public void UpdateParams(Hashtable parameters)
        {
            if (parameters == null) return;
            foreach (DictionaryEntry entry in parameters)
                UpdateParam(entry.Key?.ToString(), entry.Value);
        }

        public void Write(string text, params string[] textParameters)
        {
            InterruptionPoint();
            WriteRecord(CurrentGuid.Value, SeverityInformation, text, textParameters, null);
        }

        public void Write(Guid guid, string text, params string[] textParameters)
        {
            WriteRecord(guid, SeverityInformation, text, textParameters, null);
        }

        /// <summary>
        /// A provider's log, one line per record behind the prefix, each with its own level. With
        /// useRecordDates the lines keep the times the provider wrote them at, so a run's own
        /// timeline shows; else they are dated now. A null guid writes to this thread of work's task.
        /// </summary>
        public void Write(ExternalLog log, Guid? guid, bool useRecordDates = false, string prefix = null)
        {
            if (log?.Records == null) return;
            Guid target = guid ?? CurrentGuid.Value;
            foreach (ExternalLogRecord record in log.Records.ToList())
            {
                int severity = record.Level switch
                {
                    ExternalLogLevel.Error => SeverityError,
                    ExternalLogLevel.Warning => SeverityWarning,
                    _ => SeverityInformation,
                };
                string text = string.IsNullOrEmpty(prefix) ? record.Message : prefix + " " + record.Message;
                WriteRecord(target, severity, text, null, null, useRecordDates ? record.Date.ToLocalTime() : null);
            }
        }

        public void WriteWarning(string text, params string[] textParameters)
        {
            InterruptionPoint();
            WriteRecord(CurrentGuid.Value, SeverityWarning, text, textParameters, null);
        }

        public void WriteWarning(Guid guid, string text, params string[] textParameters)
        {
            WriteRecord(guid, SeverityWarning, text, textParameters, null);
        }

        public void WriteWarning(Exception ex, string text, params string[] textParameters)
        {
            WriteRecord(CurrentGuid.Value, SeverityWarning, text, textParameters, ex);
        }

        public void WriteWarning(Guid guid, Exception ex, string text, params string[] textParameters)
        {
            WriteRecord(guid, SeverityWarning, text, textParameters, ex);
        }

        public Exception WriteError(Exception ex)
        {
            return WriteError(CurrentGuid.Value, ex, ex?.Message);
        }

        public Exception WriteError(Exception ex, string text, params string[] textParameters)
        {
            return WriteError(CurrentGuid.Value, ex, text, textParameters);
        }

        /// <summary>
        /// The form that names the method that failed, as the text of the error line.
        /// </summary>
        public Exception WriteError(Exception ex, string methodName)
        {
            return WriteError(CurrentGuid.Value, ex, methodName);
        }

        public Exception WriteError(Guid guid, Exception ex, string text, params string[] textParameters)
        {
            WriteRecord(guid, SeverityError, text, textParameters, ex);
            return ex;
        }

        public void WriteError(string text, params string[] textParameters)
        {
            InterruptionPoint();
            WriteRecord(CurrentGuid.Value, SeverityError, text, textParameters, null);
        }

        public void WriteWithoutInterruptionPoint(string text)
        {
            WriteRecord(CurrentGuid.Value, SeverityInformation, text, null, null);
        }

        public void WriteWarningWithoutInterruptionPoint(string text)
        {
            WriteRecord(CurrentGuid.Value, SeverityWarning, text, null, null);
        }

        public void WriteErrorWithoutInterruptionPoint(string text)
        {
            WriteRecord(CurrentGuid.Value, SeverityError, text, null, null);
        }

        public void WriteErrorWithoutInterruptionPoint(string text, Exception ex)
        {
            WriteRecord(CurrentGuid.Value, SeverityError, text, null, ex);
        }

        /// <summary>
        /// A line for the task of that Guid; with no task running there, nothing is written.
        /// </summary>
        private void WriteRecord(Guid guid, int severity, string text, string[] textParameters, Exception ex, DateTime? date = null)
        {
            if (guid == Guid.Empty || !TaskStacks.TryGetValue(guid, out var stack)) return;
            BackgroundTaskLogRecord record;
            BackgroundTask root;
            lock (stack)
            {
                if (stack.Count == 0) return;
                root = stack[0];
                record = AddRecord(stack, severity, text, textParameters, ex, innerTaskStart: 0, date);
            }
            StoreLog(root, record);
        }

        // Called with the stack locked. Lines go to the root; an error marks every task of the stack.
        private static BackgroundTaskLogRecord AddRecord(List<BackgroundTask> stack, int severity, string text, string[] textParameters, Exception ex, int innerTaskStart, DateTime? date = null)
        {
            BackgroundTask root = stack[0];
            var record = new BackgroundTaskLogRecord
            {
                Date = date ?? DateTime.Now,
                Severity = severity,
                Text = text ?? ex?.Message ?? string.Empty,
                TextParameters = textParameters is { Length: > 0 } ? textParameters : null,
                TextIdent = stack.Count - 1,
                ExceptionStackTrace = ex?.ToString(),
                InnerTaskStart = innerTaskStart,
                TaskId = root.Id,
            };
            root.Logs.Add(record);

            foreach (BackgroundTask task in stack)
                task.Severity = Math.Max(task.Severity, severity);
            return record;
        }

        #endregion

        #region Reading

        public string FormatExecutionLog(BackgroundTask task)
        {
            if (task == null) return string.Empty;
            return FormatExecutionLog(new ExecutionLog
            {
                ExecutionLogParameters = task.Params.Select(p => new ExecutionLogParameter { Name = p.Name, Value = p.Value?.ToString() }).ToArray(),
                ExecutionLogRecords = task.Logs.Select(l => new ExecutionLogRecord
                {
                    Date = l.Date,
                    Severity = (AuditLogSeverity)l.Severity,
                    Information = l.Text,
                    Ident = l.TextIdent,
                    StackTrace = l.ExceptionStackTrace,
                    TextParameters = l.TextParameters ?? [],
                }).ToArray(),
            });
        }

        /// <summary>
        /// Plain text: the parameters, then one line per record with its time, severity and indent,
        /// its placeholders filled, and a stack trace under it where there is one.
        /// </summary>
        public string FormatExecutionLog(ExecutionLog executionLog)
        {
            var text = new StringBuilder();
            if (executionLog == null) return string.Empty;

            foreach (ExecutionLogParameter parameter in executionLog.ExecutionLogParameters ?? [])
                text.AppendLine(parameter.Name + ": " + parameter.Value);

            foreach (ExecutionLogRecord record in executionLog.ExecutionLogRecords ?? [])
            {
                string information = record.Information ?? string.Empty;
                string[] parameters = record.TextParameters ?? [];
                for (int i = 0; i < parameters.Length; i++)
                    information = information.Replace("{" + i + "}", parameters[i] ?? string.Empty);

                text.Append(record.Date.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ')
                    .Append(record.Severity.ToString().ToUpperInvariant()).Append(' ')
                    .Append(new string(' ', Math.Max(0, record.Ident) * 2))
                    .AppendLine(information);

                if (!string.IsNullOrEmpty(record.StackTrace))
                    text.AppendLine(record.StackTrace);
            }

            return text.ToString();
        }

        public void PurgeCompletedTasks()
        {
            CompletedTasks.Clear();
        }

        public bool HasErrors(BackgroundTask task)
        {
            return task != null && (task.Severity >= SeverityError || task.Logs.Any(l => l.Severity >= SeverityError));
        }

        public BackgroundTask GetTask(string taskId)
        {
            if (string.IsNullOrEmpty(taskId)) return null;
            return RunningTasks.TryGetValue(taskId, out TaskState state) || CompletedTasks.TryGetValue(taskId, out state) ? state.Task : null;
        }

        /// <summary>
        /// A copy of the task holding only the log records written at or after startLogTime.
        /// </summary>
        public BackgroundTask GetTaskWithLogRecords(string taskId, DateTime startLogTime)
        {
            BackgroundTask task = GetTask(taskId);
            if (task == null) return null;

            List<BackgroundTaskLogRecord> logs;
            lock (TaskStacks.TryGetValue(task.Guid, out var stack) ? stack : (object)task)
                logs = task.Logs.Where(l => l.Date >= startLogTime).ToList();

            return new BackgroundTask
            {
                Guid = task.Guid, TaskId = task.TaskId, ScheduleId = task.ScheduleId, PackageId = task.PackageId,
                UserId = task.UserId, EffectiveUserId = task.EffectiveUserId, Source = task.Source, TaskName = task.TaskName,
                ItemId = task.ItemId, ItemName = task.ItemName, StartDate = task.StartDate, FinishDate = task.FinishDate,
                MaximumExecutionTime = task.MaximumExecutionTime, Severity = task.Severity,
                MinimumRecordSeverityForSave = task.MinimumRecordSeverityForSave, Completed = task.Completed,
                Status = task.Status, Params = task.Params.ToList(), Logs = logs,
            };
        }

        /// <summary>
        /// The running scheduled tasks of this process by schedule; a schedule runs one root task.
        /// </summary>
        public Dictionary<int, BackgroundTask> GetActiveScheduledTasks()
        {
            var result = new Dictionary<int, BackgroundTask>();
            foreach (TaskState state in RunningTasks.Values)
            {
                if (state.IsRoot && state.Task.ScheduleId > 0 && !state.Task.Completed)
                    result[state.Task.ScheduleId] = state.Task;
            }
            return result;
        }

        public void SetTaskNotifyOnComplete(string taskId)
        {
            if (!string.IsNullOrEmpty(taskId) && RunningTasks.TryGetValue(taskId, out TaskState state))
            {
                state.NotifyOnComplete = true;
                StoreState(state);
            }
        }

        /// <summary>
        /// The user's running tasks; a nested task counts as part of its root.
        /// </summary>
        public List<BackgroundTask> GetUserTasks(int userId)
        {
            return RunningTasks.Values.Where(s => s.IsRoot).Select(s => s.Task).Where(t => t.UserId == userId).OrderBy(t => t.StartDate).ToList();
        }

        /// <summary>
        /// The user's completed tasks that were asked to notify on completion.
        /// </summary>
        public List<BackgroundTask> GetUserCompletedTasks(int userId)
        {
            return CompletedTasks.Values.Where(s => s.NotifyOnComplete && s.Task.UserId == userId)
                .Select(s => s.Task).OrderBy(t => t.FinishDate).ToList();
        }

        public int GetTasksNumber()
        {
            return RunningTasks.Values.Count(s => s.IsRoot);
        }

        #endregion

        #region Stop, pause, interruption

        /// <summary>
        /// Asks the task's thread of work to stop at its next interruption point; with withMessage
        /// the task's log says so. isStopping marks a stop of the whole scheduler.
        /// </summary>
        public void StopTask(string taskId, bool withMessage = true, bool isStopping = false)
        {
            if (string.IsNullOrEmpty(taskId) || !RunningTasks.TryGetValue(taskId, out TaskState state)) return;

            BackgroundTask task = state.Task;
            task.Status = isStopping ? BackgroundTaskStatus.Stopping : BackgroundTaskStatus.Abort;
            _interruption.SetCancellationForTask(task.Guid, withMessage
                ? () => WriteWarning(task.Guid, isStopping ? "Task interrupted: the scheduler is stopping" : "Task stopped by user")
                : null);
            state.Resumed.Set();
            StoreState(state);
        }

        public void PauseTask(string taskId)
        {
            if (string.IsNullOrEmpty(taskId) || !RunningTasks.TryGetValue(taskId, out TaskState state)) return;
            state.Task.Status = BackgroundTaskStatus.Pausing;
            state.Resumed.Reset();
            StoreState(state);
        }

        public void ResumeTask(string taskId)
        {
            if (string.IsNullOrEmpty(taskId) || !RunningTasks.TryGetValue(taskId, out TaskState state)) return;
            state.Task.Status = BackgroundTaskStatus.Run;
            state.Resumed.Set();
            StoreState(state);
        }

        public bool IsTopTaskPausing()
        {
            return RootTask?.Status is BackgroundTaskStatus.PauseStart or BackgroundTaskStatus.Pausing or BackgroundTaskStatus.Paused;
        }

        public void InterruptionPoint()
        {
            InterruptionPoint(CurrentGuid.Value, null);
        }

        public void InterruptionPoint(string message)
        {
            InterruptionPoint(CurrentGuid.Value, message);
        }

        /// <summary>
        /// Waits here while the task is paused, and throws OperationCanceledException once it was
        /// stopped, after writing the message as a warning.
        /// </summary>
        public void InterruptionPoint(Guid taskId, string message)
        {
            if (taskId == Guid.Empty) return;

            if (TaskStacks.TryGetValue(taskId, out var stack))
            {
                BackgroundTask root;
                lock (stack) root = stack.Count > 0 ? stack[0] : null;
                if (root != null && RunningTasks.TryGetValue(root.TaskId, out TaskState state) && !state.Resumed.IsSet)
                {
                    root.Status = BackgroundTaskStatus.Paused;
                    StoreState(state);
                    state.Resumed.Wait(_interruption.GetCancellationToken(taskId));
                }
            }

            _interruption.InterruptionPoint(taskId, message == null ? null : () => WriteWarning(taskId, message));
        }

        #endregion

        #region Schedules

        /// <summary>
        /// Deletes the task's schedule when it is a one-time schedule; a failure is only a warning.
        /// </summary>
        public void TryDeleteOneTimeSchedule(BackgroundTask task)
        {
            if (task == null || task.ScheduleId <= 0) return;
            try
            {
                var schedulerController = _serviceProvider.GetRequiredService<ISchedulerController>();
                var schedule = schedulerController.GetScheduleInternal(task.ScheduleId);
                if (schedule != null && schedule.ScheduleType == ScheduleType.OneTime)
                    schedulerController.DeleteSchedule(task.ScheduleId);
            }
            catch (Exception ex)
            {
                WriteWarning(task.Guid, ex, "Could not delete the one-time schedule {0}", task.ScheduleId.ToString());
            }
        }

        #endregion

        #region Syslog

        /// <summary>
        /// Nothing is cached between calls: each test connects anew.
        /// </summary>
        public void ResetSyslog()
        {
        }

        /// <summary>
        /// Sends one test message to the syslog server (protocol udp, tcp or tls; format rfc5424 or
        /// rfc3164) and says whether it went out.
        /// </summary>
        public bool TestSyslogConnection(string host, string protocol, string format, bool ignoreCertErrors)
        {
            if (string.IsNullOrWhiteSpace(host)) return false;

            string name = host.Trim();
            string proto = (protocol ?? "udp").Trim().ToLowerInvariant();
            int port = proto == "tls" ? 6514 : 514;
            int colon = name.LastIndexOf(':');
            if (colon > 0 && int.TryParse(name.Substring(colon + 1), out int givenPort))
            {
                port = givenPort;
                name = name.Substring(0, colon);
            }

            // Facility user (1), severity informational (6).
            string message = string.Equals(format, "rfc3164", StringComparison.OrdinalIgnoreCase)
                ? $"<14>{DateTime.Now:MMM dd HH:mm:ss} {Environment.MachineName} EnterpriseServer: Syslog connection test"
                : $"<14>1 {DateTimeOffset.UtcNow:yyyy-MM-ddTHH:mm:ss.fffZ} {Environment.MachineName} EnterpriseServer - - - Syslog connection test";
            byte[] bytes = Encoding.UTF8.GetBytes(message);

            try
            {
                if (proto == "udp")
                {
                    using var udp = new UdpClient();
                    udp.Send(bytes, bytes.Length, name, port);
                    return true;
                }

                using var tcp = new TcpClient();
                if (!tcp.ConnectAsync(name, port).Wait(TimeSpan.FromSeconds(10))) return false;
                Stream stream = tcp.GetStream();
                if (proto == "tls")
                {
                    var ssl = new SslStream(stream, false, (_, _, _, errors) => ignoreCertErrors || errors == SslPolicyErrors.None);
                    ssl.AuthenticateAsClient(name);
                    stream = ssl;
                }
                // Octet counting framing (RFC 6587).
                byte[] framed = Encoding.UTF8.GetBytes(bytes.Length + " ").Concat(bytes).ToArray();
                stream.Write(framed, 0, framed.Length);
                stream.Flush();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
