using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.TransportAgentApi;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The transport agent's SBR address lookup, the IoT command path, the device problem report and the access check of
    // the organization's device and profile calls.
    public class WindowsAgentSbrAndCommandsTests
    {
        // Two Exchange services on the same server URL: service 1 with another key, service 2 with the caller's key.
        public class TwoExchangeServices : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case nameof(IServerController.GetRawServicesByGroupName):
                        var table = new DataTable();
                        table.Columns.Add("ServiceId", typeof(int));
                        table.Columns.Add("ServerId", typeof(int));
                        table.Rows.Add(1, 10);
                        table.Rows.Add(2, 10);
                        var set = new DataSet();
                        set.Tables.Add(table);
                        return set;
                    case nameof(IServerController.GetServerById):
                        return new ServerInfo { ServerId = (int)args[0], ServerUrl = "https://mail.example.test/" };
                    case nameof(IServerController.GetServiceSettings):
                        return new StringDictionary { { "SbrApiKey", (int)args[0] == 2 ? "key-2" : "key-1" } };
                    default:
                        throw new InvalidOperationException(method.Name);
                }
            }
        }

        public class SbrAddressesOfService : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) =>
                method.Name == nameof(IExchangeServerController.GetSbrAddresses) ? new[] { "sbr-of-service-" + args[0] } : throw new InvalidOperationException(method.Name);
        }

        // A device no organization holds.
        public class NoDevice : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) =>
                method.Name == nameof(IWindowsAgentController.GetDeviceLiteForOrg) ? null : throw new InvalidOperationException(method.Name);
        }

        // A task manager as the scheduler's scope gives one, with its own task context.
        internal static ITaskManager TaskManager()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            taskManager.InitAsyncLocalGuid(true);
            return taskManager;
        }

        private static TransportAgentApiController TransportAgentApi() => new TransportAgentApiController(
            new Defer<IServerController>(() => global::System.Reflection.DispatchProxy.Create<IServerController, TwoExchangeServices>()),
            new Defer<IExchangeServerController>(() => global::System.Reflection.DispatchProxy.Create<IExchangeServerController, SbrAddressesOfService>()),
            TaskManager());

        private static HttpContext Request(string apiKey)
        {
            var context = new DefaultHttpContext();
            context.Request.Headers["Referer"] = "https://mail.example.test/";
            if (apiKey != null)
                context.Request.Headers["ApiKey"] = apiKey;
            return context;
        }

        [Fact]
        public void SbrAddresses_come_from_the_service_matching_both_the_callers_url_and_key()
        {
            Assert.Equal(new[] { "sbr-of-service-2" }, TransportAgentApi().GetSbrAddresses(Request("key-2")));

            var unknownKey = Assert.Throws<Exception>(() => TransportAgentApi().GetSbrAddresses(Request("key-3")));
            Assert.StartsWith("There is no service with the specified Url", unknownKey.Message);
        }

        [Fact]
        public void SbrAddresses_are_refused_without_an_api_key()
        {
            var ex = Assert.Throws<Exception>(() => TransportAgentApi().GetSbrAddresses(Request(null)));
            Assert.Equal("Api Key is null", ex.Message);
        }

        [Fact]
        public void A_provisioning_command_is_not_sent_through_the_iot_hub()
        {
            // The device's hub connection string travels through the heartbeat queue; no device or hub is looked up.
            var controller = new AzureIoTController(null, TaskManager(), null, null,
                new Defer<IWindowsAgentController>(() => throw new InvalidOperationException("device looked up")),
                new Defer<IOrganizationController>(() => throw new InvalidOperationException("organization looked up")));

            Assert.False(controller.SendDeviceCommand(7, new ProvisioningIoTCommand { ConnectionString = "HostName=h;DeviceId=d;SharedAccessKey=k" }));
        }

        [Fact]
        public async Task A_problem_report_is_refused_for_a_blank_description_and_for_a_device_of_another_organization()
        {
            var helpdesk = new Defer<IConnectWiseController>(() => throw new InvalidOperationException("helpdesk called"));
            var service = new DeviceProblemReportService(
                new Defer<IWindowsAgentController>(() => global::System.Reflection.DispatchProxy.Create<IWindowsAgentController, NoDevice>()),
                helpdesk, null, TaskManager());

            var blank = await service.ReportAsync(Guid.NewGuid(), 5, "user@example.test", "   ");
            Assert.False(blank.TicketCreated);
            Assert.Equal("Please describe the problem before sending it.", blank.Message);

            var foreign = await service.ReportAsync(Guid.NewGuid(), 5, "user@example.test", "Screen goes black");
            Assert.False(foreign.TicketCreated);
            Assert.Null(foreign.TicketId);
            Assert.StartsWith("This computer is not registered with your organization", foreign.Message);
        }

        // No database runs here: opening one fails the call.
        private class NoDatabase : IDbContextFactory
        {
            public Data.Entity.EnterpriseServerContext Create() => throw new InvalidOperationException("database opened");
        }

        [Fact]
        public async Task Device_and_profile_calls_for_an_organization_of_another_customer_are_refused_before_the_database_is_opened()
        {
            // Organization 7 lies in package 3, which customer 5 has no access to.
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)data).Answer = (name, args) =>
            {
                if (name == nameof(IDataProvider.GetUserPackageAccess))
                    return false;
                if (name != nameof(IDataProvider.GetServiceItem))
                    return null;
                var table = new DataTable();
                table.Columns.Add("PackageID", typeof(int));
                table.Columns.Add("ItemName", typeof(string));
                table.Rows.Add(3, "acme");
                var set = new DataSet();
                set.Tables.Add(table);
                return set;
            };
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(user: new UserInfo { UserId = 5, Role = UserRole.User, Status = UserStatus.Active });
            var controller = new WindowsAgentController(security, null, null, null, null, null, null, null, null, null, null, null, null,
                TaskManager(), null, null, null, new NoDatabase(), data, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null);

            var deleted = await Assert.ThrowsAnyAsync<Exception>(() => controller.DeleteUnmanagedDevices(7, new[] { Guid.NewGuid().ToString() }));
            Assert.StartsWith("User Id 5", deleted.Message);
            var listed = await Assert.ThrowsAnyAsync<Exception>(() =>
                controller.GetIntuneDeviceAgentlessProfiles("", "", 10, 0, new[] { IntuneSettingsPlatformType.Windows }, 7));
            Assert.StartsWith("User Id 5", listed.Message);
            var created = await Assert.ThrowsAnyAsync<Exception>(() =>
                controller.CreateIntuneAgentlessDeviceProfile(new IntuneAgentlessDeviceProfile { Name = "Laptops", OrgItemId = 7 }));
            Assert.StartsWith("User Id 5", created.Message);
        }

        [Fact]
        public async Task A_defender_recommendation_carries_its_product_name()
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)data).Answer = (name, args) => name == nameof(IDataProvider.GetDefenderTopRecommendations)
                ? new List<DefenderTopRecommendation> { new() { VulnerabilityId = "CVE-2024-0001", ProductName = "chrome", RecommendationName = "Update Chrome" } }
                : null;
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(user: new UserInfo { UserId = 1, Role = UserRole.Administrator, Status = UserStatus.Active });
            var controller = new WindowsAgentController(security, null, null, null, null, null, null, null, null, null, null, null, null,
                TaskManager(), null, null, null, new NoDatabase(), data, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null);

            var recommendation = Assert.Single(await controller.GetDefenderRecommendations(7, 10));
            Assert.Equal("chrome", recommendation.ProductName);
        }
    }
}
