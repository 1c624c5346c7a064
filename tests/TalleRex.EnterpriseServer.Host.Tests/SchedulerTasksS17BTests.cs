using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TalleRex.EnterpriseServer.Base.Scheduling;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The scheduler builds a task from the type name its ScheduleTasks row stores (Scheduler: the scope's
    /// CreateInstance(TaskType), ActivatorUtilities over the task's constructor); each task below must find its
    /// type by that name and every service its constructor asks for among those the enterprise server registers.
    /// </summary>
    public class SchedulerTasksS17BTests
    {
        static readonly string[] TaskTypes =
        {
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MailboxAccountsMaintenanceTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MosO365CredentialRegenerateTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.MosO365UserSyncTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.MosMissingO365UserNotificationTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.MosO365PasswordPolicySyncTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.PasswordChangesPendingReportTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.RepairCloudFoldersTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.RepairSharepointOnlineOneDriveShortcutsTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.UserPasswordExpirationNotificationTask, TalleRex.EnterpriseServer.Code",
            "TalleRex.EnterpriseServer.Code.SchedulerTasks.UserStatusChangeTask, TalleRex.EnterpriseServer.Code",
        };

        [Fact]
        public async Task TheSchedulerCreatesEachTaskFromItsStoredTypeName()
        {
            var root = Path.Combine(Path.GetTempPath(), "es-tasks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .UseContentRoot(root).UseStartup<Startup>()).StartAsync();

            // The tasks' own constructors are not run: some services they take read SQL Server when built.
            var isService = host.Services.GetRequiredService<IServiceProviderIsService>();
            foreach (var taskType in TaskTypes)
            {
                var type = Type.GetType(taskType, throwOnError: true);
                Assert.True(typeof(SchedulerTask).IsAssignableFrom(type), taskType);
                foreach (var parameter in Assert.Single(type.GetConstructors()).GetParameters())
                    Assert.True(isService.IsService(parameter.ParameterType), $"{type.Name} takes {parameter.ParameterType}, which no service gives");
            }
        }
    }
}
