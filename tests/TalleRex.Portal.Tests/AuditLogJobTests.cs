using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The audit log of a VPS 2016 space (TalleRex.Portal.Modules's Vdc_AuditLog places UserControls.AuditLogControl) against the
    /// enterprise-server stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class AuditLogJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public AuditLogJobTests()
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

        private class Log : TalleRex.Portal.UserControls.AuditLogControl
        {
            public void Open() { OnInit(EventArgs.Empty); OnLoad(EventArgs.Empty); }
        }

        [Fact]
        public void SpaceLogAsksForTheSpacesItemAndListsEachRecordWithItsSeverity()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceVPS2016&SpaceID=5&ItemID=12", "pid=SpaceVPS2016&SpaceID=5&ItemID=12"), new HttpResponse(new StringWriter()));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esAuditLog/GetAuditLogRecordsPaged"] =
                "{\"TotalCount\":2,\"Records\":[{\"Username\":\"ann\",\"TaskName\":\"START\",\"SeverityId\":2},{\"Username\":\"bob\",\"TaskName\":\"STOP\",\"SeverityId\":0}]}";
            var log = new Log();

            log.Open();

            var body = _server.Bodies[_server.Paths.IndexOf("/esAuditLog/GetAuditLogRecordsPaged")];
            Assert.Contains("\"PackageId\":5", body);
            Assert.Contains("\"ItemId\":12", body);
            var grid = (GridView)log.FindControl("gvRecords");
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal("Error", grid.Rows[0].Cells[5].Text);
        }
    }
}
