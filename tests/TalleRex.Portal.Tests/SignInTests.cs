using System;
using System.Text;
using OtpNet;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Portal;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.NetIdentity;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>The sign-in's rules: who may open a page, the roles an account's role carries, the authenticator code.</summary>
    [Collection("HttpContext")]
    public class SignInTests
    {
        [Fact]
        public void PageWithRolesIsClosedToAnAnonymousVisitorAndAStarPageIsOpen()
        {
            System.Web.HttpContext.Current = null;

            Assert.False(DefaultPage.IsAccessible(new PortalPage { Name = "Users", Roles = { "Administrator" } }));
            Assert.True(DefaultPage.IsAccessible(new PortalPage { Name = "Login", Roles = { "*" } }));
        }

        [Fact]
        public void ResellerHoldsItsStaffRolesButNoPlatformRole()
        {
            var store = new UserStoreCynedex();
            var reseller = new UserInfo { Role = UserRole.Reseller };

            Assert.Equal(new[] { "Reseller", "ResellerCSR", "ResellerHelpdesk", "User" }, store.GetRolesAsync(reseller).Result);
            Assert.False(store.IsInRoleAsync(reseller, "PlatformCSR").Result);
            Assert.True(store.IsInRoleAsync(new UserInfo { Role = UserRole.Administrator }, "ResellerHelpdesk").Result);
        }

        [Fact]
        public void AuthenticatorCodeOfTheAccountsCreationDateIsAcceptedAndAnotherIsNot()
        {
            var user = new UserInfo { Created = new DateTime(2024, 3, 5), TwoFactorProvider = "GoogleCode" };
            var provider = new GoogleAuthenticatorTokenProvider();
            var code = new Totp(Encoding.ASCII.GetBytes("2024;05:03")).ComputeTotp();
            var wrong = ((int.Parse(code) + 1) % 1000000).ToString("D6");

            Assert.True(provider.ValidateAsync("TwoFactor", code, null, user).Result);
            Assert.False(provider.ValidateAsync("TwoFactor", wrong, null, user).Result);
            Assert.True(provider.IsValidProviderForUserAsync(null, user).Result);
        }

        [Fact]
        public void AccountTheServerRefusesIsSignedOutAndThePageSendsToSignIn()
        {
            using (var server = new HttpStandIn(r => (401, (string)null)))
            {
                var settings = System.IO.Path.GetTempFileName();
                var data = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
                System.IO.File.WriteAllText(settings, System.IO.File.ReadAllText(System.IO.Path.Combine(data, "SiteSettings.config"))
                    .Replace("</SiteSettings>", "  <add key=\"EnterpriseServerUrl\" value=\"" + server.Url + "\" />\n</SiteSettings>"));
                PortalConfiguration.Load(settings, System.IO.Path.Combine(data, "ModulesDefinitions.config"), System.IO.Path.Combine(data, "Pages.config"));
                System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=Home", "pid=Home"), new System.Web.HttpResponse(new System.IO.StringWriter()));
                System.Web.HttpContext.Current.User = new System.Security.Claims.ClaimsPrincipal(new System.Security.Claims.ClaimsIdentity(new[] { new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Name, "admin") }, "ApplicationCookie"));

                var user = PortalUtils.GetCurrentUser();

                Assert.Null(user);
                Assert.False(System.Web.HttpContext.Current.Request.IsAuthenticated);
                Assert.False(DefaultPage.IsAccessible(new PortalPage { Name = "Home", Roles = { "Administrator" } }));
                PortalConfiguration.Load(System.IO.Path.Combine(data, "SiteSettings.config"), System.IO.Path.Combine(data, "ModulesDefinitions.config"), System.IO.Path.Combine(data, "Pages.config"));
                System.IO.File.Delete(settings);
                System.Web.HttpContext.Current = null;
            }
        }
    }
}
