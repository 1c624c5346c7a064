/*
 * Signs users in and out through OWIN cookie authentication and reads back values kept as claims
 * on the signed-in identity. IssueAuthToken drops any two-factor cookie, builds an
 * application-cookie identity and adds claims for a password key, the password hash, and
 * persistence and expiry flags. The password itself stays in the server cache under that random
 * key, and SignOut removes that entry. The getters read claims from the authenticated user or,
 * before full sign-in, from the two-factor cookie, and return empty text or false when a claim is
 * absent.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web;
using System.Web.Caching;
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
using Microsoft.Owin.Security;

namespace TalleRex.WebPortal.Code.NetIdentity
{
    public class AuthManager
    {
        protected readonly UserManagerCynedex _userManager;
        protected readonly IAuthenticationManager _authenticationManager;

        /// <summary>
        /// Needs a live request with an OWIN context, since both fields come from
        /// HttpContext.Current.
        /// </summary>
        public AuthManager()
        {
            _userManager = new UserManagerCynedex(new UserStoreCynedex());
            _authenticationManager = HttpContext.Current.GetOwinContext().Authentication;
        }

        public void IssueAuthToken(string password, string passwordHash, bool rememberLogin, bool isExpired, UserInfo user)
        {
            HttpContext.Current.Session["RunSession"] = "1";

            // Clears the two-factor cookie so only the application cookie identifies the user from
            // here on.
            _authenticationManager.SignOut("TwoFactorCookie");
            _userManager.CurrentUser = user;

            var identity = _userManager.CreateIdentity(user, "ApplicationCookie");
            // The cookie carries only the random key returned by KeepPassword, not the password.
            identity.AddClaim(new Claim("PasswordKey", KeepPassword(password)));
            identity.AddClaim(new Claim("PasswordHash", passwordHash));
            identity.AddClaim(new Claim("IsPersistent", rememberLogin ? "1" : "0"));
            identity.AddClaim(new Claim("IsExpired", isExpired ? "1" : "0"));

            var authProperties = new AuthenticationProperties
            {
                IsPersistent = rememberLogin
            };

            _authenticationManager.SignIn(authProperties, identity);
        }

        public void SignOut()
        {
            // Runs before signing out because GetClaimValue reads the key from the still-current
            // identity.
            HttpRuntime.Cache.Remove("Password." + GetClaimValue("PasswordKey"));
            _authenticationManager.SignOut();
        }

        public bool IsAuthenticated()
        {
            return HttpContext.Current.User.Identity.IsAuthenticated;
        }

        public string GetUserName()
        {
            return GetClaimValue(ClaimTypes.Name);
        }

        public string GetPassword()
        {
            // Gives empty text when the cache entry has expired or was removed.
            return GetPassword(GetClaimValue("PasswordKey")) ?? "";
        }

        /// <summary>The password of the sign-in whose cookie holds this key (null where none is kept under it).</summary>
        public static string GetPassword(string passwordKey)
        {
            return HttpRuntime.Cache["Password." + passwordKey] as string;
        }

        /// <summary>
        /// Keeps the password on the server until 14 days (as long as a sign-in cookie lasts) after it was last read, under
        /// a random key that the cookie holds in its place.
        /// </summary>
        protected static string KeepPassword(string password)
        {
            byte[] key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            // 32 random bytes become URL-safe Base64 text that fits in a claim value.
            string passwordKey = HttpServerUtility.UrlTokenEncode(key);
            // NotRemovable keeps the entry from being evicted under memory pressure, so it only
            // goes by sliding expiry or explicit removal.
            HttpRuntime.Cache.Insert("Password." + passwordKey, password, null, Cache.NoAbsoluteExpiration, TimeSpan.FromDays(14), CacheItemPriority.NotRemovable, null);
            return passwordKey;
        }

        public string GetPasswordHash()
        {
            return GetClaimValue("PasswordHash");
        }

        public bool GetIsPersistent()
        {
            // Any other value, including empty text for a missing claim, reads as false.
            return GetClaimValue("IsPersistent") == "1";
        }

        public bool GetIsExpired()
        {
            return GetClaimValue("IsExpired") == "1";
        }

        private string GetClaimValue(string type)
        {
            // Before full sign-in, such as between the password and two-factor steps, claims come
            // from the two-factor cookie, read synchronously through Result.
            var claims = IsAuthenticated() ? ((ClaimsPrincipal) HttpContext.Current.User)?.Claims.ToList() : _authenticationManager.AuthenticateAsync("TwoFactorCookie").Result?.Identity?.Claims?.ToList();

            // Takes the first claim of the type, or empty text when there is none.
            return (claims?.FirstOrDefault(c => c.Type == type))?.Value ?? "";
        }
    }
}
