using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Moq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The client's (TalleRex.EnterpriseServer.Client) request bodies as the server's actions bind them, through the server as Program starts it:
    /// a [FromBody] model posted beside the other arguments, the "TalleRex__" names and the value tuples of the
    /// generated Microsoft 365 calls; a model posted as the whole body (a peer role's module, a mailbox rule).
    /// </summary>
    public class ProxyBodyBindingTests
    {
        [Fact]
        public async Task EachArgumentReachesTheActionUnderTheFormTheClientPostsIt()
        {
            var users = new Mock<IUserController>();
            users.Setup(u => u.GetUserByUsernamePassword("ann", "secret", It.IsAny<string>()))
                .Returns(new UserInfo { UserId = 40, Username = "ann", RoleId = (int)UserRole.Administrator, Status = UserStatus.Active });
            var groups = new Mock<ISchedulingGroupsController>();
            groups.Setup(g => g.GetAverageSkillScoresAsync(It.IsAny<string[]>(), It.IsAny<int>())).ReturnsAsync(new Dictionary<string, double>());
            var licenses = new Mock<IOffice365LicensesController>();
            var protection = new Mock<IAzureInformationProtectionController>();
            var exchangeOnline = new Mock<IExchangeOnlineController>();
            using var host = await StartupPipelineTests.StartAsync(testServices: s => s
                .AddScoped(_ => users.Object).AddScoped(_ => groups.Object).AddScoped(_ => licenses.Object)
                .AddScoped(_ => protection.Object).AddScoped(_ => new Mock<IMicrosoftOnlineServicesController>().Object)
                .AddScoped(_ => exchangeOnline.Object)
                // No database: the administrator's system peer role is then none, which grants every permission.
                .AddScoped(_ => new Mock<TalleRex.EnterpriseServer.Code.Data.IDataProvider>().Object));
            T Proxy<T>() where T : TalleRex.Base.BaseProxy.Base.ServiceProxy, new() => new T
            {
                EnviromentHelper = new ApiEnviromentHelper("http://localhost/"), ExternalHttpClient = host.GetTestClient(),
                Username = "ann", Password = "secret"
            };

            Proxy<esSchedulingGroups>().GetAverageSkillScores(new[] { "ann", "bob" }, 7);
            Proxy<esMicrosoftOnlineServices>().GetLicenseMismatchesAcrossOrgs(new[] { 3, 4 }, true);
            Proxy<esMicrosoftOnlineServices>().SaveAipClientSecret("s3cret", "client-1");

            // The peer role's modules and the Exchange Online mailbox rule definitions, as the portal's editors post them.
            Proxy<esUsers>().ClearPeerRoleModules(6);
            Proxy<esUsers>().AddPeerRoleModule(new PeerRoleModule { PeerRoleId = 6, Page = "SpaceHome", Control = "edit", AccessType = 2 });
            Proxy<esExchangeOnline>().GetExchangeOnlineMailboxRules(5);
            Proxy<esExchangeOnline>().GetExchangeOnlineMailboxOrgRulesCount(5, true);
            Proxy<esExchangeOnline>().AddExchangeOnlineMailboxRule(new ExchangeOnlineMailboxRule { MailboxRuleName = "to archive" });
            Proxy<esExchangeOnline>().UpdateExchangeOnlineMailboxRule(new ExchangeOnlineMailboxRule { MailboxRuleID = 9, MailboxRuleName = "to trash" });
            Proxy<esExchangeOnline>().DeleteExchangeOnlineMailboxRule(9);

            groups.Verify(g => g.GetAverageSkillScoresAsync(new[] { "ann", "bob" }, 7));
            users.Verify(u => u.ClearPeerRoleModules(6));
            users.Verify(u => u.AddPeerRoleModule(It.Is<PeerRoleModule>(m => m.PeerRoleId == 6 && m.Page == "SpaceHome" && m.Control == "edit" && m.AccessType == 2)));
            exchangeOnline.Verify(e => e.GetExchangeOnlineMailboxRules(5));
            exchangeOnline.Verify(e => e.GetExchangeOnlineMailboxOrgRulesCount(5, true));
            exchangeOnline.Verify(e => e.AddExchangeOnlineMailboxRule(It.Is<ExchangeOnlineMailboxRule>(r => r.MailboxRuleName == "to archive")));
            exchangeOnline.Verify(e => e.UpdateExchangeOnlineMailboxRule(It.Is<ExchangeOnlineMailboxRule>(r => r.MailboxRuleID == 9 && r.MailboxRuleName == "to trash")));
            exchangeOnline.Verify(e => e.DeleteExchangeOnlineMailboxRule(9));
            licenses.Verify(l => l.GetLicenseMismatchesAcrossOrgs(new[] { 3, 4 }, true));
            protection.Verify(p => p.SaveAipClientSecret("s3cret", "client-1"));
        }
    }
}
