using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class TaskManagerTests
    {
        // Takes the audit entries the task manager writes when a root task completes.
        private sealed class AuditLogRecorder : IAuditLogController
        {
            public readonly List<BackgroundTask> Entries = new List<BackgroundTask>();
            public void CreateAuditLogEntry(string username, BackgroundTask task) => Entries.Add(task);
            public AuditLogRecordsPaged GetAuditLogRecordsPaged(AuditLogTablePagedFilter filter) => throw new NotSupportedException();
            public byte[] GenerateAuditLogXlsx(AuditLogTablePagedFilter filter) => throw new NotSupportedException();
            public ExecutionLog GetExecutionLog(byte[] binary) => throw new NotSupportedException();
            public DataSet GetAuditLogSources() => throw new NotSupportedException();
            public DataSet GetAuditLogTasks(string sourceName) => throw new NotSupportedException();
            public DataSet GetAuditLogTasksWithSource(string sourceName) => throw new NotSupportedException();
            public DataSet GetAuditLogItems(string sourceName, string taskName) => throw new NotSupportedException();
            public DataSet GetAuditLogCustomers(int userId) => throw new NotSupportedException();
            public DataSet GetAuditLogCustomerOrganizations(int userId) => throw new NotSupportedException();
            public LogRecord GetAuditLogRecord(long id) => throw new NotSupportedException();
            public int DeleteAuditLogRecords(AuditLogClearFilter filter) => throw new NotSupportedException();
            public int DeleteAuditLogRecords(AuditLogClearFilter filter, int timeout) => throw new NotSupportedException();
            public int CountAuditLogRecordsForUser(AuditLogUserClearFilter filter) => throw new NotSupportedException();
            public int DeleteAuditLogRecordsForUser(AuditLogUserClearFilter filter) => throw new NotSupportedException();
            public int DeleteAuditLogRecordsComplete() => throw new NotSupportedException();
        }

        // Takes the background-task procedure calls (name and arguments); AddBackgroundTask answers 7.
        public class DataProviderRecorder : global::System.Reflection.DispatchProxy
        {
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                lock (Calls) Calls.Add((method.Name, args));
                return method.ReturnType == typeof(int) ? 7 : null;
            }
        }

        private static (ITaskManager, AuditLogRecorder, DataProviderRecorder) Create()
        {
            var auditLog = new AuditLogRecorder();
            var storage = global::System.Reflection.DispatchProxy.Create<IDataProvider, DataProviderRecorder>();
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton<IAuditLogController>(auditLog);
            services.AddSingleton(storage);
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            return (taskManager, auditLog, (DataProviderRecorder)(object)storage);
        }

        [Fact]
        public void A_task_started_written_and_completed_goes_to_the_audit_log_with_its_nested_task()
        {
            var (taskManager, auditLog, storage) = Create();
            var log = new ExternalLog();
            log.Info("mailbox found");
            log.Error("quota not set");

            BackgroundTask task;
            using (var running = taskManager.StartTask("EXCHANGE", "CREATE_MAILBOX", "ann@contoso.test", 42))
            {
                task = running.Task;
                taskManager.WriteParameter("Quota", 50);
                taskManager.Write("Creating mailbox");
                using (taskManager.StartTask("EXCHANGE", "SET_QUOTA"))
                {
                    taskManager.Write(log, null, false, "ExternalLog:");
                }
                Assert.Same(task, taskManager.TopTask);
                Assert.Empty(auditLog.Entries);
            }

            Assert.Null(taskManager.TopTask);
            var entry = Assert.Single(auditLog.Entries);
            Assert.Same(task, entry);
            Assert.True(entry.Completed);
            Assert.Equal(42, entry.ItemId);
            Assert.Equal("ann@contoso.test", entry.ItemName);
            Assert.Equal(50, entry.GetParamValue("Quota"));
            Assert.Equal(new[] { "Creating mailbox", "EXCHANGE_SET_QUOTA", "ExternalLog: mailbox found", "ExternalLog: quota not set" },
                entry.Logs.Select(l => l.Text));
            Assert.Equal(new[] { 0, 0, 1, 1 }, entry.Logs.Select(l => l.TextIdent));
            Assert.True(taskManager.HasErrors(entry));
            Assert.Same(task, taskManager.GetTask(task.TaskId));

            // Stored as it ran: both task rows under the thread's Guid, the parameter, every line
            // against the root's row (7), and the rows dropped once the root completed.
            Assert.Equal(new[] { "AddBackgroundTask", "AddBackgroundTaskParam", "AddBackgroundTaskLog",
                    "AddBackgroundTask", "AddBackgroundTaskLog", "AddBackgroundTaskLog", "AddBackgroundTaskLog", "DeleteBackgroundTask", "DeleteBackgroundTasks" },
                storage.Calls.Select(c => c.Name));
            Assert.All(storage.Calls.Where(c => c.Name == "AddBackgroundTaskLog"), c => Assert.Equal(7, c.Args[0]));
            Assert.Equal(task.Guid, storage.Calls.Last().Args[0]);
        }

        [Fact]
        public void A_stopped_task_ends_at_its_next_interruption_point_with_a_warning()
        {
            var (taskManager, auditLog, _) = Create();
            var started = new ManualResetEventSlim();
            var stop = new ManualResetEventSlim();
            string taskId = null;
            Exception thrown = null;

            var thread = new Thread(() =>
            {
                taskManager.InitAsyncLocalGuid(true);
                using (var running = taskManager.StartTask("SCHEDULER", "LONG_RUN"))
                {
                    taskId = running.Task.TaskId;
                    started.Set();
                    stop.Wait();
                    try
                    {
                        taskManager.Write("step 2");
                    }
                    catch (Exception ex)
                    {
                        thrown = ex;
                    }
                }
            });
            thread.Start();
            started.Wait();

            taskManager.StopTask(taskId);
            stop.Set();
            thread.Join();

            Assert.IsAssignableFrom<OperationCanceledException>(thrown);
            var entry = Assert.Single(auditLog.Entries);
            var record = Assert.Single(entry.Logs);
            Assert.Equal(1, record.Severity);
            Assert.Equal("Task stopped by user", record.Text);
        }
    }
}
