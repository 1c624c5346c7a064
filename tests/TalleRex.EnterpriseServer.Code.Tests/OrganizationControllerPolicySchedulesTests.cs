using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // OrganizationController's per-organization schedules from the space owner's scheduled-tasks policy.
    public class OrganizationControllerPolicySchedulesTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static readonly Organization Org = new Organization { Id = 5, Name = "Acme", PackageId = 3, OrganizationId = "acme" };

        private static OrganizationController Controller(string policyKey, object policy, List<ScheduleInfo> stored, out SchedulerTasks2Tests.Answering scheduler, IDataProvider data = null)
        {
            var packages = Fake<IPackageController>((name, args) => name switch
            {
                nameof(IPackageController.GetPackageItem) => (int)args[0] == Org.Id ? Org : null,
                nameof(IPackageController.GetPackage) => (int)args[0] == 3 ? new PackageInfo { PackageId = 3, UserId = 2 } : null,
                nameof(IPackageController.CreateServiceItemsList) => new List<ServiceProviderItem> { Org },
                _ => null,
            }, out _);
            var settings = new UserSettings { SettingsArray = policy == null ? new string[0][] : new[] { new[] { policyKey, JsonConvert.SerializeObject(policy) } } };
            var users = Fake<IUserController>((name, args) => name == nameof(IUserController.GetUserSettings) && (string)args[1] == UserSettings.SCHEDULED_TASKS_PARAMETERS_POLICY ? settings : null, out _);
            var schedules = Fake<ISchedulerController>((name, args) => name switch
            {
                nameof(ISchedulerController.GetSchedulersByTask) => stored.Where(s => s.TaskId == (string)args[0]).ToList(),
                nameof(ISchedulerController.GetScheduleNotificationGroups) => Task.FromResult(new int[0]),
                nameof(ISchedulerController.AddScheduleInternal) => 77,
                nameof(ISchedulerController.GetScheduleInternal) => stored.FirstOrDefault(s => s.ScheduleId == (int)args[0]),
                _ => null,
            }, out scheduler);
            return new OrganizationController(null, data, null, new ServiceCollection().AddMemoryCache().BuildServiceProvider(), null, new Defer<IUserController>(() => users), new Defer<IPackageController>(() => packages),
                null, null, null, null, null, new Defer<ISchedulerController>(() => schedules), null, null, null, null, null);
        }

        [Fact]
        public void Compliance_check_schedule_is_created_for_an_uncovered_organization_and_not_where_a_space_schedule_covers_all()
        {
            var policy = new ActiveUserRolesComplianceCheckTaskParams { Enabled = true, Email = "ops@x.test" };
            var key = UserSettings.SCHEDULED_TASKS_PARAMETERS_ACTIVE_USER_ROLES_COMPLIANCE_CHECK_TASK;

            Controller(key, policy, new List<ScheduleInfo>(), out var scheduler).ReconcileActiveUserRolesComplianceCheckTaskForOrg(Org.Id);
            var created = (ScheduleInfo)scheduler.Calls.Single(c => c.Name == nameof(ISchedulerController.AddScheduleInternal)).Args[0];
            Assert.Equal("Active User Roles Compliance Check for 'Acme'", created.ScheduleName);
            Assert.Equal("5", created.Parameters.Single(p => p.ParameterId == "ORGANIZATION_ID").ParameterValue);

            var allOrganizations = new ScheduleInfo { ScheduleId = 9, TaskId = "ACTIVE_USER_ROLES_COMPLIANCE_CHECK", PackageId = 3, Enabled = true, Parameters = new ScheduleTaskParameterInfo[0] };
            Controller(key, policy, new List<ScheduleInfo> { allOrganizations }, out scheduler).ReconcileActiveUserRolesComplianceCheckTaskForOrg(Org.Id);
            Assert.DoesNotContain(scheduler.Calls, c => c.Name == nameof(ISchedulerController.AddScheduleInternal));

            // Without a stored policy nothing is created.
            Controller(key, null, new List<ScheduleInfo>(), out scheduler).ReconcileActiveUserRolesComplianceCheckTaskForOrg(Org.Id);
            Assert.DoesNotContain(scheduler.Calls, c => c.Name == nameof(ISchedulerController.AddScheduleInternal));
        }

        [Fact]
        public void User_sync_schedule_carries_the_policy_options_and_is_not_doubled()
        {
            var policy = new MosO365UsersSyncTaskParameters { SyncUsers = true, DeleteUnmatchedUsers = false, EmailAddressToNotify = "ops@x.test" };
            var key = UserSettings.SCHEDULED_TASKS_PARAMETERS_AAD_USERS_SYNC_TASK;
            var known = new List<ScheduleInfo>();

            Controller(key, policy, new List<ScheduleInfo>(), out var scheduler).CreateUserSyncTaskByPolicyForOrg(1, Org, null, Org.PackageId, known);
            var created = (ScheduleInfo)scheduler.Calls.Single(c => c.Name == nameof(ISchedulerController.AddScheduleInternal)).Args[0];
            var parameters = created.Parameters.ToDictionary(p => p.ParameterId, p => p.ParameterValue);
            Assert.Equal("SCHEDULE_TASK_MOS_O365_USER_SYNC", created.TaskId);
            Assert.Equal("5", parameters["ORGANIZATION_ITEM_ID"]);
            Assert.Equal("True", parameters["SYNC_USERS"]);
            Assert.Equal("False", parameters["DELETE_UNMATCHED_USERS"]);

            // The schedule it made is in the caller's list now, so a second call adds none.
            Controller(key, policy, new List<ScheduleInfo>(), out scheduler).CreateUserSyncTaskByPolicyForOrg(1, Org, null, Org.PackageId, known);
            Assert.DoesNotContain(scheduler.Calls, c => c.Name == nameof(ISchedulerController.AddScheduleInternal));
        }
    
        [Fact]
        public void Intune_sync_schedule_follows_the_policy_for_each_microsoft_365_organization()
        {
            var settings = new global::System.Data.DataTable();
            settings.Columns.Add("Xml");
            settings.Rows.Add(ObjectUtils.Serialize(new OrganizationO365Settings { TenantId = Guid.NewGuid() }));
            var data = Fake<IDataProvider>((name, args) => name == nameof(IDataProvider.GetOrganizationSettings) ? settings.CreateDataReader() : null, out _);
            var key = UserSettings.SCHEDULED_TASKS_PARAMETERS_INTUNE_SYNC_TASK;
            var policy = new IntuneSyncTaskParameters { ScheduleInfo = new ScheduleInfo { ScheduleTypeId = "Interval", Interval = 3600, Enabled = true } };

            Controller(key, policy, new List<ScheduleInfo>(), out var scheduler, data).UpdateIntuneScheduleForAllOrgs(2);
            var created = (ScheduleInfo)scheduler.Calls.Single(c => c.Name == nameof(ISchedulerController.AddScheduleInternal)).Args[0];
            Assert.Equal(("SCHEDULE_TASK_INTUNE_APPS_SYNC", "Intune Sync for 'Acme'", 3600), (created.TaskId, created.ScheduleName, created.Interval));
            Assert.Equal("5", created.Parameters.Single(p => p.ParameterId == "ORG_ITEM_ID").ParameterValue);

            var existing = new ScheduleInfo { ScheduleId = 9, TaskId = "SCHEDULE_TASK_INTUNE_APPS_SYNC", Interval = 60, Parameters = new ScheduleTaskParameterInfo[0] };
            Controller(key, policy, new List<ScheduleInfo> { existing }, out scheduler, data).UpdateIntuneScheduleForAllOrgs(2);
            Assert.Equal(3600, ((ScheduleInfo)scheduler.Calls.Single(c => c.Name == nameof(ISchedulerController.UpdateSchedule)).Args[0]).Interval);

            policy.Enabled = false;
            Controller(key, policy, new List<ScheduleInfo> { existing }, out scheduler, data).UpdateIntuneScheduleForAllOrgs(2);
            Assert.Equal(9, scheduler.Calls.Single(c => c.Name == nameof(ISchedulerController.DeleteSchedule)).Args[0]);
        }
}
}
