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
    }
}
