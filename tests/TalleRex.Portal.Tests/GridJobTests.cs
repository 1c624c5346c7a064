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
    /// The unallocated IP address and drive map grids through their own classes, with the enterprise server's address
    /// pointed at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class GridJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public GridJobTests()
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
            // The application's virtual root, as the host sets it, for the grids' "~/" links.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?" + query, query), new HttpResponse(new StringWriter()));
        }

        [Fact]
        public void UnallocatedAddressesGridJoinsEachReportedAddressWithItsStoredCommentAndCountsAfterTheSearch()
        {
            Request("pid=SpaceExchangeServer&SpaceID=5&ItemID=4");
            _server.Answers["/esServers/GetUnallocatedIPAddressesComments"] = "[{\"ID\":9,\"ExternalIP\":\"1.2.3.4\",\"Comments\":\"Office uplink\"}]";
            _server.Answers["/esServers/GetUnallocatedIPAddressesCommentsWithDevicesInfo"] =
                "[{\"ExternalIP\":\"1.2.3.4\",\"AssociatedDevices\":[\"pc1\"]},{\"ExternalIP\":\"5.6.7.8\",\"AssociatedDevices\":[\"pc2\",\"pc3\"]}]";
            var filter = new TalleRex.WebPortal.Models.Filters.ExchangeServer.UnallocatedIPAddressesCommentsDataTableFilter { SpaceID = 5, ItemID = 4, FilterColumn = "comments", Query = "office" };

            var grid = new TalleRex.WebPortal.Code.PortalModules.ExchangeServer.UnallocatedIPAddressesCommentsModuleData().GetUnallocatedIPAddresses(filter);

            Assert.Equal(1, grid.Paging.TotalItems);
            var row = Assert.Single(grid.Rows);
            var json = JsonConvert.SerializeObject(row);
            Assert.Contains("AddressID=9", json);
            Assert.Contains("pc1", json);
            Assert.Contains("\"includeNotAssociatedDeviceIps\":true", _server.Bodies[_server.Paths.IndexOf("/esServers/GetUnallocatedIPAddressesCommentsWithDevicesInfo")]);
        }

        [Fact]
        public void DriveMapsGridShowsTheServersPageInBoldAndTakesTheTotalFromTheCountCall()
        {
            Request("pid=SpaceExchangeServer&SpaceID=5&ItemID=4");
            _server.Answers["/esCynedexCloudFolders/GetDriveMapsPaged"] =
                "{\"RecordsCount\":14,\"PageItems\":[{\"DriveLetter\":\"Z\",\"LabelAs\":\"Docs\",\"Folder\":{\"Name\":\"Docs\",\"UncPath\":\"//fs/Docs\"}}]}";
            var filter = new TalleRex.WebPortal.Models.Filters.EnterpriseStorageDriveMapsFilter { ItemID = 4, Query = "do", Page = 2 };

            var grid = new TalleRex.WebPortal.Code.PortalModules.EnterpriseStorageDriveMapsPortalModulesData().GetEnterpriseDriveMapsPaged(filter);

            Assert.Equal(14, grid.Paging.TotalItems);
            var json = JsonConvert.SerializeObject(Assert.Single(grid.Rows));
            Assert.Contains("<b>Z:</b>", json);
            Assert.Contains("<b>//fs/Docs</b>", json);
            Assert.Equal(new[] { "/esCynedexCloudFolders/GetDriveMapsPaged", "/esCynedexCloudFolders/GetDriveMapsPaged" }, _server.Paths.Where(p => p.Contains("DriveMaps")));
            var page = _server.Bodies[_server.Paths.IndexOf("/esCynedexCloudFolders/GetDriveMapsPaged")];
            Assert.Contains("\"filterValue\":\"do\"", page);
            Assert.Contains("\"startRow\":10", page);
            Assert.Contains("\"maximumRows\":10", page);
        }

        [Fact]
        public void AbandonedDriveMapsGridTakesTheTotalFromTheAbandonedMapsOnly()
        {
            Request("pid=SpaceExchangeServer&SpaceID=5&ItemID=4");
            _server.Answers["/esCynedexCloudFolders/GetDriveMapsPaged"] =
                "{\"RecordsCount\":14,\"PageItems\":[{\"DriveLetter\":\"Z\",\"LabelAs\":\"Docs\",\"Path\":\"//fs/Docs\"}]}";
            _server.Answers["/esCynedexCloudFolders/GetEnterpriseAbandonedDriveMapsPaged"] =
                "{\"RecordsCount\":1,\"PageItems\":[{\"DriveLetter\":\"Y\",\"LabelAs\":\"Old\",\"Path\":\"//fs/Old\"}]}";
            var filter = new TalleRex.WebPortal.Models.Filters.EnterpriseStorageFoldersFilter { ItemID = 4 };

            var grid = new TalleRex.Portal.Code.DataTableData.EnterpriseAbandonedDriveMapsDataTable().GetEnterpriseAbandonedDriveMapsPaged(filter);

            Assert.Equal(1, grid.Paging.TotalItems);
            Assert.Contains("//fs/Old", JsonConvert.SerializeObject(Assert.Single(grid.Rows)));
        }

        [Fact]
        public void FoldersGridDeleteClickKeepsAFolderNameWithAnApostropheInItsString()
        {
            Request("pid=SpaceExchangeServer&SpaceID=5&ItemID=4");
            _server.Answers["/esCynedexCloudFolders/GetEnterpriseFoldersPaged"] =
                "{\"RecordsCount\":1,\"PageItems\":[{\"Id\":3,\"Name\":\"O'Brien files\",\"Url\":\"https://fs/O'Brien files\"}]}";
            var filter = new TalleRex.WebPortal.Models.Filters.EnterpriseStorageFoldersFilter { ItemID = 4 };

            var grid = new TalleRex.WebPortal.Code.PortalModules.EnterpriseStorageFoldersPortalModulesData().GetEnterpriseFoldersPaged(filter);

            var onClick = Newtonsoft.Json.Linq.JToken.FromObject(Assert.Single(grid.Rows)).SelectTokens("$..OnClick")
                .Select(t => (string)t).Single(t => t != null && t.StartsWith("removeFolder("));
            Assert.EndsWith("')", onClick);
            var argument = onClick.Substring("removeFolder('".Length, onClick.Length - "removeFolder('".Length - 2);
            Assert.DoesNotMatch(@"(?<!\\)'", argument);
            Assert.Equal("O'Brien files", System.Text.RegularExpressions.Regex.Unescape(argument));
        }

        [Fact]
        public void PeerInvitationsSecondPageShowsTheRowsTheServerPaged()
        {
            Request("pid=Home&UserID=1");
            _server.Answers["/esUsers/GetPeersInvitationsPaged"] =
                "{\"Count\":12,\"Items\":[{\"Id\":11,\"UserName\":\"ann\"},{\"Id\":12,\"UserName\":\"bob\"}]}";

            var items = new TalleRex.Portal.Code.Helpers.PeersInvitationsHelper().GetPeersInvitationsPaged(1, null, null, null, 10, 10);

            Assert.Equal(new[] { 11, 12 }, items.Select(i => i.Id));
            Assert.Contains("\"startRow\":10", _server.Bodies[_server.Paths.IndexOf("/esUsers/GetPeersInvitationsPaged")]);
        }

        [Fact]
        public void UserInvitationsSecondPageShowsTheRowsTheServerPaged()
        {
            Request("pid=Home&UserID=1");
            _server.Answers["/esUsers/GetUsersForApprovingPaged"] =
                "{\"Count\":12,\"Items\":[{\"UserId\":21,\"Username\":\"ann\"},{\"UserId\":22,\"Username\":\"bob\"}]}";

            var items = new TalleRex.Portal.Code.Helpers.UsersInvitationsHelper().GetUsersInvitationsPaged(1, null, null, null, 10, 10);

            Assert.Equal(new[] { 21, 22 }, items.Select(i => i.UserId));
            Assert.Contains("\"startRow\":10", _server.Bodies[_server.Paths.IndexOf("/esUsers/GetUsersForApprovingPaged")]);
        }

        [Fact]
        public void DataTableHandlerAnswersTheSignedInUserWithTheNamedDataSourceAndAnUnknownNameWith404()
        {
            _server.Answers["/esVirtualizationServer/GetVmTemplates"] = "[{\"Id\":3,\"Name\":\"Web server\"},{\"Id\":4,\"Name\":\"Mail\"}]";
            string Handle(string query, out int status)
            {
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                var output = new StringWriter();
                HttpContext.Current = new HttpContext(new HttpRequest("DataTableHandler.ashx", "http://localhost/DataTableHandler.ashx?" + query, query), new HttpResponse(output));
                HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("admin"), new string[0]);
                new DataTableHandler().ProcessRequest(HttpContext.Current);
                status = HttpContext.Current.Response.StatusCode;
                return output.ToString();
            }

            var json = Handle("callMethod=VmTemplates.GetDataSource&Query=web", out var found);
            Handle("callMethod=VmTemplates.Unknown", out var unknown);

            Assert.Equal(200, found);
            var grid = JsonConvert.DeserializeAnonymousType(json, new { Paging = new { TotalItems = 0 }, Rows = new object[0] });
            Assert.Equal(1, grid.Paging.TotalItems);
            Assert.Contains("Web server", json);
            Assert.DoesNotContain("Mail", json);
            Assert.Equal(404, unknown);
        }
    }
}
