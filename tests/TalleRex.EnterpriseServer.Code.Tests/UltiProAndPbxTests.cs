using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.PBX;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.PBX;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UltiPro;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class UltiProAndPbxTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        [Fact]
        public void UltiPro_sync_reports_a_failing_organization_and_goes_on_with_the_next()
        {
            var organizations = Fake<IOrganizationController>((name, args) =>
            {
                if (name == nameof(IOrganizationController.ProcessActionForAllOrganizations) && args[1] is Action<int, int, int> action)
                {
                    action(4, 1, 1);
                    action(5, 1, 1);
                }
                if (name == nameof(IOrganizationController.GetOrganizationGeneralSettings))
                    return (int)args[0] == 4 ? throw new InvalidOperationException("settings unreadable") : new OrganizationGeneralSettings { UltimateSyncEnabled = false };
                return null;
            }, out var orgCalls);
            var tasks = Fake<ITaskManager>((_, _) => null, out _);
            var controller = new UltiProController(organizations, null, null, null, tasks, null, null, null, null, null, null, null);

            var result = controller.SyncTalleRexDataWithUltiPro(testMode: true, skipAfterHours: false);

            Assert.Equal(UltiProController.TestModeOnlyDisplayChanges, result[0].SuccessMessage);
            var error = Assert.Single(result.Skip(1));
            Assert.Equal("settings unreadable", error.ErrorMessage);
            Assert.Equal(4, error.OrganizationItemId);
            Assert.Contains(orgCalls.Calls, c => c.Name == nameof(IOrganizationController.GetOrganizationGeneralSettings) && (int)c.Args[0] == 5);
        }

        private static RenvedorPbxServerController Pbx(IDataProvider data, IOrganizationController organizations = null, IMicrosoftOnlineServicesController online = null) =>
            new RenvedorPbxServerController(null, null, null, new Defer<IOrganizationController>(() => organizations), data,
                new Defer<IMicrosoftOnlineServicesController>(() => online), null);

        [Fact]
        public void Pbx_voice_status_checks_the_stored_gateway_against_the_standard_settings_and_defaults_the_rest()
        {
            var data = Fake<IDataProvider>((name, _) => name switch
            {
                nameof(IDataProvider.GetPbxTenantFromDb) => new PbxTenant { Id = 7, TenantCode = "Acme", OrgItemId = 4 },
                nameof(IDataProvider.GetPbxTenantVoicePolicies) => new PbxTenantVoicePoliciesLink { PbxTenantId = 7, PstnGatewayIdentity = "sbc.acme.test" },
                _ => null
            }, out _);
            var online = Fake<IMicrosoftOnlineServicesController>((name, _) => name == nameof(IMicrosoftOnlineServicesController.GetTeamsTenantVoicePolicySnapshot)
                ? new TeamsTenantVoicePolicySnapshot
                {
                    Reachable = true,
                    Gateways = { new TeamsPstnGatewayInfo { Identity = "SBC.acme.test", SipSignalingPort = 5061, Enabled = true, MaxConcurrentSessions = 25 } },
                    GlobalPstnUsages = { "Tenant/Unrestricted" },
                    VoiceRoutes = { new TeamsOnlineVoiceRouteInfo { Identity = "Tag:acmeSytera", OnlinePstnUsages = { "Unrestricted" }, OnlinePstnGatewayList = { "sbc.acme.test" } } }
                }
                : null, out _);

            var status = Pbx(data, online: online).GetTenantVoicePoliciesStatus(3, 7);

            Assert.Equal(PbxVoicePolicyStatus.Misconfigured, status.PstnGateway.Status);
            Assert.Equal("SIP signaling port is 5061 (expected 5067).", Assert.Single(status.PstnGateway.Issues));
            Assert.True(status.PstnGateway.IsLinked);
            Assert.Equal(PbxVoicePolicyStatus.Present, status.PstnUsage.Status);
            Assert.Equal(PbxVoicePolicyStatus.Present, status.VoiceRoute.Status);
            Assert.False(status.VoiceRoute.IsLinked);
            Assert.Equal("acmeSytera", status.VoiceRoutingPolicy.ExpectedIdentity);
            Assert.Equal(PbxVoicePolicyStatus.Missing, status.VoiceRoutingPolicy.Status);
        }

        [Fact]
        public void Pbx_unlink_removes_only_the_links_of_the_package_tenants()
        {
            var data = Fake<IDataProvider>((name, _) => name switch
            {
                nameof(IDataProvider.GetPbxTenantsFromDb) => new List<PbxTenant> { new PbxTenant { Id = 7 } },
                nameof(IDataProvider.GetUserExtensionsForAccount) => new List<PbxUserExtension>
                {
                    new PbxUserExtension { PbxTenantId = 7, AccountId = 9, RenvedorExtensionId = 100 },
                    new PbxUserExtension { PbxTenantId = 8, AccountId = 9, RenvedorExtensionId = 100 },
                    new PbxUserExtension { PbxTenantId = 7, AccountId = 9, RenvedorExtensionId = 101 }
                },
                _ => null
            }, out var dataCalls);

            Pbx(data).UnlinkUserExtension(3, 9, 100);

            var deleted = Assert.Single(dataCalls.Calls, c => c.Name == nameof(IDataProvider.DeletePbxUserExtension));
            Assert.Equal(new object[] { 7, 9, 100 }, deleted.Args);
        }
    }
}
