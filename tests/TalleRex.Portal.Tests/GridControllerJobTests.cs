using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// A grid's JSON endpoint as the portal routes it (its attribute route, else api/{controller}/{id} or api/{controller}/{action}/{id}, Global.asax):
    /// the guest users grid's ApiUrl reaches its controller, which hands the filter to the grid's data class through the
    /// adapter; the three Skype response group screens' ApiUrls reach their data tables through one controller; the Dashboard
    /// Report's and the organization Azure dashboard's chart addresses answer what the chart control draws.
    /// </summary>
    [Collection("HttpContext")]
    public class GridControllerJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public GridControllerJobTests()
        {
            File.WriteAllText(_settings, File.ReadAllText(Path.Combine(Data, "SiteSettings.config"))
                .Replace("</SiteSettings>", "  <add key=\"EnterpriseServerUrl\" value=\"" + _server.Url + "\" />\n</SiteSettings>"));
            Load(_settings);
        }

        private static void Load(string siteSettings)
        {
            PortalConfiguration.Load(siteSettings, Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        public void Dispose()
        {
            _server.Dispose();
            Load(Path.Combine(Data, "SiteSettings.config"));
            File.Delete(_settings);
            HttpContext.Current = null;
        }

        /// <summary>Signs the request in, as the portal's sign-in cookie does.</summary>
        private sealed class SignedIn : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.GetRequestContext().Principal = new GenericPrincipal(new GenericIdentity("ann"), new string[0]);
                return base.SendAsync(request, cancellationToken);
            }
        }

        private static HttpResponseMessage Get(string url, bool signedIn, HttpMethod method = null)
        {
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute("VerbApi", "api/{controller}/{id}", new { id = RouteParameter.Optional }, new { id = @"\d*" });
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            if (signedIn)
            {
                config.MessageHandlers.Add(new SignedIn());
            }
            using (var client = new HttpClient(new HttpServer(config)))
            {
                return client.SendAsync(new HttpRequestMessage(method ?? HttpMethod.Get, "http://localhost" + url)).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void GuestUsersGridUrlReachesItsControllerAndAnswersThePageRowsForSignedInUsersOnly()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=GuestUsers&ItemID=4", "pid=GuestUsers&ItemID=4"), new HttpResponse(new StringWriter()));
            _server.Answers["/esMicrosoftOnlineServices/GetGuestUsersPaged"] =
                "{\"RecordsCount\":12,\"GuestUsersPage\":[{\"ObjectId\":\"6f0c1c9e-0000-4000-8000-000000000001\",\"DisplayName\":\"Guest One\",\"SignInName\":\"one@partner.example\",\"UserPrincipalName\":\"one_partner#EXT#\"}]}";

            Assert.Equal(HttpStatusCode.Unauthorized, Get("/api/GuestUsers/GetGuestUsers?ItemID=4", false).StatusCode);
            var response = Get("/api/GuestUsers/GetGuestUsers?ItemID=4&Page=2&PageSize=5", true);

            var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Assert.True(response.StatusCode == HttpStatusCode.OK, json);
            Assert.Contains("\"TotalItems\":12", json);
            Assert.Contains("\"Page\":2", json);
            Assert.Contains("Guest One", json);
            Assert.Equal(new[] { "/esMicrosoftOnlineServices/GetGuestUsersPaged" }, _server.Paths);
        }

        [Fact]
        public void SkypeResponseGroupScreensUrlsReachTheirDataTablesThroughOneController()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SkypeQueues&ItemID=4", "pid=SkypeQueues&ItemID=4"), new HttpResponse(new StringWriter()));

            Assert.Equal(HttpStatusCode.Unauthorized, Get("/api/SkypeQueues/GetRgsQueues?ItemID=4", false).StatusCode);
            Get("/api/SkypeGroups/GetRgsAgentGroups?ItemID=4", true);
            Get("/api/SkypeQueues/GetRgsQueues?ItemID=4", true);
            Get("/api/SkypeWorkflows/GetRgsWorkflows?ItemID=4", true);

            Assert.Equal(new[] { "/esLync/GetRgsAgentGroups", "/esLync/GetRgsQueues", "/esLync/GetRgsWorkflows" }, _server.Paths);
        }

        [Fact]
        public void DashboardReportChartsAnswerTheServersFiguresUnderTheNamesTheChartControlDraws()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=DashboardReport", "pid=DashboardReport"), new HttpResponse(new StringWriter()));
            _server.Answers["/esMicrosoftOnlineServices/GetAzureBurnRateData"] = "{\"BillingPeriodStartDate\":\"2026-11-01T00:00:00\",\"MonthToDateValues\":[4.2,63],"
                + "\"MonthToDateMargins\":[1,12.6],\"ExtCostMargins\":[5,75.6],\"ForecastValues\":[],\"Budget\":150,\"Currency\":\"EUR\",\"SystemwideLimit\":200}";
            _server.Answers["/esMicrosoftOnlineServices/GetAzurePerDayPerOrganizationData"] =
                "{\"BillingPeriodStartDate\":\"2026-11-01T00:00:00\",\"Currency\":\"EUR\",\"DataSets\":[{\"StackName\":\"Contoso\",\"Data\":[2.5]}]}";

            // The chart control draws data.config and shows data.chartTitle of the answer.
            var burnRate = Get("/api/AzureBurnRateTotalChart/0?month=2026-11&rgroups=", true, HttpMethod.Post).Content.ReadAsStringAsync().Result;
            var perOrgs = Get("/api/PerDaysChart/ByOrganizations?month=2026-11", true, HttpMethod.Post).Content.ReadAsStringAsync().Result;

            Assert.Matches("\"config\":\\{\"type\":\"line\",\"data\":\\{\"labels\":\\[\"\",\"11/1\"[^]]*\\],\"datasets\":\\[\\{\"label\":\"Cost, EUR\"[^]]*\"data\":\\[4.2,63.0", burnRate);
            Assert.Matches("\"chartTitle\":\"[^\"]*SYSTEM-LIMIT[^\"]*63.00", burnRate);
            Assert.Matches("\"config\":\\{\"type\":\"bar\".*\"label\":\"Contoso, EUR\"", perOrgs);

            // The pie's legend links drill down (the chart's address plus &Category=..&Group=); no cost data gives the warning text.
            foreach (var chart in new[] { "/api/AzureCostByResourcesTotalChart/0?month=2026-11", "/api/AzureCostByResourcesChart/4?month=2026-11" })
            {
                _server.Answers["/esMicrosoftOnlineServices/GetAzureCostByResourcesData"] = "{\"Dimension\":\"EUR\",\"Items\":[{\"ResourceCategory\":\"Storage\",\"ResourceGroup\":\"web\",\"Resource\":\"disk1\",\"Value\":12.5}]}";
                var pie = Get(chart, true, HttpMethod.Post).Content.ReadAsStringAsync().Result;
                _server.Answers["/esMicrosoftOnlineServices/GetAzureCostByResourcesData"] = "{\"Dimension\":\"EUR\",\"Items\":[]}";
                var none = Get(chart, true, HttpMethod.Post).Content.ReadAsStringAsync().Result;

                Assert.Matches("\"config\":\\{\"type\":\"pie\".*\"chartLegend\":\"<table>.*<a href='&Category=Storage&Group='>Storage <b>12.50</b> EUR</a>", pie);
                Assert.Contains("\"warningMessage\":\"<p>No Consumption Reported during period</p>\"", none);
            }
            var lines = Get("/api/AzureBurnRateChart/4?month=2026-11", true, HttpMethod.Post).Content.ReadAsStringAsync().Result;
            Assert.Matches("\"config\":\\{\"type\":\"line\"", lines);
        }
    }
}
