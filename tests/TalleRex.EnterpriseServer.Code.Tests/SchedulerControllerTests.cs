using System;
using System.Data;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerControllerTests
    {
        private static SchedulerController Controller() => new SchedulerController(null, null, null, null, null, null);

        [Fact]
        public void TheNextRunIsTheFirstScheduledTimeAfterNow()
        {
            DateTime now = DateTime.Now;

            var daily = new ScheduleInfo { ScheduleType = ScheduleType.Daily, StartTime = now.AddDays(-3).AddMinutes(-1) };
            Controller().CalculateNextStartTime(daily);
            Assert.Equal(now.Date.AddDays(1) + daily.StartTime.TimeOfDay, daily.NextRun);

            var interval = new ScheduleInfo { ScheduleType = ScheduleType.Interval, StartTime = now.AddSeconds(-150), Interval = 60 };
            Controller().CalculateNextStartTime(interval);
            Assert.Equal(interval.StartTime.AddSeconds(180), interval.NextRun);

            DateTime tomorrow = now.AddDays(1);
            var weekly = new ScheduleInfo
            {
                ScheduleType = ScheduleType.Weekly,
                StartTime = now.AddMinutes(-1),
                WeekDays = (ScheduleWeekDays)(1 << (((int)tomorrow.DayOfWeek + 6) % 7)),
            };
            Controller().CalculateNextStartTime(weekly);
            Assert.Equal(tomorrow.Date + weekly.StartTime.TimeOfDay, weekly.NextRun);

            var oneTime = new ScheduleInfo { ScheduleType = ScheduleType.OneTime, StartTime = now.AddHours(2) };
            Controller().CalculateNextStartTime(oneTime);
            Assert.Equal(oneTime.StartTime, oneTime.NextRun);
        }

        [Fact]
        public void AJobIsBuiltFromTheScheduleResultSetsAndARunDuringStopDoesNotStartItsTask()
        {
            var ds = new DataSet();
            DataTable schedule = ds.Tables.Add();
            schedule.Columns.Add("ScheduleID", typeof(int));
            schedule.Columns.Add("TaskID");
            schedule.Columns.Add("ScheduleTypeID");
            schedule.Columns.Add("MaxExecutionTime", typeof(int));
            schedule.Rows.Add(7, "SCHEDULE_TASK_BACKUP", "Daily", 3600);
            DataTable task = ds.Tables.Add();
            task.Columns.Add("TaskID");
            task.Columns.Add("TaskType");
            task.Columns.Add("RoleID", typeof(int));
            task.Rows.Add("SCHEDULE_TASK_BACKUP", "Backup.Task, Backup", 1);
            DataTable parameters = ds.Tables.Add();
            parameters.Columns.Add("ScheduleID", typeof(int));
            parameters.Columns.Add("ParameterID");
            parameters.Columns.Add("DataTypeID");
            parameters.Columns.Add("ParameterValue");
            parameters.Rows.Add(7, "FOLDER", "String", @"C:\backup");

            SchedulerJob job = Controller().CreateCompleteScheduleFromDataSet(ds);

            Assert.Equal(7, job.ScheduleInfo.ScheduleId);
            Assert.Equal(ScheduleType.Daily, job.ScheduleInfo.ScheduleType);
            Assert.Equal("Backup.Task, Backup", job.Task.TaskType);
            ScheduleTaskParameterInfo parameter = Assert.Single(job.ScheduleInfo.Parameters);
            Assert.Equal(("FOLDER", ScheduleTaskParameterType.String, @"C:\backup"), (parameter.ParameterId, parameter.DataType, parameter.ParameterValue));

            // The controller built the job without a scope factory: running its task would throw.
            job.GlobalTaskSemaphore = new SemaphoreSlim(1, 1);
            Thread thread = job.Run(() => true);
            Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
            Assert.Equal(1, job.GlobalTaskSemaphore.CurrentCount);

            schedule.Rows.Clear();
            Assert.Null(Controller().CreateCompleteScheduleFromDataSet(ds));
        }

        [Fact]
        public void AManualRunThatTheSchedulerMarksRunningBecomesTheTaskManagersCurrentTask()
        {
            var storage = global::System.Reflection.DispatchProxy.Create<IDataProvider, TaskManagerTests.DataProviderRecorder>();
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(storage);
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            var controller = new TaskController(storage, null, null, new Defer<ITaskManager>(() => taskManager));
            var calls = ((TaskManagerTests.DataProviderRecorder)(object)storage).Calls;

            // As the Scheduler's RunBackgroundTask does with a Starting task it picked up.
            taskManager.InitAsyncLocalGuid(true);
            var task = new BackgroundTask { Id = 5, TaskId = "manual-5", ScheduleId = 3, Guid = taskManager.AsyncLocalGuid, Status = BackgroundTaskStatus.Running };
            Assert.False(controller.UpdateTaskAndRemoveIfNeed(task, true));
            Assert.Same(task, taskManager.TopTask);
            Assert.Equal(BackgroundTaskStatus.Running, calls.Single(c => c.Name == "UpdateBackgroundTask").Args[15]);

            taskManager.CompleteTask(task);
            Assert.Null(taskManager.TopTask);
            Assert.True(task.Completed);

            // A completed task is removed from storage instead of written.
            calls.Clear();
            Assert.True(controller.UpdateTaskAndRemoveIfNeed(task, true));
            Assert.Equal(("DeleteBackgroundTask", 5), (calls.Single().Name, (int)calls.Single().Args[0]));
        }
    }
}
