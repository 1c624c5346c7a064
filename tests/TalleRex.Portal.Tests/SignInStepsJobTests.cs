using System;
using System.IO;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Common.WebPortal;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The sign-in steps' gates: the captcha the restore-code and two-factor screens ask for once the server's
    /// attempt limit is passed, and whether the account screens offer the Microsoft sign-in.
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
