using System.Web;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    public static partial class PortalUtils
    {
        private const string CurrentUserItemKey = "TalleRex.Portal.CurrentUser";

        /// <summary>
        /// The signed-in account as the enterprise server knows it, fetched once a request (by the user name
        /// of the sign-in cookie); null when nobody is signed in. Where the server refuses the cookie's
        /// credentials (401), the cookie is dropped and the request goes on anonymous, so a page that needs a
        /// role sends the visitor to sign in.
        /// </summary>
        public static UserInfo GetCurrentUser()
        {
            var context = HttpContext.Current;
            if (context?.User?.Identity == null || !context.User.Identity.IsAuthenticated)
                return null;
            return GetPerRequest(CurrentUserItemKey, () =>
            {
                var users = new esUsers();
                ConfigureEnterpriseServerProxy(users);
                try
                {
                    return users.GetUserByUsername(context.User.Identity.Name);
                }
                catch (System.Exception ex) when ((ex as TalleRex.Base.BaseProxy.Base.Models.ApiException)?.StatusCode == 401
                    || (ex is System.Net.Http.HttpRequestException && ex.Message.StartsWith("The server returned 401 ")))
                {
                    new TalleRex.WebPortal.Code.NetIdentity.AuthManager().SignOut();
                    context.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), new string[0]);
                    return null;
                }
            });
        }

        /// <summary>
        /// A value kept for the rest of the request under its key (in HttpContext.Items); loaded again while it is
        /// missing or null. Outside a request it is loaded on every call.
        /// </summary>
        public static T GetPerRequest<T>(string key, System.Func<T> load)
        {
            var items = HttpContext.Current?.Items;
            if (items == null)
                return load();
            if (!(items[key] is T value))
                items[key] = value = load();
            return value;
        }

        /// <summary>
        /// Signs in through the enterprise server (esAuth/Login), whose result becomes the login module's code: a
        /// negative one is the failure, handed back with nobody signed in, as is 106 (the first setup, which has no
        /// password yet). Otherwise the account gets the sign-in cookie (102, two factors required: the two-factor
        /// cookie that the code page completes, the code made and sent by the server; 101, password expired: marked
        /// expired) and preferredLocale becomes the "UserCulture" cookie. The result code goes back to the login module.
        /// </summary>
        public static int AuthenticateUser(string username, string password, string ipAddress, bool rememberLogin,
            string preferredLocale, string theme, string inviteCode, UserInfo externalUserInfo)
        {
            var auth = new esAuth();
            ConfigureEnterpriseServerProxy(auth, false);
            int result = LoginResultCode(auth.Login(new AuthLogin { Login = username, Password = password, Ip = ipAddress }).Result);
            if (result < 0 || result == 106)
                return result;

            var users = new esUsers();
            ConfigureEnterpriseServerProxy(users, false);
            users.Username = username;
            users.Password = password;
            var user = users.GetUserByUsername(username);

            if (result == 102)
                new TalleRex.WebPortal.Code.NetIdentity.TwoFactor.TwoFactorAuthManager().IssueTwoFactorAuthToken(password, user.PasswordHash ?? "", rememberLogin, false, user);
            else
                new TalleRex.WebPortal.Code.NetIdentity.AuthManager().IssueAuthToken(password, user.PasswordHash ?? "", rememberLogin, result == 101, user);

            if (!string.IsNullOrEmpty(preferredLocale))
                HttpContext.Current.Response.Cookies.Add(new HttpCookie("UserCulture", preferredLocale));
            return result;
        }

        /// <summary>
        /// The login module's code for a result of esAuth/Login: 0 signed in, 102 two factors required, 101 password
        /// expired, 106 first setup, 107 external sign-in to set up; a locked or inactive account -128, external sign-in
        /// required -109, any other failure (wrong password, captcha, code) -141.
        /// </summary>
        private static int LoginResultCode(AuthResultCode code)
        {
            switch (code)
            {
                case AuthResultCode.Success: return 0;
                case AuthResultCode.TwoFactorRequired: return 102;
                case AuthResultCode.PasswordExpired: return 101;
                case AuthResultCode.FirstInstall: return 106;
                case AuthResultCode.SuccessExternalLoginRequired: return 107;
                case AuthResultCode.AccountIsBlocked: return BusinessErrorCodes.ERROR_USER_LOCKEDOUT;
                case AuthResultCode.ExternalLoginRequire: return BusinessErrorCodes.ERROR_REQUIRE_EXTERNAL_LOGIN;
                default: return BusinessErrorCodes.ERROR_USER_WRONG_PASSWORD;
            }
        }

        /// <summary>Whether the panel still waits for its first setup (asked of the enterprise server for this client address).</summary>
        public static bool IsFirstInstall(string ipAddress)
        {
            var auth = new esAuth();
            ConfigureEnterpriseServerProxy(auth, false);
            return auth.IsFirstInstall(ipAddress);
        }

        /// <summary>The first setup: renames the account and sets its password; a negative result is the failure code.</summary>
        public static int ChangeUserFirstUsernameAndPassword(int userId, string username, string password, string ipAddress)
        {
            var auth = new esAuth();
            ConfigureEnterpriseServerProxy(auth, false);
            return auth.ChangeUserFirstUsernameAndPassword(userId, username, password, ipAddress);
        }

        /// <summary>Whether sign-in asks for a second factor: SiteSettings "TwoFactorAuthentication" = "true".</summary>
        public static bool GetTwoFactorAuthenticationCheckbox()
        {
            return string.Equals(TalleRex.WebPortal.PortalConfiguration.SiteSettings["TwoFactorAuthentication"], "true", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The issuer an authenticator app shows: SiteSettings "TwoFactorAuthenticationName", else "TalleRex".</summary>
        public static string GetTwoFactorAuthenticationName()
        {
            return TalleRex.WebPortal.PortalConfiguration.SiteSettings["TwoFactorAuthenticationName"] ?? "TalleRex";
        }
    }
}
