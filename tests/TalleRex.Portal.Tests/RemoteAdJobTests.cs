using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The remote directory user picker through its own control, with the enterprise server's address pointed at the
    /// stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class RemoteAdJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public RemoteAdJobTests()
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

        private class Picker : RemoteAdUserSelectorField
        {
            public ListBox List => ddlUsers;
            public Picker() { ddlUsers = new ListBox(); }
        }

        [Fact]
        public void PickerListsTheUsersOfTheRemoteDirectoryDevicesOnlyAndDisablesThoseMappedToAnotherAccount()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceExchangeServer&SpaceID=5&ItemID=4&AccountID=12",
                "pid=SpaceExchangeServer&SpaceID=5&ItemID=4&AccountID=12"), new HttpResponse(new StringWriter()));
            _server.Answers["/esWindowsAgent/GetDevicesPaged"] =
                "{\"Count\":2,\"Items\":[{\"ID\":1,\"Name\":\"dc1\",\"IsRemoteAd\":true},{\"ID\":2,\"Name\":\"pc2\",\"IsRemoteAd\":false}]}";
            _server.Answers["/esWindowsAgent/GetRemoteAdUsersPaged"] =
                "{\"Count\":3,\"Items\":[{\"Id\":7,\"DeviceId\":1,\"DisplayName\":\"Ann\",\"UserPrincipalName\":\"ann@x.test\"}," +
                "{\"Id\":8,\"DeviceId\":1,\"DisplayName\":\" \",\"UserPrincipalName\":\"bob@x.test\",\"MappedAccountId\":30}," +
                "{\"Id\":9,\"DeviceId\":1,\"DisplayName\":\"Cy\",\"UserPrincipalName\":\"cy@x.test\",\"MappedAccountId\":12}]}";
            var picker = new Picker();

            picker.BindAccounts();

            Assert.Equal(1, _server.Paths.Count(p => p == "/esWindowsAgent/GetRemoteAdUsersPaged"));
            var body = _server.Bodies[_server.Paths.IndexOf("/esWindowsAgent/GetRemoteAdUsersPaged")];
            Assert.Contains("\"deviceId\":1,", body);
            Assert.Contains("\"isImported\":true", body);
            var items = picker.List.Items.Cast<ListItem>().ToArray();
            Assert.Equal(new[] { "Ann", "bob@x.test", "Cy" }, items.Select(i => i.Text));
            Assert.Equal("dc1", items[0].Attributes["data-category"]);
            Assert.Equal("disabled", items[1].Attributes["disabled"]);
            Assert.Null(items[2].Attributes["disabled"]);
        }
    }
}
