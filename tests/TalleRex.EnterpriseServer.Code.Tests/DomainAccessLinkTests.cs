using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The domain expiration letter's links: a DomainsAccessTokens row under a guid that the portal's
    // api/DomainExpiration presses; pressing turns the domain's expiration notifications off.
    public class DomainAccessLinkTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        [Fact]
        public void A_link_lives_its_kinds_hours_and_pressing_it_stops_the_domains_notifications_until_it_expires()
        {
            DomainAccessToken stored = null;
            var data = Fake<IDataProvider>((name, args) =>
            {
                switch (name)
                {
                    case nameof(IDataProvider.AddDomainAccessToken): stored = (DomainAccessToken)args[0]; return null;
                    case nameof(IDataProvider.GetDomainAccessTokenByGuid): return (Guid)args[0] == stored?.AccessTokenGuid ? stored : null;
                    case nameof(IDataProvider.GetDomain):
                        var table = new DataTable();
                        table.Columns.Add("DomainId", typeof(int));
                        table.Columns.Add("DomainName", typeof(string));
                        table.Rows.Add((int)args[1], "contoso.test");
                        return table.CreateDataReader();
                    default: return null;
                }
            }, out var dataCalls);
            var system = Fake<ISystemController>((name, args) => new SystemSettings
                { SettingsArray = new[] { new[] { SystemSettings.LINK_DOMAIN_IS_ON_AUTO_RENEW_LIFE_SPAN, "48" } } }, out _);
            var users = Fake<IUserController>((name, args) => (int)args[0] == 2 ? new UserSettings
                { SettingsArray = new[] { new[] { UserSettings.LINK_DOMAIN_IS_ON_AUTO_RENEW_THANK_YOU_MESSAGE, "Thanks, <we> stop." } } } : null, out _);
            var tasks = Fake<ITaskManager>((name, args) => null, out _);
            var controller = new ServerController(null, null, null, null, data, null, null, null, null, null, null, null, null, null,
                new Defer<ISystemController>(() => system), tasks, new Defer<IUserController>(() => users), null);

            var link = controller.GenerateDomainAccessTokenLink("https://panel.test/", 2, 9, 31, DomainAccessTypeEnum.DomainIsOnAutoRenew);

            Assert.Equal("https://panel.test/api/DomainExpiration?id=" + stored.AccessTokenGuid, link);
            Assert.Equal((2, 9, 31, DomainAccessTypeEnum.DomainIsOnAutoRenew), (stored.OwnerUserID, stored.CustomerID, stored.DomainID, stored.TokenType));
            Assert.InRange(stored.ExpirationDate, DateTime.Now.AddHours(47.9), DateTime.Now.AddHours(48));

            Assert.Equal("<html><body><p>Thanks, &lt;we&gt; stop.</p></body></html>", controller.PressDomainAccessLink(link, "203.0.113.5"));
            var update = dataCalls.Calls.Single(c => c.Name == nameof(IDataProvider.UpdateDomain));
            Assert.Equal((2, 31, true), ((int)update.Args[0], ((DomainInfo)update.Args[1]).DomainId, ((DomainInfo)update.Args[1]).IsDisableExpirationNotifications));

            stored.ExpirationDate = DateTime.Now.AddMinutes(-1);
            Assert.Contains("This link has expired.", Encoding.UTF8.GetString(controller.PressDomainAccessTokenLink(stored.AccessTokenGuid)));
            Assert.Single(dataCalls.Calls, c => c.Name == nameof(IDataProvider.UpdateDomain));
        }
    }
}
