using System;
using System.IO;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Common.WebPortal;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.NetIdentity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The sign-in steps' gates: the captcha the restore-code and two-factor screens ask for once the server's
    /// attempt limit is passed, whether the account screens offer the Microsoft sign-in, the second factor's code a
    /// resend makes and a verify checks, and the name the restore link hands to the restore-type step.
    /// </summary>
    [Collection("HttpContext")]
    public class SignInStepsJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public SignInStepsJobTests()
        {
            File.WriteAllText(_settings, File.ReadAllText(Path.Combine(Data, "SiteSettings.config"))
                .Replace("</SiteSettings>", "  <add key=\"EnterpriseServerUrl\" value=\"" + _server.Url + "\" />\n</SiteSettings>"));
            PortalConfiguration.Load(_settings, Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        public void Dispose()
        {
            _server.Dispose();
            PortalConfiguration.Load(Path.Combine(Data, "SiteSettings.config"), Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
            File.Delete(_settings);
            HttpContext.Current = null;
        }

        [Fact]
        public void CaptchaIsAskedOnlyAfterTheServersAttemptLimitIsPassed()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Login", "pid=Login"), new HttpResponse(new StringWriter()));
            _server.Answers["/esAuth/GetRecaptchaSettings"] = "{\"Enable\":true,\"PublicKey\":\"pk\",\"AttempsCount\":2,\"RememberMinutes\":5}";

            var attempts = new AttemptsCounter("Restore" + Guid.NewGuid(), ES.Services.Authentication.GetRecaptchaSettings());
            attempts.AddOne("ann");
            attempts.AddOne("ANN");
            Assert.False(attempts.IsEnded);
            attempts.AddOne("bob");

            Assert.True(attempts.IsEnded);
            Assert.Equal(new[] { "ann", "bob" }, attempts.LastUsernames.ToArray());
        }

        private class Captcha : TalleRex.Portal.Recaptcha
        {
            public Captcha()
            {
                MessageBox = new TalleRex.Portal.UserControls.SimpleMessageBox();
            }
        }

        [Fact]
        public void CaptchaIsNotPassedWhenItsSettingsCannotBeRead()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Login&ctl=restore_password_code", "pid=Login&ctl=restore_password_code"), new HttpResponse(new StringWriter()));
            // The stand-in has no answer for /esAuth/GetRecaptchaSettings, so the settings cannot be read.

            var result = new Captcha().Result();

            Assert.Equal(new[] { "/esAuth/GetRecaptchaSettings" }, _server.Paths.ToArray());
            Assert.NotEqual(TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha.RecaptchaVerificationResult.Success, result);
        }

        [Fact]
        public void ResentCodeIsSixDigitsKeptByTheServerAndSentAsKept()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=TwoFactorLogin", "pid=TwoFactorLogin"), new HttpResponse(new StringWriter()));
            _server.Answers["/esAuth/SetTwoFactorToken"] = null;
            _server.Answers["/esAuth/SendPeerTwoFactorCodeEmail"] = null;
            var user = new UserInfo { UserId = 40, Username = "ann", Email = "ann@contoso.test", TwoFactorProvider = "EmailCode" };
            var manager = new UserManagerCynedex(new UserStoreCynedex()) { CurrentUser = user, CurrentPassword = "secret" };

            // As TwoFactorAuthManager.SendTwoFactorToken does for the user's provider.
            string token = manager.GenerateTwoFactorTokenAsync(user.Id, "EmailCode").Result;
            manager.NotifyTwoFactorTokenAsync(user.Id, "EmailCode", token).Wait();

            Assert.Matches("^[1-9][0-9]{5}$", token);
            Assert.Equal(new[] { "/esAuth/SetTwoFactorToken", "/esAuth/SendPeerTwoFactorCodeEmail" }, _server.Paths.ToArray());
            var kept = JObject.Parse(_server.Bodies[0]);
            var sent = JObject.Parse(_server.Bodies[1]);
            Assert.Equal(new[] { "ann", "secret", token }, new[] { (string)kept["username"], (string)kept["password"], (string)kept["twoFactorToken"] });
            Assert.Equal(new[] { "ann", "secret", token }, new[] { (string)sent["username"], (string)sent["password"], (string)sent["code"] });
        }

        [Fact]
        public void RightTwoFactorCodeIsCheckedWithThePendingSignInsPasswordAndSignsIn()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Login&ctl=two_factor", "pid=Login&ctl=two_factor"), new HttpResponse(new StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("two-factor",
                new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), new string[0]);
            _server.Answers["/esUsers/GetUserByUsername"] = "{\"UserId\":40,\"Username\":\"ann\",\"Email\":\"ann@contoso.test\",\"TwoFactorProvider\":\"EmailCode\",\"RoleId\":3,\"Role\":3,\"StatusId\":1}";
            _server.Answers["/esAuth/Login"] = "{\"Result\":0}";
            // The first step's cookie, as AuthenticateUser issues it when the server asks for a second factor.
            new TalleRex.WebPortal.Code.NetIdentity.TwoFactor.TwoFactorAuthManager().IssueTwoFactorAuthToken("secret", "hash", false, false,
                new UserInfo { UserId = 40, Username = "ann" });

            int result = PortalUtils.TwoFactorSignIn("123456", "10.0.0.5");

            Assert.Equal(0, result);
            var login = JObject.Parse(_server.Bodies[_server.Paths.IndexOf("/esAuth/Login")]);
            Assert.Equal(new[] { "ann", "secret", "123456" }, new[] { (string)login["Login"], (string)login["Password"], (string)login["TwoFactorCode"] });
            Assert.Equal("ann", HttpContext.Current.User.Identity.Name);
        }

        [Fact]
        public void SignInCookiesHoldNoPasswordWhileLaterCallsStillSignWithIt()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Login", "pid=Login"), new HttpResponse(new StringWriter()));
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("sign-in",
                new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), new string[0]);
            Func<string, string[]> cookieValues = name => Microsoft.Owin.Security.CookieAuthenticationManager.Unprotect(HttpContext.Current.Response.Cookies[".AspNet." + name].Value)
                .Identity.Claims.Select(c => c.Value).ToArray();

            new TalleRex.WebPortal.Code.NetIdentity.TwoFactor.TwoFactorAuthManager().IssueTwoFactorAuthToken("secret", "hash", false, false, new UserInfo { UserId = 40, Username = "ann" });
            Assert.DoesNotContain("secret", cookieValues("TwoFactorCookie"));
            Assert.Equal("secret", new TalleRex.WebPortal.Code.NetIdentity.TwoFactor.TwoFactorAuthManager().GetPassword());

            new AuthManager().IssueAuthToken("secret", "hash", true, false, new UserInfo { UserId = 40, Username = "ann" });
            Assert.DoesNotContain("secret", cookieValues("ApplicationCookie"));
            var users = new TalleRex.EnterpriseServer.Client.esUsers();
            PortalUtils.ConfigureEnterpriseServerProxy(users);
            Assert.Equal(new[] { "ann", "secret" }, new[] { users.Username, users.Password });
        }

        private class SignInForm : Login
        {
            public SignInForm(string username)
            {
                txtUsername = new System.Web.UI.WebControls.TextBox { Text = username };
                Page = PageOfThisRequest();
            }

            public void ForgotPassword() => lnkForgotPassword_Click(this, EventArgs.Empty);
        }

        /// <summary>A page outside a hosted application (its constructor reads the site's configuration), on this request.</summary>
        private static System.Web.UI.Page PageOfThisRequest()
        {
            var page = (System.Web.UI.Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(System.Web.UI.Page));
            foreach (var field in typeof(System.Web.UI.Page).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(HttpRequest)) field.SetValue(page, HttpContext.Current.Request);
                if (field.FieldType == typeof(HttpResponse)) field.SetValue(page, HttpContext.Current.Response);
            }
            return page;
        }

        private class RestoreTypeStep : LoginRestorePasswordType
        {
            public RestoreTypeStep()
            {
                radSms = new System.Web.UI.WebControls.RadioButton();
                radEmail = new System.Web.UI.WebControls.RadioButton();
                btnSend = new System.Web.UI.WebControls.Button();
                Page = PageOfThisRequest();
            }

            public void Open() => Page_Load(this, EventArgs.Empty);
        }

        [Fact]
        public void RestoreTypeStepAsksForTheNameTypedInTheSignInForm()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Login", "pid=Login"), new HttpResponse(new StringWriter()));
            new SignInForm(" ann ").ForgotPassword();
            var next = new Uri(new Uri("http://localhost/"), HttpContext.Current.Response.RedirectLocation);
            Assert.Contains("ctl=restore_password_type", next.Query);

            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", next.GetLeftPart(UriPartial.Path), next.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            _server.Answers["/esAuth/GetUserIdByUsername"] = "0";
            new RestoreTypeStep().Open();

            Assert.Equal(new[] { "/esAuth/GetUserIdByUsername" }, _server.Paths.ToArray());
            Assert.Equal("ann", (string)JObject.Parse(_server.Bodies[0])["username"]);
        }

        [Fact]
        public void MicrosoftSignInIsOfferedOnlyOnceTheDestinationsSettingsHoldTheApp()
        {
            var app = new UserSettings();
            app["MsClientId"] = "client"; app["MsClientSecret"] = "secret"; app["MsRedirectUrl"] = "https://portal/ExternalLogin.ashx";

            ExternalLoginAuthManager.ConfigureExternalLoginSettings(ExternalLoginDest.WebDav, new UserSettings());
            Assert.False(ExternalLoginAuthManager.ExternalLoginEnabled(ExternalLoginType.Microsoft, ExternalLoginDest.WebDav));

            ExternalLoginAuthManager.ConfigureExternalLoginSettings(ExternalLoginDest.WebDav, app);
            ExternalLoginAuthManager.ConfigureExternalLoginSettingsIfNecessary(ExternalLoginDest.WebDav, () => throw new InvalidOperationException("read again"));
            Assert.True(ExternalLoginAuthManager.ExternalLoginEnabled(ExternalLoginType.Microsoft, ExternalLoginDest.WebDav));
        }
    }
}
