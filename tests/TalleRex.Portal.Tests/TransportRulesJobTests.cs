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
    /// The Exchange Online transport rules grid through the module data class that serves it, with the enterprise
    /// server's address pointed at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class TransportRulesJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public TransportRulesJobTests()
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
        public void TransportRulesGridCountsAndShowsTheSearchedRulesInTheRequestedOrder()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceExchangeServer&SpaceID=5&ItemID=4", "pid=SpaceExchangeServer&SpaceID=5&ItemID=4"), new HttpResponse(new StringWriter()));
            _server.Answers["/esExchangeOnline/GetTransportRules"] =
                "[{\"Id\":\"11111111-1111-1111-1111-111111111111\",\"Name\":\"Block exe\",\"Priority\":1,\"Enabled\":true}," +
                "{\"Id\":\"22222222-2222-2222-2222-222222222222\",\"Name\":\"Disclaimer\",\"Priority\":0,\"Enabled\":false}," +
                "{\"Id\":\"33333333-3333-3333-3333-333333333333\",\"Name\":\"Block zip\",\"Priority\":2,\"Enabled\":true}]";
            var filter = new TalleRex.WebPortal.Models.Filters.ExchangeOnline.ExchangeOnlineTransportRulesFilter
                { ItemID = 4, FilterColumn = "name", Query = "BLOCK", SortColumn = "priority", SortWay = "desc" };

            var grid = new TalleRex.WebPortal.Code.PortalModules.ExchangeOnline.ExchangeOnlineTransportRulesPortalModulesData().GetExchangeOnlineTransportRules(filter);

            Assert.Equal(2, grid.Paging.TotalItems);
            var rows = grid.Rows.Select(r => JsonConvert.SerializeObject(r)).ToList();
            Assert.Equal(2, rows.Count);
            Assert.Contains("Block zip", rows[0]);
            Assert.Contains("Block exe", rows[1]);
            var body = _server.Bodies[_server.Paths.IndexOf("/esExchangeOnline/GetTransportRules")];
            Assert.Contains("\"itemId\":4", body);
            Assert.Contains("\"getOnlyBasicInfo\":true", body);
        }
    }
}
