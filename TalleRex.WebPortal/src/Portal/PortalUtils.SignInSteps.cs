using System.Web;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;
using TalleRex.WebPortal.Code.NetIdentity;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.Portal
{
    // The sign-in and account steps the portal's screens call through PortalUtils: sign-out, deleting an
    // account, and the second step of a two-factor sign-in, over the two-factor cookie AuthenticateUser issues
    // (result 102: user name and flags in its claims, the password kept on the server under the key it holds).
    public static partial class PortalUtils
    {
        /// <summary>Ends the sign-in (both cookies).</summary>
        public static void UserSignOut()
        {
            new AuthManager().SignOut();
        }

        /// <summary>
        /// Deletes an account through the enterprise server; a negative result is the failure code. TalleRex.EnterpriseServer's
        /// esUsers/DeleteUser takes no deleteSpaceDirectory: the flag is not sent.
        /// </summary>
        public static int DeleteUserAccount(int userId, bool deleteSpaceDirectory, int[] organizationIdsForLeaveO365Users,
            int[] organizationsIdsForRemovePartnerRelationship)
        {
            var users = new esUsers();
            ConfigureEnterpriseServerProxy(users);
            return users.DeleteUser(userId, organizationIdsForLeaveO365Users, organizationsIdsForRemovePartnerRelationship);
        }

        /// <summary>The provider that sends (or, for an authenticator app, makes) the code of the pending sign-in.</summary>
        public static string GetCurrentTwoFactorProvider()
        {
            var manager = new TwoFactorAuthManager();
            return manager.GetCurrentTwoFactorProvider(GetTwoFactorUser(manager));
        }

        /// <summary>
        /// Checks the code of the pending two-factor sign-in: a wrong or expired code gives
        /// ERROR_USER_WRONG_OR_EXPIRED_CODE; a right one issues the sign-in cookie and gives 0, or 101 when the
        /// password had expired (as AuthenticateUser marked it).
        /// </summary>
        public static int TwoFactorSignIn(string code, string ipAddress)
        {
            var manager = new TwoFactorAuthManager();
            var user = GetTwoFactorUser(manager);
            if (user == null || !manager.VerifyCode(code, user))
                return BusinessErrorCodes.ERROR_USER_WRONG_OR_EXPIRED_CODE;

            bool expired = manager.GetIsExpired();
            new AuthManager().IssueAuthToken(manager.GetPassword(), manager.GetPasswordHash(), manager.GetIsPersistent(), expired, user);
            return expired ? BusinessSuccessCodes.SUCCESS_BUT_PEER_PASSWORD_EXPIRED : 0;
        }

        /// <summary>Sends the pending sign-in's code again; ERROR_USER_NOT_FOUND when no sign-in is pending.</summary>
        public static int ResendCode()
        {
            var manager = new TwoFactorAuthManager();
            var user = GetTwoFactorUser(manager);
            if (user == null)
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
            manager.SendTwoFactorToken(user, manager.GetPassword());
            return 0;
        }

        /// <summary>The account of the two-factor cookie, read with its own credentials; null when none is pending.</summary>
        private static UserInfo GetTwoFactorUser(TwoFactorAuthManager manager)
        {
            string username = manager.GetUserName();
            if (string.IsNullOrEmpty(username))
                return null;
            var users = new esUsers();
            ConfigureEnterpriseServerProxy(users, false);
            users.Username = username;
            users.Password = manager.GetPassword();
            return users.GetUserByUsername(username);
        }

        /// <summary>The page the browser came from (the request's referrer); null when it sent none.</summary>
        public static string GetReferredUrl()
        {
            return HttpContext.Current?.Request.UrlReferrer?.ToString();
        }

        /// <summary>
        /// The public sign-up form's new account, through the open esUsersOpen service (no sign-in): a negative result
        /// is the failure code; sendLetter sends the account letter, approveUrl is the base of the approval link. The
        /// server answers no messages, so log stays as given.
        /// </summary>
        public static int AddSelfCreatedUserAccount(System.Collections.Generic.List<string> log, UserInfo user, bool sendLetter, string approveUrl)
        {
            var users = new esUsersOpen();
            ConfigureEnterpriseServerProxyWithoutAuthData(users);
            return users.AddSelfCreatedUser(user, sendLetter, approveUrl);
        }

        /// <summary>
        /// The languages a user may choose: the one the portal's resources are written in (en-US; no other
        /// language's resources ship).
        /// </summary>
        public static void LoadCultureDropDownList(System.Web.UI.WebControls.ListItemCollection items)
        {
            var culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            items.Add(new System.Web.UI.WebControls.ListItem(culture.NativeName, culture.Name));
        }

        /// <summary>Whether the account screens hide the theme and language choice: SiteSettings "HideThemeAndLocale" = "true".</summary>
        public static bool GetHideThemeAndLocale()
        {
            return string.Equals(TalleRex.WebPortal.PortalConfiguration.SiteSettings["HideThemeAndLocale"], "true", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The language chosen: the "UserCulture" cookie, as sign-in sets it from the preferred locale.</summary>
        public static void SetCurrentLanguage(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
                HttpContext.Current.Response.Cookies.Add(new HttpCookie("UserCulture", culture));
        }

        /// <summary>
        /// Saves the account (esUsers/UpdateUserAsync; withPamGroups as TalleRex.EnterpriseServer takes it); a negative result is the
        /// failure code. refreshCurrentUser drops this request's copy of the signed-in account, so it is read anew.
        /// </summary>
        public static int UpdateUserAccount(UserInfo user, bool withPamGroups, bool refreshCurrentUser)
        {
            var users = new esUsers();
            ConfigureEnterpriseServerProxy(users);
            int result = users.UpdateUserAsync(user, withPamGroups);
            if (result >= 0 && refreshCurrentUser)
                HttpContext.Current?.Items.Remove(CurrentUserItemKey);
            return result;
        }
    }
}
