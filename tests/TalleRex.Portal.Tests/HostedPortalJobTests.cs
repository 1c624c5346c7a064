using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// Runs in the hosted application's domain: asks for Default.aspx with the query (a form posts it), keeps the
    /// cookies the site sets, as a browser does, and hands back the status and the page.
    /// </summary>
    public class PostHost : MarshalByRefObject
    {
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        /// <summary>A new visitor: the cookies of the one before are gone.</summary>
        public PostHost NewVisit()
        {
            _cookies.Clear();
            return this;
        }

        public string[] Request(string query, string form = null)
        {
            var output = new StringWriter();
            var request = new FormPost(query, form, string.Join("; ", _cookies.Select(c => c.Key + "=" + c.Value)), output);
            HttpRuntime.ProcessRequest(request);
            foreach (var pair in request.Cookies.Select(c => c.Split(';')[0].Split(new[] { '=' }, 2)))
                _cookies[pair[0]] = pair[1];
            return new[] { request.Status.ToString(), output.ToString() };
        }

        private class FormPost : SimpleWorkerRequest
        {
            private readonly byte[] _body;
            private readonly string _cookie;
            public int Status { get; private set; }
            public List<string> Cookies { get; } = new List<string>();

            public FormPost(string query, string form, string cookie, TextWriter output) : base("Default.aspx", query, output)
            {
                _body = form == null ? null : Encoding.UTF8.GetBytes(form);
                _cookie = cookie;
            }

            public override string GetHttpVerbName() => _body == null ? "GET" : "POST";
            public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
            public override byte[] GetPreloadedEntityBody() => _body;
            public override bool IsEntireEntityBodyIsPreloaded() => true;

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderSetCookie) Cookies.Add(value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase)) Cookies.Add(value);
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType && _body != null) return "application/x-www-form-urlencoded";
                if (index == HeaderContentLength && _body != null) return _body.Length.ToString();
                if (index == HeaderCookie && _cookie.Length > 0) return _cookie;
                return base.GetKnownRequestHeader(index);
            }
        }
    }

    /// <summary>
    /// The portal's own site (041's web.config, Default.aspx, App_Data, modules and bin), copied once with the
    /// enterprise server's address pointed at a stand-in and hosted in ASP.NET's request pipeline, as the served portal runs it.
    /// </summary>
    public sealed class HostedPortal : IDisposable
    {
        private readonly string _app = Path.Combine(Path.GetTempPath(), "portal-post-" + Guid.NewGuid().ToString("N"));
        internal EnterpriseServerStandIn Server { get; } = new EnterpriseServerStandIn();
        public PostHost Host { get; }

        public HostedPortal()
        {
            var portal = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../041_TalleRexPortal"));
            var folders = new[] { "App_Data", "App_GlobalResources", "DesktopModules", "Skins", "bin" };
            var files = folders.SelectMany(d => Directory.GetFiles(Path.Combine(portal, d), "*", SearchOption.AllDirectories))
                .Select(f => f.Substring(portal.Length + 1));
            foreach (var file in new[] { "Default.aspx", "Global.asax" }.Concat(files))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_app, file)));
                File.Copy(Path.Combine(portal, file), Path.Combine(_app, file));
            }
            var tests = typeof(HostedPortal).Assembly.Location;
            File.Copy(tests, Path.Combine(_app, "bin", Path.GetFileName(tests)));
            File.WriteAllText(Path.Combine(_app, "web.config"),
                File.ReadAllText(Path.Combine(portal, "web.config")).Replace("http://127.0.0.1:9002", Server.Url));
            Host = (PostHost)ApplicationHost.CreateApplicationHost(typeof(PostHost), "/", _app);
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(_app, true);
        }
    }

    /// <summary>Screens of the hosted portal: an editor that holds HTML, a result code shown as its sentence, and the subscriptions screens.</summary>
    public class HostedPortalJobTests : IClassFixture<HostedPortal>
    {
        private readonly HostedPortal _site;

        public HostedPortalJobTests(HostedPortal site)
        {
            _site = site;
        }

        /// <summary>The page's form as a browser posts it: its hidden and text fields, then the given ones (by name ending).</summary>
        private static string Form(string page, params (string Name, string Value)[] typed)
        {
            var input = "<input type=\"(?:hidden|text)\" (?:value=\"([^\"]*)\" )?name=\"([^\"]+)\"(?: id=\"\\w+\" value=\"([^\"]*)\")?";
            var fields = Regex.Matches(page, input).Cast<Match>()
                .ToDictionary(m => m.Groups[2].Value, m => HttpUtility.HtmlDecode(m.Groups[1].Value + m.Groups[3].Value));
            foreach (var (name, value) in typed)
                fields[Regex.Match(page, "name=\"([^\"]+" + Regex.Escape(name) + ")\"").Groups[1].Value] = value;
            return string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
        }

        /// <summary>A new visitor signed in as ann through the Login screen; user is the account the server answers.</summary>
        private PostHost SignedIn(string user)
        {
            _site.Server.Answers["/esAuth/Login"] = "{\"Result\":0}";
            _site.Server.Answers["/esUsers/GetUserByUsername"] = user;
            var host = _site.Host.NewVisit();
            var signIn = host.Request("pid=Login");
            var signedIn = host.Request("pid=Login", Form(signIn[1], ("$txtUsername", "ann"), ("$txtPassword", "secret"), ("$btnLogin", "Sign in")));
            Assert.Equal("302", signedIn[0]);
            return host;
        }

        [Fact]
        public void AnAutomaticReplyWrittenAsHtmlIsSavedThroughItsScreen()
        {
            var server = _site.Server;
            server.Answers["/esExchangeServer/GetMailboxOutOfOffice"] =
                "{\"StartTime\":\"2026-12-20T00:00:00\",\"EndTime\":\"2026-12-27T00:00:00\"}";
            server.Answers["/esExchangeServer/GetAccount"] = "{\"AccountId\":12,\"AccountName\":\"ann\"}";
            server.Answers["/esExchangeServer/SetMailboxOutOfOffice"] = "0";

            // Signed in through the Login screen, the user opens the mailbox's automatic replies and saves them.
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");
            const string screen = "pid=SpaceExchangeServer&ctl=mailbox_settings&ItemID=4&AccountID=12&SpaceID=3";
            var replies = host.Request(screen);
            var answer = host.Request(screen, Form(replies[1], ("$chkOooEnabled", "on"), ("$txtExternalMessage$txtNotes", "<p>Back on <b>Monday</b></p>"),
                ("$buttonPanel$btnSave", "Save")));

            Assert.True(answer[0] == "200", answer[1]);
            var saved = server.Paths.IndexOf("/esExchangeServer/SetMailboxOutOfOffice");
            Assert.Contains("\"ExternalMessage\":\"<p>Back on <b>Monday</b></p>\"", server.Bodies[saved]);
        }

        [Fact]
        public void AWrongRestoreCodeShowsItsSentenceNotItsNumber()
        {
            _site.Server.Answers["/esAuth/GetRecaptchaSettings"] = "{\"Enable\":false,\"AttempsCount\":3}";
            _site.Server.Answers["/esAuth/ReissuePasswordRestoreCode"] = "{\"Result\":{\"IsValid\":false}}";
            var host = _site.Host.NewVisit();

            const string screen = "pid=Login&ctl=restore_password_code&UserName=ann&Type=Email";
            var page = host.Request(screen);
            var answer = host.Request(screen, Form(page[1], ("$txtCode", "123456"), ("$btnSend", "Verify Code")));

            Assert.True(answer[0] == "200", answer[1]);
            Assert.Contains("alert-danger\">The code is wrong or has expired.", answer[1]);
        }

        [Fact]
        public void ASubscriptionWhoseQuotaDoesNotAllowItIsNotOfferedCancelImmediately()
        {
            // A peer whose role opens the row: the package's quota alone decides.
            var server = _site.Server;
            server.Answers["/esUsers/GetPeerRoleModules"] = "[{\"Page\":\"ecommerce\",\"Control\":\"rowcancelimmediately\",\"AccessType\":83}]";
            server.Answers["/esEcommerce/GetEcSubscriptionCaption"] = "\"Web hosting\"";
            server.Answers["/esEcommerce/GetEcSubscription"] = "{\"Id\":5,\"PackageId\":3,\"NextBillingAt\":\"2026-12-20T00:00:00\"}";
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":3,\"Role\":3,\"StatusId\":1,\"IsPeer\":true,\"PeerRoleId\":2}");
            string Page(int allowed)
            {
                server.Answers["/esPackages/GetPackageContext"] =
                    "{\"QuotasArray\":[{\"QuotaName\":\"Ec.SubscriptionsImmediateCancelAllowed\",\"QuotaAllocatedValue\":" + allowed + "}]}";
                var page = host.Request("pid=Ecommerce&ctl=subscriptions_cancel&UserID=7&RecordId=5");
                Assert.True(page[0] == "200", page[1]);
                Assert.Contains("rbCancelAtEndOfPeriod", page[1]);
                return page[1];
            }

            Assert.DoesNotContain("rbCancelImmediately", Page(0));
            Assert.Contains("rbCancelImmediately", Page(1));
        }

        [Fact]
        public void TheSubscriptionsListOpenedFromItsTabIsSentOnceToItsAddressWithItsModuleAndShows()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esEcommerce/GetSubscriptionsDataSource"] = "[{\"Id\":5,\"Product\":\"Web hosting\",\"Term\":\"1 month\",\"Price\":10.0,\"CanceledAt\":null,\"NextBillingAt\":\"2026-12-20T00:00:00\"}]";
            server.Answers["/esEcommerce/GetSubscriptionsBriefInfo"] = "{}";
            server.Answers["/esPackages/GetPackage"] = "{\"PackageId\":3,\"UserId\":7}";
            server.Answers["/esPackages/GetHostingPlanContext"] = "{\"QuotasArray\":[],\"GroupsArray\":[]}";
            var host = SignedIn(server.Answers["/esUsers/GetUserById"]);

            var tab = host.Request("pid=Ecommerce&ctl=subscriptions&UserID=7&moduleDefId=Ecommerce");
            Assert.True(tab[0] == "302", tab[1]);
            var address = HttpUtility.HtmlDecode(Regex.Match(tab[1], "href=\"[^\"]*\\?([^\"]+)\"").Groups[1].Value);
            var list = host.Request(address);

            Assert.Contains("mid=", address);
            Assert.True(list[0] == "200", address + " " + list[1]);
            Assert.Contains("Web hosting", list[1]);
        }

        [Fact]
        public void ANewExchangeOnlineTransportRuleIsCreatedByItsAddButton()
        {
            var server = _site.Server;
            foreach (var list in new[] { "GetExchangeOnlineMessageClassification", "GetOutboundConnectorList", "GetRMSTemplate", "GetOMEConfiguration", "GetDataClassification" })
                server.Answers["/esExchangeOnline/" + list] = "[]";
            foreach (var paged in new[] { "GetExchangeOnlineMailboxes", "GetExchangeOnlineDistributionGroups", "GetMailContactsPaged" })
                server.Answers["/esExchangeOnline/" + paged] = "{\"Items\":[]}";
            server.Answers["/esExchangeServer/GetTransportRulesMinMaxPriority"] = "{\"MinPriority\":0,\"MaxPriority\":2}";
            server.Answers["/esExchangeOnline/GetTransportRule"] = "null";
            server.Answers["/esExchangeOnline/CreateTransportRule"] = "\"7d3f\"";
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");

            // A new rule (no TransportRuleId) offers Add, the panel's Save button, which creates it and returns to the list.
            const string screen = "pid=SpaceExchangeServer&ctl=eo_transport_rules_edit&ItemID=4&SpaceID=3";
            var form = host.Request(screen);
            var answer = host.Request(screen, Form(form[1], ("$txtName", "Block spam"), ("$tbApplyIfSenderAddressIncludeWords", "casino"),
                ("$cbActionDeleteMessage", "on"), ("$Mode", "rbMode_Enforce"), ("$buttonPanel$btnSave", "Add rule")));

            Assert.True(answer[0] == "302", answer[1]);
            Assert.Contains("ctl=eo_transport_rules&", answer[1]);
            Assert.Contains("\"Name\":\"Block spam\"", server.Bodies[server.Paths.LastIndexOf("/esExchangeOnline/CreateTransportRule")]);
        }
    }
}
