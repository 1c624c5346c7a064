using System;
using System.Web;
using System.Web.Caching;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal
{
    /// <summary>
    /// Accounts and their settings as the pages read them: kept for a short while in the application cache
    /// (many controls of one page ask for the same account), and the rows-per-page choice of the signed-in user
    /// (a cookie; 10 where none is set).
    /// </summary>
    public static class UsersHelper
    {
        public const int DefaultItemsPerPage = 10;
        public const string ItemsPerPageCookie = "TalleRexItemsPerPage";
        private static readonly TimeSpan CacheTime = TimeSpan.FromMinutes(1);

        public static int GetDisplayItemsPerPage()
        {
            var cookie = HttpContext.Current?.Request.Cookies[ItemsPerPageCookie];
            var value = Utils.ParseInt(cookie?.Value, DefaultItemsPerPage);
            return value > 0 ? value : DefaultItemsPerPage;
        }

        public static void SetDisplayItemsPerPage(int itemsPerPage)
        {
            var response = HttpContext.Current?.Response;
            if (response == null) return;
            response.Cookies.Add(new HttpCookie(ItemsPerPageCookie, itemsPerPage.ToString()) { Expires = DateTime.Now.AddYears(1), HttpOnly = true });
        }

        /// <summary>The account; fromCache false always asks the enterprise server (and refreshes the cache).</summary>
        public static UserInfo GetUser(int userId, bool fromCache)
        {
            var key = CacheKey("User", userId, null);
            var cache = HttpRuntime.Cache;
            var user = fromCache ? cache[key] as UserInfo : null;
            if (user == null)
            {
                user = ES.Services.Users.GetUserById(userId);
                if (user != null) cache.Insert(key, user, null, DateTime.UtcNow.Add(CacheTime), Cache.NoSlidingExpiration);
            }
            return user;
        }

        public static UserInfo GetCachedUserById(int userId) => GetUser(userId, true);

        public static UserSettings GetCachedUserSettings(int userId, string settingsName)
        {
            var key = CacheKey("UserSettings", userId, settingsName);
            var settings = HttpRuntime.Cache[key] as UserSettings;
            if (settings == null)
            {
                settings = ES.Services.Users.GetUserSettings(userId, settingsName);
                if (settings != null) HttpRuntime.Cache.Insert(key, settings, null, DateTime.UtcNow.Add(CacheTime), Cache.NoSlidingExpiration);
            }
            return settings;
        }

        /// <summary>Cached values are kept per signed-in user: what an account may see differs.</summary>
        private static string CacheKey(string kind, int id, string name)
        {
            return "TalleRex.Portal." + kind + ":" + PanelSecurity.LoggedUserId + ":" + id + ":" + name;
        }
    }
}
