using System;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The domain's DNS records grid through its own classes, with the enterprise server's address pointed at the
    /// stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class DomainRecordsJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public DomainRecordsJobTests()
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
        public void DomainRecordsGridShowsTheZoneOfTheDomainWithMxPriorityAndTheSevenFieldEditValue()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceExchangeServer&SpaceID=5&ItemID=4", "pid=SpaceExchangeServer&SpaceID=5&ItemID=4"), new HttpResponse(new StringWriter()));
            _server.Answers["/esServers/GetRawDnsZoneRecords"] =
                "{\"Table\":[{\"RecordName\":\"\",\"RecordType\":\"MX\",\"RecordData\":\"mx.example.com\",\"MxPriority\":10,\"SrvPort\":0,\"SrvWeight\":0,\"SrvPriority\":0}," +
                "{\"RecordName\":\"www\",\"RecordType\":\"A\",\"RecordData\":\"1.2.3.4\",\"MxPriority\":0,\"SrvPort\":0,\"SrvWeight\":0,\"SrvPriority\":0}]}";

            var grid = new TalleRex.WebPortal.Code.PortalModules.ExchangeServer.ExchangeDomainRecordsPortalModulesData()
                .GetRawDnsZoneRecords(new TalleRex.WebPortal.Models.Filters.ExchangeServer.ExchangeDomainRecordsFilter { DomainID = 7 });

            Assert.Equal(2, grid.Paging.TotalItems);
            Assert.Equal("7", _server.Bodies[_server.Paths.IndexOf("/esServers/GetRawDnsZoneRecords")]);
            var mx = JsonConvert.SerializeObject(grid.Rows.First());
            Assert.Contains("[10], mx.example.com", mx);
            Assert.Contains("0|0|0|10||MX|mx.example.com", mx);
            Assert.Contains("1.2.3.4", JsonConvert.SerializeObject(grid.Rows.Last()));
        }
    }
}
