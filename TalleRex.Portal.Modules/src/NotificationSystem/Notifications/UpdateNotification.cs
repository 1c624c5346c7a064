/*
 * Tells administrators that a newer version is available by comparing the running version with the
 * latest version number. LastVersion reads that number from the cache. On a miss it starts a
 * background fetch and returns null, so Get shows nothing until a later call finds the value. The
 * setter stores a version directly and clears the cached notice so it is computed again.
 */
using System.Threading.Tasks;
using System.Web;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.NotificationSystem.Notifications
{
    public class UpdateNotification : INotification
    {
        const string LastVersionKey = "UpdateNotification.LastVersion";
        private const string CacheData = "UpdateNotification.Get";

        public NotificationResult Get()
        {
            if (!HttpContext.Current.User.Identity.IsAuthenticated)
                return null;

            // While the latest version is not yet cached, no result is computed or cached, so a
            // later request can still produce one.
            if (LastVersion == null)
                return null;

            // The Tuple lets a null result, meaning no update, be cached like any other value.
            return CacheHelper.Get(CacheData, () => System.Tuple.Create(GetInternal()))?.Item1;
        }

        public static void ClearCache()
        {
            CacheHelper.Clear(CacheData);
        }

        NotificationResult GetInternal()
        {
            if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                return null;

            try
            {
                var currentVersion = TalleRex.Core.Runtime.OS.Setup.CurrentVersion.Version;
                var updatedVersion = new System.Version(LastVersion);

                // For example, a running version of 1.2 compared with 1.3 gives a negative result
                // and an Info notice; equal or newer versions give null.
                if (currentVersion.CompareTo(updatedVersion) < 0)
                    return NotificationResult.Info("Info.UPDATE_NEW_VERSION", UpdateUrl);
            }
            catch (System.Exception)
            {
                // Any failure, such as a version string that cannot be parsed, becomes a warning
                // instead of an exception.
                return NotificationResult.Warning("UpdateCouldNotGetVersion", UpdateUrl);
            }

            return null;
        }

        private string UpdateUrl
        {
            get { return PortalUtils.NavigatePageURL("UpdateDashboard").Replace("~", ""); }
        }

        public static string LastVersion
        {
            get
            {
                var version = CacheHelper.Get<string>(LastVersionKey, null);
                if (version != null)
                    return version;

                // The session id and service proxy are captured before the task starts, because
                // the task runs outside the request. The cache write inside it names the session
                // explicitly.
                string sessionId = HttpContext.Current.Session.SessionID;
                var esSystem = ES.Services.System;
                Task.Factory.StartNew(() => 
                {
                    try
                    {
                        CacheHelper.Set(sessionId, LastVersionKey, esSystem.GetLatestVersionNumber());
                    }
                    catch
                    {
                        // If the fetch fails, the running version is cached instead, so the
                        // comparison finds no newer version and stops trying to fetch.
                        CacheHelper.Set(sessionId, LastVersionKey, TalleRex.Core.Runtime.OS.Setup.CurrentVersion.Version.ToString());
                    }
                });
                return null;
            }
            set
            {
                CacheHelper.Set(LastVersionKey, value);
                // Clearing the cached notice makes the next Get compare against the new value.
                ClearCache();
            }
        }
    }
}
