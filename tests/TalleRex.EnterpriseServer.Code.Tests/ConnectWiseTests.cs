using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using Microsoft.Extensions.Logging.Abstractions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Telemetry;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ConnectWiseTests
    {
        private static T Fake<T>(Func<string, object[], object> answer)
        {
            T fake = DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)fake).Answer = answer;
            return fake;
        }

        // A ConnectWise server holding one project ticket of Contoso closed today at noon: as the real one, a
        // condition that asks for open tickets (closedFlag=false) does not match it. Service tickets and all
        // other lists are empty.
        private sealed class ClosedProjectTicketServer : HttpMessageHandler, IHttpClientFactory
        {
            public HttpClient CreateClient(string name) => new HttpClient(this, false);

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var url = Uri.UnescapeDataString(request.RequestUri.ToString());
                var json = url.Contains("/project/tickets?") && !url.Contains("closedFlag=false")
                    ? "[{\"id\":5,\"closedDate\":\"" + DateTime.Today.AddHours(12).ToString("yyyy-MM-ddTHH:mm:ss") + "\",\"company\":{\"identifier\":\"Contoso\"}}]"
                    : "[]";
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) });
            }
        }

        [Fact]
        public async Task ClosedProjectTicketsCountAsResolved()
        {
            var users = Fake<IUserController>((name, args) => name switch
            {
                nameof(IUserController.GetUser) => new UserInfoInternal { ConnectWiseCompanyId = "Contoso" },
                nameof(IUserController.GetUserSettings) => new UserSettings(),
                _ => null
            });
            var client = new ConnectWiseApiClient("https://cw.test/v4_6_release/apis/3.0", "co", "pub", "priv", "client",
                new ClosedProjectTicketServer(), new Defer<IUserController>(() => users), null);

            var week = await client.GetResolvedTicketsWeekCountAsync(7);
            Assert.Equal(1, week[DateTime.Today.DayOfWeek]);
            Assert.Equal(1, week.Values.Sum());

            Assert.Equal(1, (await client.GetTicketsCountAsync())[ConnectWiseApiTicketScores.TicketsResolvedToday]);
        }

        // The duplicate-contacts sheet of the contacts sync report shows the issue, the contacts found with the
        // email and the one used, as the sync worked them out.
        [Fact]
        public void DuplicateContactRowsCarryTheIssueAndTheContactsFoundAndUsed()
        {
            var ann = new ConnectWiseApiCompanyContact { Id = 12, FirstName = "Ann", LastName = "Lee" };
            var match = new ConnectWiseContactMatch
            {
                Contact = ann,
                Candidates = { ann, new ConnectWiseApiCompanyContact { Id = 15, FirstName = "Ann", LastName = "Lee" } }
            };
            var items = ConnectWiseSyncTaskLogic.BuildDuplicateContactReportItems("ann@contoso.test", "Ann", "Lee", match);
            var logic = new ConnectWiseSyncTaskLogic(Fake<ITaskManager>((_, _) => null), null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null);
            var reportData = new List<ConnectWiseSyncTaskReportData>
            {
                new ConnectWiseSyncTaskReportData
                {
                    Customer = new UserInfo { UserName = "reseller" }, Organization = new Organization { Name = "Contoso" },
                    ContactsReportData = new ConnectWiseSyncContactsReportData { Items = items }
                }
            };

            var rows = (List<ConnectWiseSyncContactsReportExcelData>)typeof(ConnectWiseSyncTaskLogic)
                .GetMethod("PrepareReportExcelDataForContactsSyncReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(logic, new object[] { reportData });

            var row = Assert.Single(rows);
            Assert.Equal(("ann@contoso.test", "2 active contacts have this email", "#12 Ann Lee; #15 Ann Lee", "#12 Ann Lee"),
                (row.Identifier, row.Issue, row.ContactsFound, row.ContactUsed));
        }

        // When an organization's general settings can't be read, the sync goes on with the global policy.
        [Fact]
        public void UnreadableOrganizationSettingsGiveTheGlobalPolicy()
        {
            var organizations = Fake<IOrganizationController>((name, args) => throw new InvalidOperationException("no database"));
            var logic = new ConnectWiseSyncTaskLogic(Fake<ITaskManager>((_, _) => null), null, new Defer<IOrganizationController>(() => organizations),
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var global = new ConnectWisePolicySettingsModel { TicketRiskDetectionBoardName = "Security" };

            Assert.Same(global, logic.GetConnectWiseSettingsForOrganization(7, global));
        }

        [Fact]
        public void PagedRequestsStopAtTheFirstShortPage()
        {
            var pagesAsked = new List<(int Page, int Size)>();
            var sizes = new[] { 1000, 1000, 3, 1000 };

            var all = RequestHelper.GetAllPages<int>((page, size) =>
            {
                pagesAsked.Add((page, size));
                return Enumerable.Range(0, sizes[page - 1]).ToList();
            });

            Assert.Equal(2003, all.Count);
            Assert.Equal(new[] { (1, 1000), (2, 1000), (3, 1000) }, pagesAsked);
        }

        [Fact]
        public async Task AnOverlongRequestUrlIsNotRetried()
        {
            var calls = 0;

            var error = await Assert.ThrowsAsync<ApiException>(() => RequestHelper.GetAllPagesAsync<int>((page, size) =>
            {
                calls++;
                throw new ApiException("URI too long", 414, null, null, null);
            }));

            Assert.Equal(414, error.StatusCode);
            Assert.Equal(1, calls);
        }

        // A page function may answer null, as its signature allows: that ends the paging as an empty page does.
        [Fact]
        public async Task ANullPageEndsThePaging()
        {
            var calls = 0;

            var all = await RequestHelper.GetAllPagesAsync<int>((page, size) =>
            {
                calls++;
                return Task.FromResult<ICollection<int>>(page == 1 ? Enumerable.Range(0, size).ToList() : null);
            });

            Assert.Equal(1000, all.Count);
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task TelemetryEndpointFromAnEventHubsConnectionStringGetsTheDefaultEntityPath()
        {
            var resolver = new IotHubEventHubResolver(NullLogger<IotHubEventHubResolver>.Instance);
            const string endpoint = "Endpoint=sb://ihsu-hub.servicebus.windows.net/;SharedAccessKeyName=service;SharedAccessKey=a2V5";

            Assert.Equal(endpoint + ";EntityPath=messages/events", await resolver.ResolveAsync(endpoint + ";"));
            Assert.Equal(endpoint + ";EntityPath=hub-1", await resolver.ResolveAsync(endpoint + ";EntityPath=hub-1"));
            await Assert.ThrowsAsync<ArgumentException>(() => resolver.ResolveAsync("SharedAccessKeyName=service;SharedAccessKey=a2V5"));
        }

        [Fact]
        public void TelemetryGoesOnlyToAMappedDeviceThatIsWatchedAndOnlyAsJsonObjects()
        {
            var relay = new TelemetryRelay();
            var router = new TelemetryEventRouter(relay, NullLogger<TelemetryEventRouter>.Instance);
            router.SetMap(new Dictionary<string, int> { ["iot-7"] = 7 });
            var when = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            ReadOnlyMemory<byte> Body(string json) => Encoding.UTF8.GetBytes(json);

            Assert.Equal(TelemetryRouteResult.NoSubscribers, router.Route("iot-7", true, Body("{\"cpu\":1}"), when));

            using var subscription = relay.TrySubscribe(7);
            Assert.True(subscription.Reader.TryRead(out var status));
            Assert.Equal(TelemetryRelayMessage.StatusType, status.Type);

            Assert.Equal(TelemetryRouteResult.NotTelemetry, router.Route("iot-7", false, Body("{\"cpu\":1}"), when));
            Assert.Equal(TelemetryRouteResult.UnknownDevice, router.Route("iot-8", true, Body("{\"cpu\":1}"), when));
            Assert.Equal(TelemetryRouteResult.InvalidJson, router.Route("iot-7", true, Body("[1, 2]"), when));
            Assert.Equal(TelemetryRouteResult.Delivered, router.Route("iot-7", true, Body("[{\"cpu\":1}, 3, {\"cpu\":2}]"), when));

            var lines = new List<string>();
            while (subscription.Reader.TryRead(out var message))
                lines.Add(message.Line);
            Assert.Equal(2, lines.Count);
            Assert.All(lines, l => Assert.Contains("\"deviceId\":7", l));

            var counters = router.TakeCounters();
            Assert.Equal((5, 1, 1, 1), (counters.Received, counters.Delivered, counters.Unmapped, counters.Invalid));
            Assert.Equal(new[] { "iot-8" }, counters.UnmappedNames);
        }
    }
}
