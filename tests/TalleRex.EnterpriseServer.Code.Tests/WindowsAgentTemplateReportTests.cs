using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The device template report (DevicesTemplateReportManager).
    public class WindowsAgentTemplateReportTests
    {
        // A template with its update, winget, firewall and cleanup settings, two devices on it (one reporting now, one silent for 40 days) and an organization
        // that calls a device orphaned after 30 days.
        public class TemplateWithTwoDevices : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case nameof(IWindowsAgentController.GetWinAgentSettings):
                        var template = new WinAgentSettings { Id = (int)args[0], Name = "Template" };
                        template[WinAgentSettingsKey.WindowsUpdateSettings].Set(new WindowsUpdateSettings());
                        template[WinAgentSettingsKey.WingetSettings].Set(new WingetSettings { TaskSchedule = new TaskSchedule() });
                        template[WinAgentSettingsKey.FirewallSettings].Set(new FirewallSettings());
                        template[WinAgentSettingsKey.CleanupSettings].Set(new CleanupSettings { TaskSchedule = new TaskSchedule() });
                        template[WinAgentSettingsKey.InternetZoneSettings].Set(new InternetZoneSettings());
                        return template;
                    case nameof(IWindowsAgentController.GetDevicesPagedByFilter):
                        return new DevicesPaged
                        {
                            Count = 2,
                            Items = new[]
                            {
                                new DeviceInfo { ID = 1, ItemID = 5, Name = "pc-reporting", LastHeartbeat = DateTime.Now, DeviceType = DeviceType.Workstation },
                                new DeviceInfo { ID = 2, ItemID = 5, Name = "pc-silent", LastHeartbeat = DateTime.Now.AddDays(-40), DeviceType = DeviceType.Workstation }
                            }
                        };
                    case nameof(IWindowsAgentController.GetOrganizationDeviceSettingsBySettingId):
                        return new OrganizationDeviceSettings { NumberOfDaysBeforeOrphaned = 30 };
                    case nameof(IWindowsAgentController.GetAzureLogAnalyticsWorkspaces):
                        return Array.Empty<AzureLogAnalyticsWorkspace>();
                    case nameof(IWindowsAgentController.LoadTemplateIntuneCatalogSettings):
                        return Task.FromResult(Array.Empty<IntuneSetting>());
                    default:
                        throw new InvalidOperationException(method.Name);
                }
            }
        }

        // The same template with Autopatch updates (3) and its winget task scheduled weekly on Thursdays; its RemoteApp
        // folder keeps its default name.
        public class TemplateWithAutopatchAndWeeklyWinget : TemplateWithTwoDevices
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                var result = base.Invoke(method, args);
                if (result is WinAgentSettings template)
                {
                    template[WinAgentSettingsKey.CloudUpdateMode].Value = "3";
                    template[WinAgentSettingsKey.WingetSettings].Set(new WingetSettings
                    {
                        TaskSchedule = new TaskSchedule { ScheduleType = TaskScheduleType.Weekly, DayOfWeek = DayOfWeek.Thursday }
                    });
                }
                return result;
            }
        }

        private static ITaskManager TaskManager()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            return taskManager;
        }

        [Fact]
        public async Task TheTemplateReportListsEachDeviceWithItsConnectStatus()
        {
            var manager = new DevicesTemplateReportManager(
                global::System.Reflection.DispatchProxy.Create<IWindowsAgentController, TemplateWithTwoDevices>(), TaskManager());

            var workbook = await manager.GetReportData(7, 5);

            Assert.NotNull(workbook);
            using var zip = new ZipArchive(new MemoryStream(workbook));
            var text = string.Concat(zip.Entries.Where(e => e.FullName.EndsWith(".xml"))
                .Select(e => new StreamReader(e.Open()).ReadToEnd()));
            foreach (var sheet in new[] { "Devices", "Intune Policies", "Managed Applications" })
                Assert.Contains(sheet, text);
            Assert.Contains("pc-reporting", text);
            Assert.Contains("Online", text);
            Assert.Contains("pc-silent", text);
            Assert.Contains("Orphaned", text);
        }

        [Fact]
        public async Task TheDeviceProfileShowsTheConfiguredValues()
        {
            var manager = new DevicesTemplateReportManager(
                global::System.Reflection.DispatchProxy.Create<IWindowsAgentController, TemplateWithAutopatchAndWeeklyWinget>(), TaskManager());

            using var zip = new ZipArchive(new MemoryStream(await manager.GetReportData(7, 5)));
            var text = string.Concat(zip.Entries.Where(e => e.FullName.EndsWith(".xml"))
                .Select(e => new StreamReader(e.Open()).ReadToEnd()));
            Assert.Contains("Sytera", text);
            Assert.Contains("Autopatch", text);
            Assert.Contains("Thursday", text);
        }
    }
}
