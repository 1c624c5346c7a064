using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using NodaTime;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerTasksTests
    {
        // Records the calls made through the interface it stands for; the audit-log move's checkpoint
        // answers with State, an int with 7, the rest with null.
        public class Recorder : global::System.Reflection.DispatchProxy
        {
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            public string State = AuditLogMigrationState.StateNotStarted;

            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                lock (Calls) Calls.Add((method.Name, args));
                if (method.ReturnType == typeof(AuditLogMigrationState))
                    return new AuditLogMigrationState { State = State };
                return method.ReturnType == typeof(int) ? 7 : null;
            }
        }

        private sealed class FixedClock : IClock
        {
            public Instant GetCurrentInstant() => Instant.FromUtc(2026, 3, 15, 10, 0);
        }

        private static Recorder RunCleanAuditLog(string migrationState)
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, Recorder>();
            var auditLog = global::System.Reflection.DispatchProxy.Create<IAuditLogController, Recorder>();
            ((Recorder)(object)data).State = migrationState;
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(auditLog);
            services.AddSingleton(data);
            services.AddSingleton<IClock>(new FixedClock());
            services.AddScoped<CleanAuditLogTask>();
            var scope = services.BuildServiceProvider().CreateScope().ServiceProvider;
            var taskManager = scope.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            using (taskManager.StartTask("SCHEDULER", "RUN_SCHEDULE"))
            {
                taskManager.WriteParameter("NUMBER_OF_DAYS", "30");
                scope.GetRequiredService<CleanAuditLogTask>().DoWorkAsync().GetAwaiter().GetResult();
            }
            return (Recorder)(object)auditLog;
        }

        [Fact]
        public void CleanAuditLog_deletes_records_older_than_the_days_given_and_nothing_while_the_log_is_being_moved()
        {
            Recorder auditLog = RunCleanAuditLog(AuditLogMigrationState.StateCompleted);
            var delete = Assert.Single(auditLog.Calls, c => c.Name == nameof(IAuditLogController.DeleteAuditLogRecords));
            var filter = (AuditLogClearFilter)delete.Args[0];
            // The end of the clock's day, 30 days back.
            Assert.Equal(new DateTime(2026, 2, 13, 23, 59, 59), filter.EndDate.DateTime);
            Assert.Equal(-1, filter.SeverityId);

            auditLog = RunCleanAuditLog(AuditLogMigrationState.StateInProgress);
            Assert.DoesNotContain(auditLog.Calls, c => c.Name == nameof(IAuditLogController.DeleteAuditLogRecords));
        }

        [Fact]
        public void A_weekly_schedule_is_stored_with_its_week_days()
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, Recorder>();
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new SchedulerController(data, null, null, security, null, null);
            var schedule = new ScheduleInfo
            {
                TaskId = "SCHEDULE_TASK_BACKUP",
                ScheduleType = ScheduleType.Weekly,
                ScheduleTypeId = "Weekly",
                StartTime = DateTime.Now.AddMinutes(-1),
                WeekDays = ScheduleWeekDays.Monday | ScheduleWeekDays.Friday,
                Parameters = new ScheduleTaskParameterInfo[0],
            };

            controller.AddSchedule(schedule);
            controller.UpdateSchedule(schedule);

            var calls = ((Recorder)(object)data).Calls;
            int weekDays = (int)(ScheduleWeekDays.Monday | ScheduleWeekDays.Friday);
            Assert.Equal(weekDays, calls.Single(c => c.Name == nameof(IDataProvider.AddSchedule)).Args.Last());
            Assert.Equal(weekDays, calls.Single(c => c.Name == nameof(IDataProvider.UpdateSchedule)).Args.Last());
        }
        // Answers the server controller's look-ups for one service (id 9) on one server (id 3).
        public class ServerControllerStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) => method.Name switch
            {
                nameof(IServerController.GetServiceInfo) => new ServiceInfo { ServiceId = 9, ServerId = 3, ProviderId = 5 },
                nameof(IServerController.GetServerByIdInternal) => new ServerInfo
                {
                    ServerId = 3, ServerUrl = "http://127.0.0.1:9003", Password = "agent", ADEnabled = true, ADRootDomain = "corp.test",
                    ADDomainControllers = "dc1.corp.test;dc2.corp.test", ADPrimaryDomainController = "dc1.corp.test", ADSslEnabled = true,
                    ADAuthenticationType = "Secure, Sealing", ADUsername = "svc", ADPassword = "pw",
                },
                nameof(IServerController.GetServiceSettings) => new global::System.Collections.Specialized.StringDictionary { { "UsersHome", @"C:\Home" }, { "Quota", "10" } },
                nameof(IServerController.GetProvider) => new ProviderInfo { GroupId = 2, ProviderName = "Windows2022", DisplayName = "Windows Server 2022", ProviderType = "Os.Windows2022, Providers" },
                _ => throw new NotSupportedException(method.Name),
            };
        }

        [Fact]
        public void A_service_proxy_carries_its_servers_directory_settings_and_the_service_settings()
        {
            var servers = global::System.Reflection.DispatchProxy.Create<IServerController, ServerControllerStandIn>();
            var extra = new global::System.Collections.Specialized.StringDictionary { { "Quota", "20" } };

            var proxy = Proxy.ForService(new Defer<IServerController>(() => servers), 9, extra);

            Assert.Equal("http://127.0.0.1:9003", proxy.ServerUrl);
            Assert.Equal(3, proxy.ServerSettings.ServerId);
            Assert.Equal("dc1.corp.test;dc2.corp.test", proxy.ServerSettings.ADDomainControllers);
            Assert.Equal("dc1.corp.test", proxy.ServerSettings.ADPrimaryDomainController);
            Assert.True(proxy.ServerSettings.ADSslEnabled);
            Assert.Equal(global::System.DirectoryServices.AuthenticationTypes.Secure | global::System.DirectoryServices.AuthenticationTypes.Sealing,
                proxy.ServerSettings.ADAuthenticationType);
            // The caller's settings win over the stored ones.
            Assert.Equal(@"C:\Home", proxy.ProviderSettings.Settings["UsersHome"]);
            Assert.Equal("20", proxy.ProviderSettings.Settings["Quota"]);
            Assert.Equal(("Windows2022", "Os.Windows2022, Providers"), (proxy.ProviderSettings.ProviderCode, proxy.ProviderSettings.ProviderType));
        }
    }
}
