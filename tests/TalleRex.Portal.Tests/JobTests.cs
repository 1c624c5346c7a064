using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Portal.ScheduleTaskControls;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The portal's jobs through its own classes, with the enterprise server's address (SiteSettings
    /// "EnterpriseServerUrl") pointed at a stand-in on 127.0.0.1 that records each esX/Method call.
    /// </summary>
    [Collection("HttpContext")]
    public class JobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public JobTests()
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
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?" + query, query), new HttpResponse(new StringWriter()));
        }

        private class LoginForm : Login
        {
            public LoginForm(string username, string password)
            {
                txtUsername = new TextBox { Text = username };
                txtPassword = new TextBox { Text = password };
                chkRemember = new CheckBox();
            }

            public void SignIn() => btnLogin_Click(this, EventArgs.Empty);
        }

        [Fact]
        public void SignInWithAWrongPasswordIsReportedToTheServerAndStaysOnTheForm()
        {
            _server.Answers["/esAuth/Login"] = "{\"Result\":2}";
            _server.Answers["/esAuth/SendLoginFailEmailNotification"] = null;
            Request("pid=Login");

            new LoginForm("ann", "wrong").SignIn();

            Assert.Equal(new[] { "/esAuth/Login", "/esAuth/SendLoginFailEmailNotification" }, _server.Paths);
            Assert.Contains("\"Login\":\"ann\",\"Password\":\"wrong\"", _server.Bodies[0]);
            Assert.Null(HttpContext.Current.Response.RedirectLocation);
        }

        [Fact]
        public void SpaceQuotaIsEnabledOnlyWhenThePlanHoldsItWithAValueAndTheContextIsAskedOnceARequest()
        {
            _server.Answers["/esPackages/GetPackageContext"] =
                "{\"GroupsArray\":[{\"GroupName\":\"Exchange\",\"Enabled\":true}]," +
                "\"QuotasArray\":[{\"QuotaName\":\"Exchange2013.Mailboxes\",\"QuotaAllocatedValue\":-1}," +
                "{\"QuotaName\":\"Exchange2013.JournalRules\",\"QuotaAllocatedValue\":0}]}";
            Request("pid=SpaceHome&SpaceID=3");

            Assert.True(PackagesHelper.IsQuotaEnabled(3, "Exchange2013.Mailboxes"));
            Assert.False(PackagesHelper.IsQuotaEnabled(3, "Exchange2013.JournalRules"));
            Assert.False(PackagesHelper.IsQuotaEnabled(3, "Exchange2013.Archiving"));
            Assert.True(PackagesHelper.CheckGroupQuotaEnabled(3, "Exchange", "Exchange2013.Mailboxes"));
            Assert.False(PackagesHelper.CheckGroupQuotaEnabled(3, "Lync", "Exchange2013.Mailboxes"));
            Assert.Equal(new[] { "/esPackages/GetPackageContext" }, _server.Paths);
            Assert.Contains("\"packageId\":3", _server.Bodies[0]);
        }

        [Fact]
        public void WebApiAsksTheOrganizationForAServiceLevelOnlyWhenItsSpaceHoldsTheServiceLevelsGroup()
        {
            var controller = new TalleRex.WebPortal.Controllers.Portal.Modules.BaseController { Request = new System.Net.Http.HttpRequestMessage() };
            controller.Request.SetConfiguration(new System.Web.Http.HttpConfiguration());
            Func<string> ask = () => controller.IsServiceLevelRequired(5, 3).ExecuteAsync(CancellationToken.None).Result.Content.ReadAsStringAsync().Result.Trim('\uFEFF');

            _server.Answers["/esPackages/GetPackageContext"] = "{\"GroupsArray\":[]}";
            Assert.Equal("false", ask());
            Assert.Equal(new[] { "/esPackages/GetPackageContext" }, _server.Paths);

            _server.Answers["/esPackages/GetPackageContext"] = "{\"GroupsArray\":[{\"GroupName\":\"Service Levels\"}]}";
            _server.Answers["/esOrganizations/CheckIsServiceLevelRequired"] = "true";
            Assert.Equal("true", ask());
            Assert.Equal("/esOrganizations/CheckIsServiceLevelRequired", _server.Paths[_server.Paths.Count - 1]);
        }

        [Fact]
        public void JournalRulesGridAsksForThePageOfType12WithTheSearchAsAPrefixAndTakesTheTotalFromTheCount()
        {
            Request("pid=SpaceExchangeServer&ItemID=4");
            _server.Answers["/esExchangeServer/GetAccountsPaged"] = "{\"RecordsCount\":23,\"PageItems\":[]}";
            var filter = new TalleRex.WebPortal.Models.Filters.ExchangeJournalRulesFilter { ItemID = 4, AccountType = "12", FilterColumn = "DisplayName", Query = "abc", Page = 3 };

            var page = new TalleRex.WebPortal.Code.PortalModules.ExchangeJournalRulesPortalModulesData().GetExchangeAccountsPage(filter);

            Assert.Equal(23, page.Paging.TotalItems);
            Assert.Equal(new[] { "/esExchangeServer/GetAccountsPaged", "/esExchangeServer/GetAccountsPaged" }, _server.Paths);
            Assert.Contains("\"accountTypes\":\"12\"", _server.Bodies[0]);
            Assert.Contains("\"filterValue\":\"abc%\"", _server.Bodies[0]);
            Assert.Contains("\"startRow\":20", _server.Bodies[0]);
            Assert.Contains("\"maximumRows\":10", _server.Bodies[0]);
            Assert.Contains("\"filterValue\":\"abc%\"", _server.Bodies[1]);
        }

        [Fact]
        public void SignInIdentityCarriesTheAccountsNameByWhichLaterRequestsFindIt()
        {
            var identity = new TalleRex.WebPortal.Code.NetIdentity.UserManagerCynedex(new TalleRex.WebPortal.Code.NetIdentity.UserStoreCynedex())
                .CreateIdentity(new UserInfo { UserId = 7, Username = "ann", Role = UserRole.User }, "ApplicationCookie");

            Assert.Equal("ann", identity.Name);
            Assert.Equal("7", identity.FindFirst(System.Security.Claims.ClaimTypes.NameIdentifier).Value);
            Assert.True(identity.HasClaim(System.Security.Claims.ClaimTypes.Role, "User"));
        }

        private class MasterKeyBackup : SystemSettingsBackupKey
        {
            public MasterKeyBackup(string fileName, string password)
            {
                txtBackupFileName = new TextBox { Text = fileName };
                txtBackupPassword = new TalleRex.Portal.UserControls.PasswordControl { Text = password };
            }

            public void Backup() => btnBackup_OnClick(this, EventArgs.Empty);
        }

        [Fact]
        public void MasterKeyBackupHandsTheServerTheFileNameAndPasswordAsTyped()
        {
            Request("pid=SystemSettings&ctl=backup_key");

            new MasterKeyBackup("key.bak", "s3cret ").Backup();

            Assert.Equal(new[] { "/esSystem/BackupMasterKey" }, _server.Paths);
            Assert.Contains("\"fileName\":\"key.bak\"", _server.Bodies[0]);
            Assert.Contains("\"password\":\"s3cret \"", _server.Bodies[0]);
        }

        private class FirstSetupForm : TalleRex.Portal.FirstLogin.FirstSetup
        {
            public FirstSetupForm(string username, string password)
            {
                txtUsername = new TextBox { Text = username };
                userPassword = new TalleRex.Portal.UserControls.PasswordControlTable { Password = password };
                // A page outside a hosted application: its constructor reads the site's configuration, so it is made
                // without it; with no validators on it, Validate leaves it valid.
                Page = (System.Web.UI.Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(System.Web.UI.Page));
                Page.Validate();
                foreach (var field in typeof(System.Web.UI.Page).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                {
                    if (field.FieldType == typeof(HttpContext)) field.SetValue(Page, HttpContext.Current);
                    if (field.FieldType == typeof(HttpRequest)) field.SetValue(Page, HttpContext.Current.Request);
                    if (field.FieldType == typeof(HttpResponse)) field.SetValue(Page, HttpContext.Current.Response);
                }
            }

            public void Save() => btnChangeLoginAndPassword_Click(this, EventArgs.Empty);
        }

        [Fact]
        public void FirstSetupRenamesTheFirstAccountAndSignsInOnlyWhenTheServerTakesTheChange()
        {
            _server.Answers["/esAuth/ChangeUserFirstUsernameAndPassword"] = "-100";
            Request("pid=FirstSetup");

            new FirstSetupForm(" admin2 ", "Secret#123").Save();

            Assert.Equal(new[] { "/esAuth/ChangeUserFirstUsernameAndPassword" }, _server.Paths);
            Assert.Contains("\"userId\":1", _server.Bodies[0]);
            Assert.Contains("\"username\":\"admin2\"", _server.Bodies[0]);
            Assert.Contains("\"password\":\"Secret#123\"", _server.Bodies[0]);
            Assert.Null(HttpContext.Current.Response.RedirectLocation);
        }

        private class EcommerceTabs : TalleRex.Portal.Ecommerce.UserControls.GeneralTab
        {
            public EcommerceTabs() { dlTabs = new Repeater(); }

            public List<string> Load()
            {
                Page_Load(this, EventArgs.Empty);
                return ((List<TalleRex.Portal.Code.UserControls.Tab>)dlTabs.DataSource).Select(t => t.Id).ToList();
            }
        }

        [Fact]
        public void EcommerceTabsOfferTheCreditLimitToAnAdministratorOnlyWhenTheSystemSpacesPlanAllowsIt()
        {
            Request("pid=Ecommerce&ctl=transactions&UserID=7");
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":7,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";
            _server.Answers["/esPackages/GetPackage"] = "{\"PackageId\":1,\"PlanId\":5}";
            _server.Answers["/esPackages/GetHostingPlanContext"] = "{\"QuotasArray\":[{\"QuotaName\":\"Ec.SubscriptionsCreditLimitEnable\",\"QuotaAllocatedValue\":1}]}";

            Assert.Equal(new[] { "subscriptions", "payment_profiles", "transactions", "credit_limit" }, new EcommerceTabs().Load());
            Assert.Contains("\"packageId\":1", _server.Bodies[_server.Paths.IndexOf("/esPackages/GetPackage")]);
            Assert.Contains("\"planId\":5", _server.Bodies[_server.Paths.IndexOf("/esPackages/GetHostingPlanContext")]);

            _server.Answers["/esPackages/GetHostingPlanContext"] = "{\"QuotasArray\":[{\"QuotaName\":\"Ec.SubscriptionsCreditLimitEnable\",\"QuotaAllocatedValue\":0}]}";
            Assert.Equal(new[] { "subscriptions", "payment_profiles", "transactions" }, new EcommerceTabs().Load());
        }

        [Fact]
        public void UpdateNoticeOffersTheUpdateToAnAdministratorOnlyWhenTheServersLatestVersionIsNewerThanTheRunningOne()
        {
            Request("pid=Home");
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("update-notice",
                new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("ann"), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":1,\"Username\":\"ann\",\"RoleId\":1,\"Role\":1,\"StatusId\":1}";

            TalleRex.Portal.NotificationSystem.Notifications.UpdateNotification.LastVersion = "999.0";
            var notice = new TalleRex.Portal.NotificationSystem.Notifications.UpdateNotification().Get();
            Assert.Equal(TalleRex.Portal.NotificationSystem.NotificationType.Info, notice.Type);
            Assert.Contains("pid=UpdateDashboard", notice.Url);

            // The same version as the one running: nothing to offer.
            TalleRex.Portal.NotificationSystem.Notifications.UpdateNotification.LastVersion = TalleRex.Core.Server.Version.ToString();
            Assert.Null(new TalleRex.Portal.NotificationSystem.Notifications.UpdateNotification().Get());
        }

        private class AuditLogCleanup : CleanAuditLog
        {
            public AuditLogCleanup() { txtNumberOfDays = new TextBox(); }
            public TextBox Days => txtNumberOfDays;
        }

        [Fact]
        public void ScheduleTaskEditorShowsTheStoredValueElseTheDefaultAndHandsBackWhatIsTyped()
        {
            var editor = new AuditLogCleanup();

            editor.SetParameters(new[] { new ScheduleTaskParameterInfo { ParameterId = CleanAuditLog.NumberOfDaysParam, DefaultValue = "30" } });
            Assert.Equal("30", editor.Days.Text);

            editor.SetParameters(new[] { new ScheduleTaskParameterInfo { ParameterId = CleanAuditLog.NumberOfDaysParam, DefaultValue = "30", ParameterValue = "7" } });
            Assert.Equal("7", editor.Days.Text);

            editor.Days.Text = "90";
            var saved = Assert.Single(editor.GetParameters());
            Assert.Equal(CleanAuditLog.NumberOfDaysParam, saved.ParameterId);
            Assert.Equal("90", saved.ParameterValue);
        }

        private class OverageReportEditor : CloudFoldersOverageReport
        {
            public OverageReportEditor(bool postBack)
            {
                txtEmail = new TextBox();
                txtOrganizationId = new TextBox();
                chkIncludeSharedFolders = new TalleRex.Portal.SkinControls.SimpleCheckBox();
                chkIncludePersonalFolders = new TalleRex.Portal.SkinControls.SimpleCheckBox();
                // A page outside a hosted application, made without its constructor; Mono's Page keeps IsPostBack in
                // this field.
                Page = (System.Web.UI.Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(System.Web.UI.Page));
                typeof(System.Web.UI.Page).GetField("isPostBack", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Page, postBack);
            }

            public TextBox Organization => txtOrganizationId;
            public void Load() => Page_Load(this, EventArgs.Empty);
        }

        [Fact]
        public void ScheduleTaskEditorSavesTheOrganizationTypedBeforeThePostBackThatSavesIt()
        {
            var editor = new OverageReportEditor(true);
            editor.Organization.Text = "org1";

            editor.Load();

            Assert.Equal("org1", editor.GetParameters().Single(p => p.ParameterId == "ORGANIZATION_ID").ParameterValue);
        }
    }

    /// <summary>
    /// A stand-in for the enterprise server on 127.0.0.1: answers POST /esX/Method with the JSON set in Answers
    /// (an empty 204 otherwise) and records the paths and bodies it was sent.
    /// </summary>
    internal sealed class EnterpriseServerStandIn : IDisposable
    {
        private readonly HttpStandIn _http;

        public EnterpriseServerStandIn()
        {
            _http = new HttpStandIn(r => Answers.TryGetValue(r.Path, out var answer) ? (answer == null ? 204 : 200, answer) : (404, (string)null));
        }

        public string Url => _http.Url;
        public Dictionary<string, string> Answers { get; } = new Dictionary<string, string>();
        public List<string> Paths => _http.Requests.Select(r => r.Path).ToList();
        public List<string> Bodies => _http.Requests.Select(r => r.Body).ToList();

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
