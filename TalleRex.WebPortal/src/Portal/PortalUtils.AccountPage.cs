namespace TalleRex.Portal
{
    public static partial class PortalUtils
    {
        /// <summary>The home page of the signed-in account (its details and spaces).</summary>
        public static string GetLoggedUserAccountPageUrl()
        {
            var user = GetCurrentUser();
            return GetUserHomePageUrl(user != null ? user.UserId : 0);
        }
    }
}
