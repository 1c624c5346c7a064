using System;
using System.IO;
using System.Web;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The remote desktop servers grid through the portal's own classes, with the enterprise server's address pointed
    /// at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class RemoteDesktopJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public RemoteDesktopJobTests()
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

        [Fact]
        public void RdsServersGridAsksForThePageWithTheSearchAsAContainsPatternAndTakesTheTotalFromTheCount()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=RDSServers", "pid=RDSServers"), new HttpResponse(new StringWriter()));
            _server.Answers["/esRemoteDesktopServices/GetRdsServersPaged"] =
                "{\"RecordsCount\":31,\"Servers\":[{\"Id\":8,\"Name\":\"rds1\",\"FqdName\":\"rds1.example.test\",\"ItemId\":3,\"Status\":\"Online\"}]}";
            var filter = new TalleRex.WebPortal.Models.Filters.RDSServersFilter { Query = "web", Page = 3 };

            var page = new TalleRex.WebPortal.Code.PortalModules.RDSServersPortalModulesData().GetRDSServersPaged(filter);

            Assert.Equal(31, page.Paging.TotalItems);
            Assert.Single(page.Rows);
            Assert.Equal(new[] { "/esRemoteDesktopServices/GetRdsServersPaged", "/esRemoteDesktopServices/GetRdsServersPaged" }, _server.Paths);
            Assert.Contains("\"filterValue\":\"%web%\"", _server.Bodies[0]);
            Assert.Contains("\"startRow\":20", _server.Bodies[0]);
            Assert.Contains("\"maximumRows\":10", _server.Bodies[0]);
            Assert.Contains("\"filterValue\":\"%web%\"", _server.Bodies[1]);
        }
    }
}
