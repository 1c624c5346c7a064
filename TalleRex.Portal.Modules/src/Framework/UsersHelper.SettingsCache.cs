using System.Web;

namespace TalleRex.Portal
{
    public partial class UsersHelper
    {
        /// <summary>Drops the cached copy of the account's settings, so that the next read asks the enterprise server.</summary>
        public static void InvalidateCachedUserSettings(int userId, string settingsName)
        {
            HttpRuntime.Cache.Remove(CacheKey("UserSettings", userId, settingsName));
        }
    }
}
