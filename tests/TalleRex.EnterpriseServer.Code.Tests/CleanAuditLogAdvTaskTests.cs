using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class CleanAuditLogAdvTaskTests
    {
        // The task as the scheduler builds it from SCHEDULE_TASK_CLEAN_AUDIT_LOG_ADVANCED's TaskType, run with the
        // schedule's parameters; the filters it hands the audit log.
        private static async Task<List<AuditLogClearFilter>> Run(params (string Name, string Value)[] parameters)
        {
            var auditLog = global::System.Reflection.DispatchProxy.Create<IAuditLogController, SchedulerTasks2Tests.Answering>();
            var calls = (SchedulerTasks2Tests.Answering)(object)auditLog;
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(auditLog);
            var provider = services.BuildServiceProvider().CreateScope().ServiceProvider;
            var taskManager = provider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                foreach (var (name, value) in parameters)
                    taskManager.WriteParameter(name, value);
                var task = (SchedulerTask)provider.CreateInstance("TalleRex.EnterpriseServer.Code.SchedulerTasks.CleanAuditLogAdvTask, TalleRex.EnterpriseServer.Code");
                await task.DoWorkAsync();
            }
            return calls.Calls.Where(c => c.Name == nameof(IAuditLogController.DeleteAuditLogRecords)).Select(c => (AuditLogClearFilter)c.Args[0]).ToList();
        }

        [Fact]
        public async Task Deletes_once_per_selected_severity_and_once_for_every_severity_when_none_is_selected()
        {
            var selected = await Run(("NUMBER_OF_DAYS", "30"), ("SOURCE_NAME", "EXCHANGE"), ("TASK_NAME", ""), ("ITEM_NAME", ""),
                ("INCLUDE_INFORMATION", "false"), ("INCLUDE_WARNING", "true"), ("INCLUDE_ERROR", "true"));
            Assert.Equal(new[] { 1, 2 }, selected.Select(f => f.SeverityId));
            Assert.All(selected, f => Assert.Equal("EXCHANGE", f.SourceName));
            Assert.All(selected, f => Assert.True(f.EndDate < global::System.DateTimeOffset.Now.AddDays(-29)));

            var none = await Run(("NUMBER_OF_DAYS", "30"), ("INCLUDE_INFORMATION", "false"), ("INCLUDE_WARNING", "false"), ("INCLUDE_ERROR", "false"));
            Assert.Equal(-1, Assert.Single(none).SeverityId);

            // A number of days that is no number ends the task before anything is deleted.
            Assert.Empty(await Run(("NUMBER_OF_DAYS", "thirty")));
        }
    }
}
