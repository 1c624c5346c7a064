using System.Web;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    public static partial class PortalUtils
    {
        private const string CurrentUserItemKey = "TalleRex.Portal.CurrentUser";

        /// <summary>
        /// The signed-in account as the enterprise server knows it, fetched once a request (by the user name
        /// of the sign-in cookie); null when nobody is signed in.
        /// </summary>
        public static UserInfo GetCurrentUser()
        {
            var context = HttpContext.Current;
            if (context?.User?.Identity == null || !context.User.Identity.IsAuthenticated)
                return null;
            var user = context.Items[CurrentUserItemKey] as UserInfo;
            if (user == null)
            {
                var users = new esUsers();
                ConfigureEnterpriseServerProxy(users);
                user = users.GetUserByUsername(context.User.Identity.Name);
                context.Items[CurrentUserItemKey] = user;
            }
            return user;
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
