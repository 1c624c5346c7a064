/*
 * Tells peer users that it is time to change their password, based on a per-user day threshold.
 * Get returns a result cached through CacheHelper. GetInternal skips users who are not peers and
 * users whose "PasswordNeverExpires" setting is on. It then compares the last password change plus
 * the threshold with the current time. The threshold is fetched once per session and kept in
 * session state until ClearDaysAfterWhichNotify removes it.
 */
using System;
using System.Web;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.NotificationSystem.Notifications
{
    public class PasswordExpiredNotification : INotification
    {
        private const string CacheData = "PasswordExpiredNotification.Get";

        private static string PEER_EXPIRED_DAYS = "DaysAfterWhichNotify";

        public NotificationResult Get()
        {
            if (!HttpContext.Current.User.Identity.IsAuthenticated)
                return null;

            // Wrapping the result in a Tuple lets a null result be cached like any other value.
            return CacheHelper.Get(CacheData, () => Tuple.Create(GetInternal()))?.Item1;
        }

        public static void ClearCache()
        {
            CacheHelper.Clear(CacheData);
        }

        NotificationResult GetInternal()
        {
            if (!PanelSecurity.LoggedUser.IsPeer)
                return null;

            var settings = ES.Services.Users.GetUserSettings(PanelSecurity.LoggedUser.UserId, "PasswordNeverExpires");

            // The flag is read only when a settings array came back; without one, the check falls
            // through to the date test.
            if (settings?.SettingsArray != null && settings.GetBool("PasswordNeverExpires"))
                return null;

            try
            {
                // A negative threshold turns the notice off.
                if (DaysAfterWhichNotify >= 0)
                {
                    // For example, with a threshold of 20 days and a password changed 30 days ago,
                    // the change date plus 20 days is already past, so the notice appears. If
                    // PasswordChanged has no value, .Value throws and the catch returns null.
                    if (PanelSecurity.LoggedUser.PasswordChanged.Value.AddDays(DaysAfterWhichNotify) < DateTime.Now)
                        return NotificationResult.Info("ExpiredPasswordNotification", LoggedUserUrl);
                }
            }
            catch (Exception)
            { }

            return null;
        }

        private string LoggedUserUrl
        {
            get { return PortalUtils.NavigatePageURL("LoggedUserDetails").Replace("~", ""); }
        }

        private static int DaysAfterWhichNotify
        {
            get
            {
                // The threshold is fetched on first use and stored in the session; later reads
                // convert the stored value.
                if (null == HttpContext.Current.Session[PEER_EXPIRED_DAYS])
                    HttpContext.Current.Session[PEER_EXPIRED_DAYS] = ES.Services.Users.GetDaysAfterWhichNotify(PanelSecurity.LoggedUser.Id);
                return System.Convert.ToInt32(HttpContext.Current.Session[PEER_EXPIRED_DAYS]);
            }
        }

        /// <summary>
        /// Removing the session value forces the next read to fetch the threshold again.
        /// </summary>
        public static void ClearDaysAfterWhichNotify()
        {
            HttpContext.Current.Session[PEER_EXPIRED_DAYS] = null;
        }
    }
}
