using System;
using System.IO;
using System.Web;
using TalleRex.Portal;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.PortalModules;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>The portal's addressing rules: Default.aspx?pid=&amp;mid=&amp;ctl= links, the request's ids, the site structure.</summary>
    [Collection("HttpContext")]
    public class PortalTests
    {
        static PortalTests()
        {
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
            PortalConfiguration.Load(Path.Combine(data, "SiteSettings.config"), Path.Combine(data, "ModulesDefinitions.config"), Path.Combine(data, "Pages.config"));
        }

        private static void Request(string query)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?" + query, query), new HttpResponse(new StringWriter()));
        }

        [Fact]
        public void ModuleLinkKeepsPageAndModuleOfTheRequestAndAddsTheControl()
        {
            Request("pid=SpaceExchangeServer&mid=2&ItemID=12&SpaceID=3&ctl=eo_dlists");

            var url = new EoDistributionGroupsUrlHelper(new PortalControlBase()).GetGeneralSettingsUrl("sales");

            Assert.Equal("~/Default.aspx?pid=SpaceExchangeServer&ItemID=12&mid=2&ctl=eo_dlists_general_settings&SpaceID=3&Name=sales", url);
        }

        [Fact]
        public void RequestIdsReadMissingOrMalformedValuesAsZero()
        {
            Request("ItemID=abc&SpaceID=5&DynamicDistributionGroupId=not-a-guid");

            Assert.Equal(0, PanelRequest.ItemID);
            Assert.Equal(0, PanelRequest.AccountID);
            Assert.Equal(5, PanelSecurity.PackageId);
            Assert.Equal(Guid.Empty, PanelRequest.DynamicDistributionGroupId);
            Assert.Null(PanelRequest.Ctl);
        }

        [Fact]
        public void LinkToAnotherPageFindsTheModulePlacedFromTheDefinition()
        {
            Request("pid=Home");

            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", "ExchangeServer", "ItemID", "12", "mailboxes", "SpaceID=3");

            Assert.Equal("~/Default.aspx?pid=SpaceExchangeServer&ItemID=12&mid=2&ctl=mailboxes&SpaceID=3", url);
            Assert.Equal("ExchangeServer/Mailboxes.ascx", PortalConfiguration.ModuleDefinitions["exchangeserver"].Controls["mailboxes"].Src);
        }

        [Fact]
        public void PagesAreFoundWhateverTheCaseAndAnUnknownPageIsNull()
        {
            Assert.Equal("SpaceExchangeServer", PortalConfiguration.Site.Pages["spaceexchangeserver"].Name);
            Assert.Equal("SpaceHome", PortalConfiguration.Site.Pages["SpaceExchangeServer"].ParentPage.Name);
            Assert.Null(PortalConfiguration.Site.Pages["Configuration"]);
            Assert.Null(PortalConfiguration.SiteSettings["DefaultPageURI"]);
            Assert.Equal("userspaces", PortalConfiguration.Site.Pages["Home"].ContentPanes["ContentPane"].Modules[0].ModuleDefinitionID);
        }

        [Fact]
        public void WebPortalReachesTheModulesFrameworkByName()
        {
            Request("pid=Home&UserID=7");

            Assert.Equal(7, new PanelSecurityPortalModulesData().SelectedUserId);
            Assert.Equal("Administrator", new PanelFormatterPortalModulesData().GetUserRoleName(1));
            Assert.Equal("99", new PanelFormatterPortalModulesData().GetAccountStatusName(99));
        }

        [Fact]
        public void FailedResultWithoutCodesShowsTheMessageKeyNotTheSourceName()
        {
            Request("pid=Home");
            var box = new TalleRex.Portal.UserControls.SimpleMessageBox();
            box.ShowMessage(new TalleRex.Providers.Common.ResultObject { IsSuccess = false }, "IP_ADD_IP", "IP");
            var html = new StringWriter();
            box.RenderControl(new System.Web.UI.HtmlTextWriter(html));

            Assert.Contains("alert-danger\">IP_ADD_IP<", html.ToString());
        }

        [Fact]
        public void StoredEmailAddressIsRenderedSoAPostBackKeepsIt()
        {
            var email = new TalleRex.Portal.UserControls.EmailControl { Text = "ann@contoso.test" };
            email.FindControl("txtEmail"); // makes the child controls, as the page's pre-render does
            var html = new StringWriter();
            email.RenderControl(new System.Web.UI.HtmlTextWriter(html));

            Assert.Contains("value=\"ann@contoso.test\"", html.ToString());
        }

        [Fact]
        public void OnlyPathsOfThisSiteAreLocalUrls()
        {
            Assert.True(PortalUtils.IsLocalUrl("/Default.aspx?pid=Home"));
            Assert.True(PortalUtils.IsLocalUrl("~/Default.aspx"));
            Assert.False(PortalUtils.IsLocalUrl("//evil.example/x"));
            Assert.False(PortalUtils.IsLocalUrl("/\\evil.example/x"));
            Assert.False(PortalUtils.IsLocalUrl("http://evil.example/"));
        }

        [Fact]
        public void UserTextIsEncodedAndOldValuesDecode()
        {
            Assert.DoesNotContain("<", PortalAntiXSS.Encode("<script>alert('x')</script>"));
            Assert.DoesNotContain("'", PortalAntiXSS.Encode("O'Brien"));
            Assert.Equal("O'Brien & Sons", PortalAntiXSS.DecodeOld(PortalAntiXSS.EncodeOld("O'Brien & Sons")));
        }

        [Fact]
        public void WorkDateIsTodayInTheCurrentMonthElseTheMonthsLastDay()
        {
            var today = DateTime.Today;
            Assert.Equal(today, PortalUtils.GetWorkDate(today.Year + "-" + today.Month));
            Assert.Equal(new DateTime(2023, 2, 28), PortalUtils.GetWorkDate("2023-2"));
        }

        [Fact]
        public void WebApiRequestsAreHandledWithTheSessionOfThePages()
        {
            typeof(Global).GetMethod("Application_Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(new Global(), new object[] { null, EventArgs.Empty });

            var route = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<System.Web.Routing.Route>(System.Web.Routing.RouteTable.Routes), r => r.Url == "api/{controller}/{action}/{id}");
            var handler = route.RouteHandler.GetHttpHandler(new System.Web.Routing.RequestContext(new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://localhost/api/PeerRoles/GetPeerRoles", ""), new HttpResponse(new StringWriter()))), new System.Web.Routing.RouteData()));

            Assert.IsAssignableFrom<System.Web.SessionState.IRequiresSessionState>(handler);
        }
    }
}
