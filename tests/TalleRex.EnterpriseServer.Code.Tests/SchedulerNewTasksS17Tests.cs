using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerNewTasksS17Tests
    {
        /// <summary>
        /// The TaskType strings 018's migrations (3388, 4035, 4036, 4338, 4549, 4556, 4671) store in dbo.ScheduleTasks.
        /// </summary>
        public static IEnumerable<object[]> TaskTypes() => new[]
        {
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.SendOrgDeviceSettingsChangedCommandsTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.ServiceDeskConnectWiseSyncTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.WsusSyncTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.ScheduledTasksReportTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.SendDailyCheckInApprovalRequestsTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.SendWeeklyOvertimeApprovalRequestsTask, TalleRex.EnterpriseServer.Code" },
            new object[] { "TalleRex.EnterpriseServer.Code.SchedulerTasks.ExchangeOnlineMesgReportTask, TalleRex.EnterpriseServer.Code" },
        };

        [Theory]
        [MemberData(nameof(TaskTypes))]
        public void The_scheduler_builds_the_task_its_migration_names_from_the_scheduler_services(string taskType)
        {
            // The services as 020's Program.ConfigureServices registers them; nothing is resolved from SQL Server here.
            var services = new ServiceCollection();
            services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
            services.AddSingleton<IWebHostEnvironment>(provider => null);
            services.AddDeferResolution();
            services.AddScoped<SecurityContext>();
            services.AddScoped<Scheduler>();
            services.RegisterEsServices();
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddSingleton(new ApiEnviromentHelper());

            using var scope = services.BuildServiceProvider().CreateScope();
            var task = scope.ServiceProvider.CreateInstance(taskType);

            Assert.IsAssignableFrom<SchedulerTask>(task);
            Assert.Equal(taskType.Split(',')[0], task.GetType().FullName);
        }
    }
}
