using System;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ExchangeServerControllerMailboxSetupTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static ExchangeServerController Controller(IDataProvider data = null, IPackageController packages = null, IServerController servers = null) =>
            new ExchangeServerController(null, data, null, null, null, new Defer<IPackageController>(() => packages),
                new Defer<IServerController>(() => servers), null, null, null, null, null, null, null, null, null);

        [Fact]
        public void Users_report_rows_line_up_with_their_header_and_carry_both_kinds_of_licences()
        {
            var controller = Controller();
            var user = new OrganizationUserExtra { AccountId = 7, DisplayName = "Ann", UserPrincipalName = "ann@x.test" };
            var o365 = new Dictionary<int, string> { [7] = "E3" };
            var connector = new Dictionary<int, Dictionary<string, string>> { [7] = new Dictionary<string, string> { ["SKU1"] = "Backup" } };

            foreach (bool flag in new[] { false, true })
            {
                string[] header = controller.GenerateUserReportHeaderData(1, flag, flag, !flag, flag);
                string[] row = controller.GenerateUserReportData(user, new OrganizationUsersReportData(), o365,
                    flag ? new BaseStatistics { CustomerName = "Acme" } : null, flag, !flag, flag, connector);

                Assert.Equal(header.Length, row.Length);
                Assert.Equal("E3, SKU1: Backup", row[Array.IndexOf(header, "Licenses")]);
            }
        }

        [Fact]
        public void A_sender_based_route_is_refused_without_the_routing_domains_quota_before_the_database_is_touched()
        {
            var data = Fake<IDataProvider>((_, _) => null, out var dataCalls);
            var servers = Fake<IServerController>((name, _) => name == nameof(IServerController.GetDomain) ? new DomainInfo { DomainId = 5, PackageId = 3 } : null, out _);
            var context = new PackageContext();
            context.Quotas["Exchange2013.SenderBasedRoutingDomains"] = new QuotaValueInfo { QuotaAllocatedValue = 0 };
            var packages = Fake<IPackageController>((name, _) => name == nameof(IPackageController.GetPackageContext) ? context : null, out _);

            Assert.Equal(-1, Controller(data, packages, servers).SetSbrForDomain(5, 2));
            Assert.Empty(dataCalls.Calls);
        }
    }
}
