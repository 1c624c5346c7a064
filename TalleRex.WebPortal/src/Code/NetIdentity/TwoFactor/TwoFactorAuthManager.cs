/*
 * Runs the second step of a password-then-code login. A temporary "TwoFactorCookie" identity
 * replaces the application cookie and carries the password, hash and login flags. A code is then
 * sent and later checked through the user's first valid provider. Each method sets the shared
 * _userManager.CurrentUser, and some set CurrentPassword, before calling the manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using TalleRex.EnterpriseServer;
using Microsoft.AspNet.Identity;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;

namespace TalleRex.WebPortal.Code.NetIdentity.TwoFactor
{
    public class TwoFactorAuthManager : AuthManager
    {
        public void IssueTwoFactorAuthToken(string password, string passwordHash, bool rememberLogin, bool isExpired, UserInfo user)
        {
            System.Web.HttpContext.Current.Session["RunSession"] = "1";

            // Drops the full application sign-in so that only the temporary two-factor identity is
            // active until the code is verified.
            _authenticationManager.SignOut(DefaultAuthenticationTypes.ApplicationCookie);
            _userManager.CurrentUser = user;
            ClaimsIdentity identity = _userManager.CreateIdentity(user, "TwoFactorCookie");

            // Login details travel as claims so the later verification step can restore them
            // without asking for the password again.
            identity.AddClaim(new Claim("PasswordKey", KeepPassword(password)));
            identity.AddClaim(new Claim("PasswordHash", passwordHash));
            identity.AddClaim(new Claim("IsPersistent", rememberLogin ? "1" : "0"));
            identity.AddClaim(new Claim("IsExpired", isExpired ? "1" : "0"));

            _authenticationManager.SignIn(identity);
        }

        public bool IsTwoFactor(UserInfo user)
        {
            _userManager.CurrentUser = user;
            // Both checks must pass: the flag alone is not enough when no provider is currently
            // valid for the user.
            return _userManager.GetTwoFactorEnabledAsync(user.UserId).Result && GetCurrentTwoFactorProvider(user) != null;
        }

        public void SendTwoFactorToken(UserInfo user, string password)
        {
            string provider = GetCurrentTwoFactorProvider(user);
            _userManager.CurrentUser = user;
            _userManager.CurrentPassword = password;

            string token = _userManager.GenerateTwoFactorTokenAsync(user.Id, provider).Result;
            _userManager.NotifyTwoFactorTokenAsync(user.Id, provider, token);
        }

        public string GetCurrentTwoFactorProvider(UserInfo user)
        {
            _userManager.CurrentUser = user;
            // Yields null when there are no valid providers, which IsTwoFactor treats as not
            // two-factor.
            return _userManager.GetValidTwoFactorProviders(user.Id).FirstOrDefault();
        }

        public IDictionary<string, IUserTokenProvider<UserInfo, int>> GetAllTwoFactorProviders()
        {
            return _userManager.TwoFactorProviders;
        }

        public bool VerifyCode(string twoFactorToken, UserInfo user)
        {
            _userManager.CurrentUser = user;
            _userManager.CurrentPassword = GetPassword();
            // Picks the provider the same way SendTwoFactorToken does, so the code is checked by
            // the provider that generated it.
            return _userManager.VerifyTwoFactorTokenAsync(user.UserId, GetCurrentTwoFactorProvider(user), twoFactorToken).Result;
        }

        public bool IsTwoFactorExpired()
        {
            // True when the manager is null or no "TwoFactorCookie" ticket authenticates.
            return _authenticationManager?.AuthenticateAsync("TwoFactorCookie")?.Result == null;
        }

        /// <summary>The name a two-factor provider goes by (its ProviderName; the create-user form compares the chosen one with it).</summary>
        public static string GetDefaultProviderName<T>() where T : ICynedexTokenProvider, new()
        {
            // Builds a throwaway instance only to read its name.
            return new T().ProviderName;
        }
    }
}
