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
            // On a thread of its own: a Response.End aborts the thread that runs the request, and under Mono a test
            // that fails on an aborted thread never reports.
            var worker = new System.Threading.Thread(() => HttpRuntime.ProcessRequest(request));
            worker.Start();
            worker.Join();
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
    /// The portal's own site (TalleRex.Portal.Modules's web.config, Default.aspx, App_Data, modules and bin), copied once with the
    /// enterprise server's address pointed at a stand-in and hosted in ASP.NET's request pipeline, as the served portal runs it.
    /// </summary>
    public sealed class HostedPortal : IDisposable
    {
        private readonly string _app = Path.Combine(Path.GetTempPath(), "portal-post-" + Guid.NewGuid().ToString("N"));
        internal EnterpriseServerStandIn Server { get; } = new EnterpriseServerStandIn();
        public PostHost Host { get; }

        public HostedPortal()
        {
            var portal = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../TalleRex.Portal.Modules"));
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
            // The first request compiles the site's pages and controls, which on a busy machine takes longer than
            // ASP.NET's request limit (110 s), and an aborted request would hand back a page cut short.
            File.WriteAllText(Path.Combine(_app, "web.config"),
                File.ReadAllText(Path.Combine(portal, "web.config")).Replace("http://127.0.0.1:9002", Server.Url)
                    .Replace("<httpRuntime ", "<httpRuntime executionTimeout=\"3600\" "));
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
        public void PaymentCommentsAreShownToAPeerWhoseRoleGrantsThemAtLeastReadAndToNoOtherPeer()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"owner\",\"RoleId\":2,\"Role\":2,\"StatusId\":1}";
            server.Answers["/esEcommerce/GetTransactionsDataSource"] = "[{\"CreatedAt\":\"2026-12-01T00:00:00\",\"TransactionTypeName\":\"Payment\",\"ProductName\":\"Web hosting\"," +
                "\"PaymentProfileName\":\"Card\",\"Amount\":10.0,\"Balance\":0.0,\"Comment\":\"paid by check 1042\",\"Attachments\":\"\"}]";
            server.Answers["/esEcommerce/GetTransactionsDataSourceCount"] = "1";
            server.Answers["/esEcommerce/GetSubscriptionsBriefInfo"] = "{}";
            server.Answers["/esPackages/GetPackage"] = "{\"PackageId\":3,\"UserId\":7}";
            server.Answers["/esPackages/GetHostingPlanContext"] = "{\"QuotasArray\":[],\"GroupsArray\":[]}";
            // Each role its own id: the portal keeps a role's modules for half an hour.
            string Page(int peerRoleId, int access)
            {
                server.Answers["/esUsers/GetPeerRoleModules"] = "[{\"Page\":\"Ecommerce\",\"Control\":\"rowCommentPayment\",\"AccessType\":" + access + "}]";
                var host = SignedIn("{\"UserId\":8,\"Username\":\"ann\",\"RoleId\":3,\"Role\":3,\"StatusId\":1,\"IsPeer\":true,\"PeerRoleId\":" + peerRoleId + ",\"OwnerId\":7}");
                var page = host.Request("pid=Ecommerce&ctl=transactions&UserID=7");
                Assert.True(page[0] == "200", page[1]);
                Assert.Contains("Web hosting", page[1]);
                return page[1];
            }

            Assert.DoesNotContain("paid by check 1042", Page(21, 0));
            Assert.Contains("paid by check 1042", Page(22, 1));
            Assert.Contains("paid by check 1042", Page(23, 50));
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
            Assert.Contains("<li id='tab_subscriptions' class='active'>", list[1]);
        }

        [Fact]
        public void HomeShowsTheMenuWhoseLinkOpensItsScreenAndSignOutEndsTheVisit()
        {
            var server = _site.Server;
            var admin = "{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esUsers/GetUserById"] = admin;
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            server.Answers["/esServers/CheckServiceExists"] = "false";
            server.Answers["/esEcommerce/AllowUpdateCustomerProfile"] = "true";
            server.Answers["/esEcommerce/IsEcommerceOwner"] = "false";
            server.Answers["/esServers/GetServersWithServices"] = "[]";
            server.Answers["/esCynedexStorageSpaces/GetStorageVolumesSupportedServices"] = "[]";
            server.Answers["/esExchangeServer/GetOrganizationStatisticsByOrganization"] = "{}";
            server.Answers["/esPackages/GetPackage"] = "{\"PackageId\":1,\"UserId\":1}";
            server.Answers["/esPackages/GetMyPackages"] = "[{\"PackageId\":1,\"UserId\":1}]";
            server.Answers["/esOrganizations/GetOrganizations"] = "[]";
            server.Answers["/esMicrosoftOnlineServices/GetAzureUtilizationRecordsLastTime"] = "null";
            // An expired licence, verified and not renewed automatically: the top bar's notice icon says so and links to the licensing page.
            server.Answers["/esSystem/GetCurrentLicense"] = "\"<LicenseFile><ExpirationDate>2020-01-01T00:00:00</ExpirationDate></LicenseFile>\"";
            server.Answers["/esSystem/GetLicenseCommonSettings"] = "{\"AutoRenew\":false}";
            server.Answers["/esSystem/VerifyLicense"] = "0";
            var host = SignedIn(admin);

            var home = host.Request("pid=Home");
            Assert.True(home[0] == "200", home[1]);
            Assert.Matches("data-content=\"[^\"]*pid=Licensing[^\"]*The license has expired[^\"]*\"[^>]*>Notices</a>", Regex.Match(home[1], "(?s)<header>.*</header>").Value);
            var menu = Regex.Match(home[1], "(?s)<aside>.*</aside>").Value;
            Assert.Contains(">Account Home</span>", menu);
            foreach (var (pid, shows) in new[] { ("HostingPlans", "GetRawHostingPlans"), ("PeerRoles", "/api/PeerRoles/GetPeerRoles"), ("DashboardReport", "(?s)\\A(?!.*Download Report)(?=.*_ddlPeriods)(?=.*'api/AzureBurnRateTotalChart/0\\?)(?=.*'api/PerDaysChart/ByOrganizations\\?month=)") })
            {
                var link = HttpUtility.HtmlDecode(Regex.Match(menu, "href=\"Default\\.aspx\\?(pid=" + pid + "[^\"]*)\"").Groups[1].Value);
                var screen = host.Request(link);
                Assert.True(screen[0] == "200" && Regex.IsMatch(screen[1], shows), pid + ": " + link + " " + screen[1]);
            }

            var signOut = Regex.Match(home[1], "__doPostBack\\(&#39;([^&]+lnkSignOut)&#39;").Groups[1].Value;
            var signedOut = host.Request("pid=Home", Form(home[1], ("_EVENTTARGET", signOut)));
            Assert.True(signedOut[0] == "302" && signedOut[1].Contains("pid=Login"), signedOut[1]);
            var next = host.Request("pid=Home");
            Assert.True(next[0] == "302" && next[1].Contains("pid=Login"), next[1]);
        }

        [Fact]
        public void TheDashboardReportListsTheOrganizationsOfTheAdministratorsOwnSpaces()
        {
            var server = _site.Server;
            var admin = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            foreach (var (path, json) in new[] { ("/esUsers/GetUserById", admin), ("/esUsers/GetUserSettings", "{}"), ("/esServers/CheckServiceExists", "false"),
                ("/esEcommerce/AllowUpdateCustomerProfile", "false"), ("/esServers/GetServersWithServices", "[]"),
                ("/esCynedexStorageSpaces/GetStorageVolumesSupportedServices", "[]"), ("/esMicrosoftOnlineServices/GetAzureUtilizationRecordsLastTime", "null"),
                ("/esPackages/GetPackage", "{\"PackageId\":1,\"UserId\":1}"), ("/esPackages/GetMyPackages", "[{\"PackageId\":5,\"UserId\":7}]"),
                ("/esOrganizations/GetOrganizations", "[{\"Id\":4,\"Name\":\"Contoso\"}]"),
                ("/esOrganizations/GetOrganizationO365Settings", "{\"TenantId\":\"6f0c1c9e-0000-4000-8000-000000000004\",\"OrganizationAzureSettings\":{\"SubscriptionId\":\"s1\"}}") })
                server.Answers[path] = json;
            var host = SignedIn(admin);

            // Asked for as the menu links it, with no space in the address: the customers are the organizations under the administrator's spaces.
            var page = host.Request("pid=DashboardReport");

            Assert.True(page[0] == "200", page[1]);
            Assert.Contains("<option value=\"4\">Contoso</option>", page[1]);
            Assert.Contains("\"packageId\":5", server.Bodies[server.Paths.LastIndexOf("/esOrganizations/GetOrganizations")]);
        }

        [Fact]
        public void TheCloudFolderDashboardsPostTheirChartToItsControllerAndTheMenuLeadsToTheCloudFoldersOneWhileAnEnterpriseStorageServiceExists()
        {
            var server = _site.Server;
            var admin = "{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            foreach (var (path, json) in new[] { ("/esUsers/GetUserById", admin), ("/esUsers/GetUserSettings", "{}"), ("/esServers/CheckServiceExists", "false"),
                ("/esEcommerce/AllowUpdateCustomerProfile", "false"), ("/esCynedexStorageSpaces/GetStorageVolumesSupportedServices", "[]"),
                ("/esOrganizations/GetOrganization", "{\"Id\":4,\"OrganizationId\":\"contoso\"}"), ("/esCynedexCloudFolders/CheckUsersDomainExists", "true"),
                ("/esCynedexCloudFolders/GetStatisticsByOrganization", "{}"), ("/esUsers/GetUsers", "[]"),
                ("/esOrganizations/GetCloudFoldersOrganizationsByUserId", "[{\"Id\":4,\"Name\":\"Contoso\"},{\"Id\":5,\"Name\":\"Fabrikam\"}]") })
                server.Answers[path] = json;
            var host = SignedIn(admin);
            string Menu(string servers)
            {
                server.Answers["/esServers/GetServersWithServices"] = servers;
                var home = host.Request("pid=Home");
                Assert.True(home[0] == "200", home[1]);
                return Regex.Match(home[1], "(?s)<aside>.*</aside>").Value;
            }

            // The organization's Enterprise Storage dashboard posts its chart for the organization.
            var storage = host.Request("pid=SpaceExchangeServer&ctl=enterprisestorage_dashboard&ItemID=4&SpaceID=3");
            Assert.True(storage[0] == "200" && storage[1].Contains("$.post('api/CloudFoldersChart/4',"), storage[1]);

            // The menu leads to the Cloud Folders dashboard only while a server has an enterprise storage service; it posts its chart for the
            // customer it opens on, then for the one picked.
            Assert.DoesNotContain("pid=CloudFoldersDashboard", Menu("[]"));
            var menu = Menu("[{\"ServerId\":1,\"ServiceInfos\":[{\"ServiceName\":\"Enterprise Storage\",\"ProviderName\":\"EnterpriseStorage2012\"}]}]");
            var link = HttpUtility.HtmlDecode(Regex.Match(menu, "href=\"Default\\.aspx\\?(pid=CloudFoldersDashboard[^\"]*)\"[^>]*>(?:<[^>]+>)*Cloud Folders Dashboard<").Groups[1].Value);
            var dashboard = host.Request(link);
            Assert.True(dashboard[0] == "200" && dashboard[1].Contains("$.post('api/CloudFoldersChart/4',"), link + " " + dashboard[1]);
            var picked = host.Request(link, Form(dashboard[1], ("_EVENTTARGET", Regex.Match(dashboard[1], "name=\"([^\"]+\\$ddlCustomers)\"").Groups[1].Value), ("$ddlCustomers", "5")));
            Assert.True(picked[0] == "200" && picked[1].Contains("$.post('api/CloudFoldersChart/5',"), picked[1]);
        }

        [Fact]
        public void ADomainsOffice365SettingsShowItsStatusAndTheTxtRecordOnlyWhileItIsUnverified()
        {
            var server = _site.Server;
            var answers = new Dictionary<string, string>
            {
                ["/esPackages/GetPackageContext"] = "{\"QuotasArray\":[],\"GroupsArray\":[{\"GroupId\":60,\"GroupName\":\"MicrosoftOnlineServices\"}]}",
                ["/esOrganizations/GetOrganizationStatisticsByOrganization"] = "{\"AllocatedO365Domains\":-1}",
                ["/esOrganizations/GetOrganizationO365Settings"] = "{\"TenantId\":\"11111111-1111-1111-1111-111111111111\",\"TenantApplicationClientId\":\"22222222-2222-2222-2222-222222222222\"}",
                ["/esMicrosoftOnlineServices/AutoVerifyO365Domain"] = "{\"IsSuccess\":false}",
                ["/esMicrosoftOnlineServices/GetO365DomainVerificationDns"] = "{\"Value\":\"abc123\",\"Ttl\":\"3600\"}",
                ["/esServers/GetDomain"] = "{\"DomainId\":10,\"ZoneItemId\":0}",
            };
            foreach (var answer in answers) server.Answers[answer.Key] = answer.Value;
            var host = SignedIn("{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");
            string Page(bool verified)
            {
                server.Answers["/esOrganizations/GetOrganizationDomain"] = "{\"DomainId\":10,\"ItemId\":4,\"DomainName\":\"example.com\",\"MosDomainType\":4,\"MosIsVerified\":" + (verified ? "true" : "false") + "}";
                var page = host.Request("pid=SpaceExchangeServer&ctl=o365_domain_settings&ItemID=4&SpaceID=3&DomainID=10");
                Assert.True(page[0] == "200", page[1]);
                return page[1];
            }

            // A verified domain shows its status alone; an unverified one, whose record the service gives, shows the
            // TXT record to add, and no "please wait" beside it.
            var verified = Page(true);
            var unverified = Page(false);
            foreach (var path in answers.Keys.Concat(new[] { "/esOrganizations/GetOrganizationDomain" })) server.Answers.Remove(path);
            Assert.Matches("_lblVerifyStatus\">Verified<", verified);
            Assert.DoesNotContain("_o365DomainVerification", verified);
            Assert.Matches("_lblVerifyStatus\">Not verified<", unverified);
            Assert.Contains("MS=abc123", unverified);
            Assert.DoesNotContain("_o365DomainVerificationNotLoaded", unverified);
        }

        [Fact]
        public void TheExchangeOnlineMailboxEditorShowsItsTabsAndItsSettingsTabOpensTheFeaturesScreen()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esExchangeServer/GetOrganizationStatisticsByOrganization"] = "{}";
            server.Answers["/esExchangeOnline/GetExchangeOnlineMaiboxGeneralData"] = "{\"DisplayName\":\"Ann Lee\",\"Alias\":\"ann\"}";
            server.Answers["/esExchangeOnline/GetMailboxFeatures"] = "{\"RoleAssignmentPolicies\":[\"Default Role Assignment Policy\"],\"CurrentRoleAssignmentPolicy\":\"Default Role Assignment Policy\"," +
                "\"RetentionPolicies\":[\"\"],\"CurrentRetentionPolicy\":\"\",\"AddressBookPolices\":[\"\"],\"CurrentAddressBookPolicy\":\"\",\"UmMailboxPolicies\":[]}";
            server.Answers["/esExchangeOnline/GetAccountById"] = "{\"AccountId\":12,\"AccountName\":\"ann\",\"DisplayName\":\"Ann Lee\",\"AccountType\":1}";
            server.Answers["/esPackages/GetPackageContext"] = "{\"QuotasArray\":[],\"GroupsArray\":[]}";
            server.Answers["/esOrganizations/GetOrganizationEmailSignatures"] = "[]";
            server.Answers["/esExchangeServer/GetExchangeAccountEmailSignatureSettings"] = "{\"SignatureId\":0}";
            var host = SignedIn(server.Answers["/esUsers/GetUserById"]);
            (string Active, string Name, string Query)[] Tabs(string page) => Regex.Matches(page, "<li class='(\\w*)'[^>]*><a href='[^']*\\?([^']+)'>([^<]+)</a></li>").Cast<Match>()
                .Select(m => (m.Groups[1].Value, m.Groups[3].Value, m.Groups[2].Value)).ToArray();

            // The mailbox editor opens on its General tab; its tab bar leads to each of the mailbox's screens.
            var editor = host.Request("pid=SpaceExchangeServer&ctl=eo_mailbox_edit_general&ItemID=4&Name=ann&AccountId=12&SpaceID=3&Context=EO");
            Assert.True(editor[0] == "200", editor[1]);
            var tabs = Tabs(editor[1]);
            Assert.Equal(new[] { "General", "Settings", "Rules", "Organization", "E-mail Addresses", "Mail Flow", "Permissions", "Automatic Replies", "Usage", "MailTip", "Mobile", "Member Of", "User" },
                tabs.Select(t => t.Name));
            Assert.Equal("General", tabs.Single(t => t.Active == "active").Name);

            var settings = tabs.Single(t => t.Name == "Settings");
            var features = host.Request(settings.Query);
            Assert.True(features[0] == "200", features[1]);
            Assert.Contains("ctl=eo_mailbox_edit_features&", settings.Query);
            Assert.Contains("ItemID=4", settings.Query);
            Assert.Contains(">Default Role Assignment Policy</option>", features[1]);
            Assert.Equal("Settings", Tabs(features[1]).Single(t => t.Active == "active").Name);
        }

        /// <summary>What an organization's users list asks the enterprise server, for an organization of 2 users of 10 in a space with no quotas.</summary>
        private static readonly (string Path, string Json)[] UsersListAnswers = {
            ("/esPackages/GetPackageContext", "{\"QuotasArray\":[],\"GroupsArray\":[]}"),
            ("/esOrganizations/GetSupportServiceLevels", "[]"),
            ("/esOrganizations/GetOrganizationO365Settings", "{}"),
            ("/esOrganizations/CheckIsServiceLevelRequired", "false"),
            ("/esOrganizations/GetOrganizationLocationsFromDb", "[]"),
            ("/esOrganizations/GetOrganizationStatisticsByOrganization", "{\"AllocatedUsers\":10,\"CreatedUsers\":2,\"ServiceLevels\":[],\"O365Offers\":[]}"),
            ("/esUsers/GetUserSettings", "{}"),
            ("/esMicrosoftOnlineServices/ExcludeOfferAddonsAndNotAvailableIds", "[]"),
            ("/esExchangeServer/GetExchangeMailboxPlans", "[]"),
            ("/esWindowsAgent/GetAdSyncEnabledDevices", "[]"),
            ("/esRemoteDesktopServices/GetRdsCollectionsPaged", "{}") };

        [Fact]
        public void TheUsersListOffersCreateUserWhichOpensTheCreateUserForm()
        {
            var server = _site.Server;
            foreach (var (path, json) in UsersListAnswers.Concat(new[] {
                ("/esOrganizations/GetOrganizationPasswordSettings", "{\"MinimumLength\":8,\"MaximumLength\":30}"),
                ("/esOrganizations/GetOrganizationGeneralSettings", "{}"),
                ("/esOrganizations/GetOrganizationUserSummuryLetter", "{}"),
                ("/esOrganizations/SearchAccounts", "[]"),
                ("/esRegionalData/GetAllCountries", "[]"),
                ("/esRegionalData/GetStatesByCountryCode", "[]"),
                ("/esOrganizations/GetOrganizationUserDateProperty", "null"),
                ("/esOrganizations/GetOrganizationLocation", "{}"),
                ("/esOrganizations/CheckRequiredManager", "false"),
                ("/esOrganizations/GetTwoFactorRequired", "false"),
                ("/esOrganizations/GetOrganizationEmailSignatures", "[]"),
                ("/esExchangeServer/GetExchangeAccountEmailSignatureSettings", "{}"),
                ("/esOrganizations/GetOrganizationDomains", "[]"),
                ("/esWindowsAgent/GetWinAgentSettingsDataSource", "[]"),
                ("/esWindowsAgent/GetDevicesPaged", "{\"Count\":0,\"Items\":[]}"),
                ("/esExchangeServer/SearchAccountsByTypes", "[]") }))
                server.Answers[path] = json;
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");

            const string screen = "pid=SpaceExchangeServer&ctl=users&ItemID=4&SpaceID=3";
            var list = host.Request(screen);
            Assert.True(list[0] == "200", list[1]);
            Assert.Contains("Create User</button>", list[1]);
            // As a browser posts it: with the checked radio button of the user actions' quota type.
            var pressed = host.Request(screen, Form(list[1], ("$btnCreateUser", ""), ("$QuotaType", "rbtnQuotaHard")));
            Assert.True(pressed[0] == "302", pressed[1]);
            var address = HttpUtility.HtmlDecode(Regex.Match(pressed[1], "href=\"[^\"]*\\?([^\"]+)\"").Groups[1].Value);
            Assert.Contains("ctl=create_user", address);
            var form = host.Request(address);

            Assert.True(form[0] == "200", form[1]);
            Assert.Contains("txtFirstName", form[1]);
            Assert.Contains("btnCreate", form[1]);
        }

        [Fact]
        public void ChangeOffice365LicensesOnTheUsersListOpensTheLicenceLinesWithTheExternalLicenceMarked()
        {
            var server = _site.Server;
            var bob = "{\"AccountId\":21,\"DisplayName\":\"Bob Brown\",\"IsO365Account\":true}";
            foreach (var (path, json) in UsersListAnswers.Concat(new[] {
                ("/esExchangeServer/GetAccount", bob),
                ("/esMicrosoftOnlineServices/GetUserO365Licenses", "[{\"Id\":31,\"AccountId\":21,\"Name\":\"Business Premium\",\"OfferId\":\"bp\",\"IsExternal\":true}]"),
                ("/esMicrosoftOnlineServices/GetOfferReferences", "[]") }))
                server.Answers[path] = json;
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");

            // The list as the menu opens it (no mid), Bob's row checked as its script posts it.
            const string screen = "pid=SpaceExchangeServer&ctl=users&ItemID=4&SpaceID=3&moduleDefId=exchangeserver";
            var list = host.Request(screen);
            var applied = host.Request(screen, Form(list[1], ("$ddlUserActions", "ChangeO365UsersLicenses"), ("$btnApply", "Apply"), ("$QuotaType", "rbtnQuotaHard")) + "&SelectedUsersIds=21");
            Assert.True(applied[0] == "302", applied[1]);
            var lines = host.Request(HttpUtility.HtmlDecode(Regex.Match(applied[1], "href=\"[^\"]*\\?([^\"]+)\"").Groups[1].Value));

            Assert.True(lines[0] == "200", lines[1]);
            Assert.Contains("Business Premium", lines[1]);
            Assert.Matches("externalLicense[^>]*>External license</a>", lines[1]);
        }

        [Fact]
        public void SyncWithOffice365IsRefusedWhenTheUsersNotYetSyncedExceedTheFreeOffice365Seats()
        {
            var server = _site.Server;
            foreach (var (path, json) in UsersListAnswers.Concat(new[] {
                ("/esPackages/GetPackageContext", "{\"QuotasArray\":[],\"GroupsArray\":[{\"GroupId\":60,\"GroupName\":\"MicrosoftOnlineServices\"}]}"),
                ("/esOrganizations/GetUserGeneralSettings", "{\"AccountId\":21,\"DisplayName\":\"Bob Brown\",\"IsO365Account\":false}"),
                ("/esMicrosoftOnlineServices/RunSyncUsersWithO365Task", "0") }))
                server.Answers[path] = json;
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");

            // Bob, not yet an Office 365 user, is checked and synced while 1 of the allocated seats is in use.
            const string screen = "pid=SpaceExchangeServer&ctl=users&ItemID=4&SpaceID=3&moduleDefId=exchangeserver";
            (string[] Page, int Tasks) Sync(int allocated)
            {
                server.Answers["/esOrganizations/GetOrganizationStatistics"] = "{\"AllocatedO365Users\":" + allocated + ",\"O365Users\":1}";
                var list = host.Request(screen);
                var before = server.Paths.Count(p => p == "/esMicrosoftOnlineServices/RunSyncUsersWithO365Task");
                var page = host.Request(screen, Form(list[1], ("$ddlUserActions", "SyncO365"), ("$btnApply", "Apply"), ("$QuotaType", "rbtnQuotaHard")) + "&SelectedUsersIds=21");
                return (page, server.Paths.Count(p => p == "/esMicrosoftOnlineServices/RunSyncUsersWithO365Task") - before);
            }
            var full = Sync(1);
            var free = Sync(2);

            Assert.True(full.Page[0] == "200" && full.Tasks == 0, full.Page[1]);
            Assert.True(free.Page[0] == "302" && free.Tasks == 1, free.Page[1]);
        }

        [Fact]
        public void CopyOnThePeerRolesListSendsTheCopyToTheServer()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esUsers/GetPeerRole"] = "{\"Id\":5,\"OwnerUserId\":7,\"Name\":\"Helpdesk\"}";
            server.Answers["/esUsers/GetPeerRoles"] = "[{\"Id\":5,\"OwnerUserId\":7,\"Name\":\"Helpdesk\"}]";
            server.Answers["/esUsers/AddPeerRole"] = "9";
            server.Answers["/esUsers/GetPeerRoleModules"] = "[{\"Id\":1,\"PeerRoleId\":5,\"Page\":\"SpaceExchangeServer\",\"Control\":\"users\",\"AccessType\":1}]";
            server.Answers["/esUsers/AddPeerRoleModule"] = "1";
            var host = SignedIn(server.Answers["/esUsers/GetUserById"]);

            // The table's row command is posted in its command field, as its script does on Copy.
            const string screen = "pid=PeerRoles&UserID=7";
            var list = host.Request(screen);
            Assert.True(list[0] == "200", list[1]);
            var copied = host.Request(screen, Form(list[1], ("$CynedexDataTableComand", "Comand=Copy;Argument=5")));

            Assert.True(copied[0] == "200", copied[1]);
            var added = server.Paths.LastIndexOf("/esUsers/AddPeerRole");
            Assert.True(added >= 0, string.Join(" ", server.Paths));
            Assert.Contains("\"Name\":\"Helpdesk (copy)\"", server.Bodies[added]);
            Assert.Contains("\"PeerRoleId\":9", server.Bodies[server.Paths.LastIndexOf("/esUsers/AddPeerRoleModule")]);
        }

        [Fact]
        public void ALinkOnTheMailTemplatesPageOpensTheEditorOnItsTemplate()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetMailTemplate"] = "{\"Name\":\"PeerPasswordExpirationLetter\",\"Enable\":true,\"Subject\":\"Your password expires soon\",\"Priority\":\"Normal\",\"NoitificationDays\":5}";
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");

            var page = host.Request("pid=UserAccountMailTemplateSettings&UserID=7");
            Assert.True(page[0] == "200", page[1]);
            var link = HttpUtility.HtmlDecode(Regex.Match(page[1], "href=\"[^\"]*\\?([^\"]+)\">Peer Password Expiration Letter<").Groups[1].Value);
            var editor = host.Request(link);

            Assert.True(editor[0] == "200", link + " " + editor[1]);
            Assert.Contains("\"name\":\"PeerPasswordExpirationLetter\"", server.Bodies[server.Paths.LastIndexOf("/esUsers/GetMailTemplate")]);
            Assert.Contains("value=\"Your password expires soon\"", editor[1]);
            Assert.Contains("value=\"5\"", editor[1]);
        }

        [Fact]
        public void APasswordIsNotAddedThroughTheNewPasswordScreenWhileTheNotesPolicyKeepsItClosed()
        {
            var server = _site.Server;
            // No NotesPolicy value: DocumentationEnableNotes reads as off.
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":3,\"Role\":3,\"StatusId\":1}");
            const string screen = "pid=DocumentationPasswords&ctl=add_password&UserID=7";
            var page = host.Request(screen);
            Assert.True(page[0] == "200", page[1]);
            Assert.Contains("This page is not available. Please enable it on Notes Policy", page[1]);

            var answer = host.Request(screen, Form(page[1], ("$txtDescription", "Office router"), ("$buttonPanel$btnSave", "Save")));

            Assert.True(answer[0] == "200", answer[1]);
            Assert.DoesNotContain("/esPasswords/AddPassword", server.Paths);
            Assert.Contains("This page is not available. Please enable it on Notes Policy", answer[1]);
        }

        [Fact]
        public void ATemplateSavedThroughTheEditorKeepsItsPlaceholdersAndDoublesOnlyTheHashesOfItsStyles()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetMailTemplate"] = "{\"Name\":\"PeerPasswordExpirationLetter\",\"Enable\":true,\"Subject\":\"Your password expires soon\",\"Priority\":\"Normal\",\"NoitificationDays\":5}";
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            server.Answers["/esUsers/SetMailTemplate"] = "0";
            var host = SignedIn("{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}");
            var page = host.Request("pid=UserAccountMailTemplateSettings&UserID=7");
            var link = HttpUtility.HtmlDecode(Regex.Match(page[1], "href=\"[^\"]*\\?([^\"]+)\">Peer Password Expiration Letter<").Groups[1].Value);
            var editor = host.Request(link);

            // A placeholder and a literal "##" in the text, before an element with an inline style on the same line.
            var saved = host.Request(link, Form(editor[1], ("$ckEditor$txtNotes", "<p>Dear #user.FirstName#, order ##5 <span style=\"color:#f00\">expires</span></p>"),
                ("$btnSave", "Save")));

            Assert.True(saved[0] == "302", saved[1]);
            var body = server.Bodies[server.Paths.LastIndexOf("/esUsers/SetMailTemplate")];
            Assert.Contains("\"HtmlBody\":\"<p>Dear #user.FirstName#, order ##5 <span style=\\\"color:##f00\\\">expires</span></p>\"", body);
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

        [Fact]
        public void TheUpdatesScreenOpensWithItsAutoUpdateScheduleForm()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            server.Answers["/esServers/ResetCache"] = null;
            server.Answers["/esSystem/GetServerMachines"] = "[]";
            var host = SignedIn(server.Answers["/esUsers/GetUserById"]);

            // The schedule panel is built by its own markup, with the schedule types its code picks by position.
            var page = host.Request("pid=UpdateDashboard");
            Assert.True(page[0] == "200", page[1]);
            Assert.Matches("_ddlSchedule\"[^>]*>\\s*<option [^>]*>Daily</option>\\s*<option [^>]*>Weekly</option>\\s*<option [^>]*>Monthly</option>", page[1]);
            Assert.Contains("Create Auto-Update Schedule", page[1]);

            // A weekly schedule is saved with the week day typed in its own box.
            server.Answers["/esScheduler/AddScheduleWithNoRestrictions"] = "9";
            server.Answers["/esUsers/UpdateUserSettings"] = "0";
            var weekly = host.Request("pid=UpdateDashboard", Form(page[1], ("_EVENTTARGET", Regex.Match(page[1], "name=\"([^\"]+\\$ddlSchedule)\"").Groups[1].Value), ("$ddlSchedule", "Weekly")));
            host.Request("pid=UpdateDashboard", Form(weekly[1], ("$ddlSchedule", "Weekly"), ("$txtWeekDay", "3"), ("$txtMail", "ann@contoso.test"), ("$btnCreateOrUpdateSchedule", "")));
            var saved = server.Bodies[server.Paths.LastIndexOf("/esScheduler/AddScheduleWithNoRestrictions")];
            Assert.Equal("Weekly 3", Regex.Match(saved, "\"ScheduleTypeId\":\"(\\w+)\"").Groups[1].Value + " " + Regex.Match(saved, "\"WeekMonthDay\":(\\d+)").Groups[1].Value);
        }

        [Fact]
        public void ASubscriptionIsSavedFromItsScreenWhileThePaymentProfilePopupIsEmptyAndItsTermChangeLinksItsPaymentProfiles()
        {
            var server = _site.Server;
            var admin = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esUsers/GetUserById"] = admin;
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            server.Answers["/esEcommerce/GetEcSubscription"] = "{\"Id\":5,\"UserId\":7,\"PackageId\":3,\"PriceId\":11,\"NextBillingAt\":\"2026-12-20T00:00:00\",\"PaymentProfileId\":9}";
            server.Answers["/esEcommerce/GetProductPrice"] = "{\"PriceId\":11,\"PlanId\":3,\"Price\":10.0,\"Name\":\"1 month\"}";
            server.Answers["/esEcommerce/GetProductPrices"] = "[{\"PriceId\":11,\"PlanId\":3,\"Price\":10.0,\"Name\":\"1 month\"}]";
            server.Answers["/esEcommerce/GetOverriddenPrice"] = null;
            server.Answers["/esEcommerce/GetCustomerPaymentProfiles"] = "[{\"Id\":9,\"CustomerType\":1,\"FirstName\":\"Ann\",\"CreditAccount\":{\"CreditAccountName\":\"Main\"}}]";
            foreach (var (path, answer) in new[] { ("GetSubscriptionBalance", "0"), ("GetSubscriptionRevenue", "0"), ("GetEcProduct", "{\"PlanId\":3}"),
                ("IsTaxJarEnabled", "false"), ("GetEcSubscriptionCaption", "\"Web hosting\""), ("AllowChangeQuantity", "false"), ("GetSubscriptionBriefInfo", "{}"),
                ("GetPaymentProfileBalance", "0"), ("UpdateEcSubscription", null), ("GetSubscriptionSurcharge", "0") })
                server.Answers["/esEcommerce/" + path] = answer;
            server.Answers["/esRegionalData/GetAllCountries"] = "[]";
            var host = SignedIn(admin);

            // The payment profile popup's form stands on the screen with its fields empty; Save validates the screen's own fields only.
            const string screen = "pid=Ecommerce&ctl=subscriptions_edit&UserID=7&RecordId=5";
            var page = host.Request(screen);
            Assert.True(page[0] == "200", page[1]);
            var saved = host.Request(screen, Form(page[1], ("$ddlPaymentProfile", "9"), ("$buttonPanel$btnSave", "Save")));

            Assert.True(saved[0] == "200", saved[1]);
            var update = server.Paths.LastIndexOf("/esEcommerce/UpdateEcSubscription");
            Assert.True(update >= 0, string.Join(" ", server.Paths));
            Assert.Contains("\"Id\":5,", server.Bodies[update]);
            Assert.Contains("\"PaymentProfileId\":9,", server.Bodies[update]);

            // The term change screen links the chosen profile's editor and a new profile's, each by its text.
            var term = host.Request("pid=Ecommerce&ctl=subscriptions_change_term&UserID=7&RecordId=5");
            Assert.Matches("ctl=payment_profiles_edit&amp;RecordId=9\"[^>]*>Edit payment profile</a>\\s*<a [^>]*ctl=payment_profiles_edit\"[^>]*>Create payment profile</a>", term[1]);
        }

        [Fact]
        public void WithAnOrganizationSelectedTheMenuNamesItsUsersItemWhoseLinkOpensTheUsersList()
        {
            var server = _site.Server;
            var user = "{\"UserId\":8,\"Username\":\"ann\",\"RoleId\":3,\"Role\":3,\"StatusId\":1,\"OwnerId\":1}";
            foreach (var (path, json) in UsersListAnswers.Concat(new[] {
                ("/esUsers/GetUserById", user),
                ("/esPackages/GetPackageContext", "{\"GroupsArray\":[{\"GroupId\":1,\"GroupName\":\"Hosted Organizations\"}]," +
                    "\"QuotasArray\":[{\"QuotaName\":\"HostedSolution.Organizations\",\"QuotaAllocatedValue\":1},{\"QuotaName\":\"HostedSolution.Users\",\"QuotaAllocatedValue\":-1}]}"),
                ("/esServers/CheckServiceExists", "false"),
                ("/esEcommerce/AllowUpdateCustomerProfile", "false"),
                ("/esServers/GetServersWithServices", "[]"),
                ("/esCynedexStorageSpaces/GetStorageVolumesSupportedServices", "[]"),
                ("/esExchangeServer/GetOrganizationStatisticsByOrganization", "{}") }))
                server.Answers[path] = json;
            var host = SignedIn(user);

            // A screen of organization 9 in space 9: the menu's organization group names its items and links them to the organization.
            var page = host.Request("pid=SpaceExchangeServer&ctl=jrules&ItemID=9&SpaceID=9");
            Assert.True(page[0] == "200", page[1]);
            var menu = Regex.Match(page[1], "(?s)<aside>.*</aside>").Value;
            var users = Regex.Match(menu, "href=\"Default\\.aspx\\?([^\"]*ctl=users&amp;[^\"]*)\"[^>]*>(?:<[^>]+>)*([^<]*)<");
            Assert.True(users.Groups[2].Value == "Users", menu);
            var list = host.Request(HttpUtility.HtmlDecode(users.Groups[1].Value));

            Assert.True(list[0] == "200", list[1]);
            Assert.Contains("ItemID=9&", HttpUtility.HtmlDecode(users.Groups[1].Value));
            Assert.Contains("Create User</button>", list[1]);
        }

        [Fact]
        public void TheOrganizationsAzureDashboardOpenedFromItsMenuPostsItsChartsToTheirControllers()
        {
            var server = _site.Server;
            var user = "{\"UserId\":6,\"Username\":\"ann\",\"RoleId\":3,\"Role\":3,\"StatusId\":1,\"OwnerId\":1}";
            foreach (var (path, json) in UsersListAnswers.Concat(new[] {
                ("/esUsers/GetUserById", user),
                ("/esPackages/GetPackageContext", "{\"GroupsArray\":[{\"GroupId\":1,\"GroupName\":\"Hosted Organizations\"},{\"GroupId\":2,\"GroupName\":\"MicrosoftOnlineServices\"}]," +
                    "\"QuotasArray\":[{\"QuotaName\":\"HostedSolution.Organizations\",\"QuotaAllocatedValue\":1},{\"QuotaName\":\"Mos.EnableAzureSubscriptions\",\"QuotaAllocatedValue\":1}]}"),
                ("/esOrganizations/GetOrganizationO365Settings", "{\"TenantId\":\"6f0c1c9e-0000-4000-8000-000000000009\",\"OrganizationAzureSettings\":{\"SubscriptionId\":\"s1\"}}"),
                ("/esOrganizations/GetOrganization", "{\"Id\":6,\"OrganizationId\":\"contoso\"}"),
                ("/esMicrosoftOnlineServices/GetAzureCostByResourcesData", "{\"Items\":[]}"),
                ("/esMicrosoftOnlineServices/GetAzureUtilizationRecordsLastTime", "null"),
                ("/esServers/CheckServiceExists", "false"),
                ("/esEcommerce/AllowUpdateCustomerProfile", "false"),
                ("/esServers/GetServersWithServices", "[]"),
                ("/esCynedexStorageSpaces/GetStorageVolumesSupportedServices", "[]"),
                ("/esExchangeServer/GetOrganizationStatisticsByOrganization", "{}") }))
                server.Answers[path] = json;
            var host = SignedIn(user);

            // The organization's menu leads to its Azure dashboard, whose three charts post to their controllers.
            var menu = Regex.Match(host.Request("pid=SpaceExchangeServer&ctl=jrules&ItemID=6&SpaceID=6")[1], "(?s)<aside>.*</aside>").Value;
            var link = Regex.Match(menu, "href=\"Default\\.aspx\\?([^\"]*ctl=organization_azure_dashboard[^\"]*)\"").Groups[1].Value;
            var page = host.Request(HttpUtility.HtmlDecode(link));
            Assert.True(page[0] == "200" && Regex.IsMatch(page[1], "(?s)(?=.*'api/AzureCostByResourcesChart/6\\?month=)(?=.*'api/AzureBurnRateChart/6\\?month=)" +
                "(?=.*'api/PerDaysChart/ByResources\\?orgItemId=6&month=)"), link + " " + page[1]);
        }

        [Fact]
        public void TheUpdatesScreenOpensOnItsScheduleWithTheScheduledMachinesSelectedAndSavesThem()
        {
            var server = _site.Server;
            server.Answers["/esUsers/GetUserById"] = "{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            server.Answers["/esUsers/GetUserSettings"] = "{}";
            server.Answers["/esServers/ResetCache"] = null;
            server.Answers["/esSystem/GetServerMachines"] = "[{\"PrimaryServerId\":0,\"Guid\":\"00000000-0000-0000-0000-00000000000a\",\"Components\":[{\"Name\":\"Enterprise Server\"}]}," +
                "{\"PrimaryServerId\":3,\"Guid\":\"00000000-0000-0000-0000-00000000000b\",\"Components\":[{\"Name\":\"Portal\"},{\"Id\":3,\"Name\":\"Web\"}]}]";
            server.Answers["/esScheduler/GetSchedulesByTask"] = "[{\"ScheduleId\":6,\"ScheduleTypeId\":\"Daily\"}]";
            server.Answers["/esScheduler/GetScheduleParameters"] = "[{\"ParameterId\":\"SERVER_MACHINES_ID\",\"ParameterValue\":\"0,3\"}]";
            var host = SignedIn(server.Answers["/esUsers/GetUserById"]);

            // The schedule's two machines, one holding two components, are both shown selected.
            var page = host.Request("pid=UpdateDashboard");
            server.Answers.Remove("/esScheduler/GetSchedulesByTask");
            server.Answers.Remove("/esScheduler/GetScheduleParameters");
            Assert.True(page[0] == "200", page[1]);
            var list = Regex.Match(page[1], "name=\"([^\"]+\\$ddlServerMachines)\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            Assert.Equal(2, Regex.Matches(list.Groups[2].Value, "<option selected=\"selected\"").Count);

            // Saving posts both machines back to the schedule.
            server.Answers["/esScheduler/UpdateScheduleWithNoRestrictions"] = "0";
            server.Answers["/esUsers/UpdateUserSettings"] = "0";
            var machines = "&" + HttpUtility.UrlEncode(list.Groups[1].Value) + "=";
            host.Request("pid=UpdateDashboard", Form(page[1], ("$txtMail", "ann@contoso.test"), ("$btnCreateOrUpdateSchedule", "")) + machines + "0" + machines + "3");
            Assert.Contains("\"ParameterValue\":\"0,3\"", server.Bodies[server.Paths.LastIndexOf("/esScheduler/UpdateScheduleWithNoRestrictions")]);
        }
    }
}
