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
    /// The VPS 2016 network grids through TalleRex.WebPortal's module adapters and TalleRex.Portal.Modules's data tables, with the enterprise server's
    /// address pointed at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class VpsJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public VpsJobTests()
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

        private static void Request(string query)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?" + query, query), new HttpResponse(new StringWriter()));
        }

        [Fact]
        public void ExternalAdapterGridAsksForTheRequestsServerAndLocksOnlyThePrimaryAddress()
        {
            Request("pid=SpaceVPS2016&SpaceID=5&ItemID=12");
            _server.Answers["/esVirtualizationServer/GetExternalNetworkAdapterDetails"] =
                "{\"IPAddresses\":[{\"AddressId\":3,\"IPAddress\":\"1.2.3.4\",\"IsPrimary\":true},{\"AddressId\":4,\"IPAddress\":\"1.2.3.5\",\"IsPrimary\":false}]}";

            var grid = new TalleRex.WebPortal.Code.PortalModules.VPS2016.VpsDetailsNetworkPortalModulesData()
                .GetExternalNetworkAdapterDetails(new TalleRex.WebPortal.Models.SortedPageDataTableFilter());

            Assert.Equal("{\"itemId\":12}", _server.Bodies[_server.Paths.IndexOf("/esVirtualizationServer/GetExternalNetworkAdapterDetails")]);
            Assert.Equal(2, grid.Paging.TotalItems);
            var rows = grid.Rows.Select(r => JsonConvert.SerializeObject(r)).ToList();
            Assert.Contains("checkbox.png", rows[0]);
            Assert.DoesNotContain("checkbox.png", rows[1]);
            Assert.NotEqual(rows[0].Contains("\"Readonly\":true"), rows[1].Contains("\"Readonly\":true"));
        }

        [Fact]
        public void PrivateAddressGridSearchesAnywhereInTheColumnAndTakesTheServersTotal()
        {
            Request("pid=SpaceVPS2016&SpaceID=5");
            _server.Answers["/esVirtualizationServer/GetPackagePrivateIPAddressesPaged"] =
                "{\"Count\":7,\"Items\":[{\"IPAddress\":\"10.0.0.2\",\"ItemId\":12,\"ItemName\":\"vm1\",\"IsPrimary\":true}]}";
            var filter = new TalleRex.WebPortal.Models.Filters.VPS2016.VdcPrivateNetworkFilter { SpaceID = 5, FilterColumn = "IPAddress", Query = "10.0", PageSize = 20 };

            var grid = new TalleRex.WebPortal.Code.PortalModules.VPS2016.VdcPrivateNetworkPortalModulesData().GetPackagePrivateIPAddresses(filter);

            Assert.Equal(7, grid.Paging.TotalItems);
            Assert.Contains("vm1", JsonConvert.SerializeObject(Assert.Single(grid.Rows)));
            Assert.Contains("\"filterValue\":\"%10.0%\"", _server.Bodies[_server.Paths.IndexOf("/esVirtualizationServer/GetPackagePrivateIPAddressesPaged")]);
        }
    }
}
