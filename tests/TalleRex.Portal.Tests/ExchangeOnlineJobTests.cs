using System;
using System.IO;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The Exchange Online modules' jobs through their own classes, with the enterprise server's address pointed at the
    /// stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class ExchangeOnlineJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public ExchangeOnlineJobTests()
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

        private class MailboxRulesPage : ExchangeOnlineMailboxRules
        {
            public MailboxRulesPage()
            {
                lblTotal = new Label();
                lblGlobalTotal = new Label();
                globalRulesCountSection = new HtmlGenericControl("div");
            }

            public Label Total => lblTotal;
            public Label GlobalTotal => lblGlobalTotal;
            public bool GlobalShown => globalRulesCountSection.Visible;

            public void ShowTotals() => AddButton_Load(this, EventArgs.Empty);
        }

        [Fact]
        public void MailboxRulesTotalsCountTheOrganizationsOwnRulesAndShowTheGlobalCountOnlyWhenThereAreAny()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceExchangeServer&ItemID=5", "pid=SpaceExchangeServer&ItemID=5"), new HttpResponse(new StringWriter()));
            _server.Answers["/esExchangeOnline/GetExchangeOnlineMailboxOrgRulesCount"] = "3";
            _server.Answers["/esExchangeServer/GetExchangeMailboxGlobalRulesCount"] = "2";
            var page = new MailboxRulesPage();

            page.ShowTotals();

            Assert.Equal("3", page.Total.Text);
            Assert.Equal("2", page.GlobalTotal.Text);
            Assert.True(page.GlobalShown);
            Assert.Equal("/esExchangeOnline/GetExchangeOnlineMailboxOrgRulesCount", _server.Paths[0]);
            Assert.Contains("\"itemId\":5", _server.Bodies[0]);
            Assert.Contains("\"includeExchangeGlobalRules\":false", _server.Bodies[0]);

            _server.Answers["/esExchangeServer/GetExchangeMailboxGlobalRulesCount"] = "0";
            page.ShowTotals();

            Assert.False(page.GlobalShown);
        }
    }
}
