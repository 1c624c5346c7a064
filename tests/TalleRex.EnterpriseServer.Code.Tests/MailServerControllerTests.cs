using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.Mail;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MailServerControllerTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static MailServerController Controller(IPackageController packages, IServerController servers) =>
            new MailServerController(null, null, null, new Defer<IPackageController>(() => packages), new Defer<IServerController>(() => servers));

        [Fact]
        public void A_forwarding_or_group_with_a_malformed_address_is_refused_before_the_space_is_touched()
        {
            var packages = Fake<IPackageController>((_, _) => null, out var packageCalls);
            var controller = Controller(packages, null);

            Assert.Throws<ArgumentException>(() => controller.AddMailForwarding(new MailAlias { Name = "info@x.test", PackageId = 3, ForwardTo = "ann at x.test" }));
            Assert.Throws<ArgumentException>(() => controller.UpdateMailGroup(new MailGroup { Id = 8, Members = new[] { "ann@x.test", "", "bob@" } }));
            Assert.Empty(packageCalls.Calls);
        }

        [Fact]
        public void Mail_domain_pointers_are_the_space_domains_that_point_at_it()
        {
            var packages = Fake<IPackageController>((name, _) =>
                name == nameof(IPackageController.GetPackageItem) ? new TalleRex.Providers.Mail.MailDomain { Id = 12, Name = "x.test", PackageId = 3 } : null, out _);
            var servers = Fake<IServerController>((name, args) => name == nameof(IServerController.GetDomains) && (int)args[0] == 3
                ? new List<DomainInfo>
                {
                    new DomainInfo { DomainName = "x.test", MailDomainId = 12 },
                    new DomainInfo { DomainName = "y.test", MailDomainId = 12, IsDomainPointer = true },
                    new DomainInfo { DomainName = "z.test", MailDomainId = 13, IsDomainPointer = true }
                }
                : null, out _);

            var pointers = Controller(packages, servers).GetMailDomainPointers(12);

            Assert.Equal(new[] { "y.test" }, pointers.Select(p => p.DomainName));
        }
    }
}
