using System;
using System.Data;
using System.Web;
using System.Web.Caching;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal
{
    /// <summary>
    /// Accounts and their settings as the pages read them: kept for a short while in the application cache
    /// (many controls of one page ask for the same account), and the rows-per-page choice of the signed-in user
    /// (a cookie; 10 where none is set). An instance is the paging source of the user, peer and peer-role grids.
    /// </summary>
    public partial class UsersHelper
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
        /// <summary>The peers of the selected user (the first table of the server's answer).</summary>
        public DataSet GetUserPeers()
        {
            return ES.Services.Users.GetRawUserPeers(PanelSecurity.SelectedUserId);
        }

        public PeerRole[] GetPeerRoles()
        {
            return ES.Services.Users.GetPeerRoles(PanelSecurity.SelectedUserId);
        }

        /// <summary>The rows of one page of the user's customers (the second table of the server's answer).</summary>
        public DataTable GetUsersPaged(int maximumRows, int startRowIndex, string sortColumn, int userId, string filterColumn,
            string filterValue, int statusId, int roleId)
        {
            return ES.Services.Users.GetUsersPaged(userId, filterColumn, filterValue, statusId, roleId, sortColumn, startRowIndex, maximumRows).Tables[1];
        }

        /// <summary>The number of customers that the same filter finds (the first table's one value).</summary>
        public int GetUsersPagedCount(int userId, string filterColumn, string filterValue, int statusId, int roleId)
        {
            return (int)ES.Services.Users.GetUsersPaged(userId, filterColumn, filterValue, statusId, roleId, null, 0, 0).Tables[0].Rows[0][0];
        }
    }
}
