/*
 * Shows administrators a one-time error notice holding the stored migration errors, linked to the
 * audit log page. Get skips anonymous users and caches the result wrapped in a Tuple, so a null
 * result is stored as well. ClearCache removes that entry, so the next Get reads the settings
 * again.
 */
using System;
using System.Web;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.NotificationSystem.Notifications
{
    public class MigrationNotification : INotification
    {
        private const string CacheData = "MigrationNotification.Get";

        public NotificationResult Get()
        {
            if (!HttpContext.Current.User.Identity.IsAuthenticated)
                return null;

            return CacheHelper.Get(CacheData, () => Tuple.Create(GetInternal()))?.Item1;
        }

        public static void ClearCache()
        {
            try
            {
                // Only administrators clear the entry, and any exception, including one from
                // reading the effective user, is swallowed so the caller keeps working.
                if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                    return;

                CacheHelper.Clear(CacheData);
            }
            catch { }
        }

        private NotificationResult GetInternal()
        {
            if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                return null;

            // Migration errors are read from the settings of user 1.
            var settings = ES.Services.Users.GetUserSettings(1, "MigrationErrors");
            var migrationErrors = settings["MigrationErrors"];

            if (string.IsNullOrEmpty(migrationErrors))
                return null;

            try
            {
                // The errors are cleared before they are returned, so they are shown once; if the
                // update fails, a warning is shown instead and the errors stay stored.
                settings["MigrationErrors"] = null;
                ES.Services.Users.UpdateUserSettings(settings);

                // The error text is passed as a format argument, so the localized text needs a
                // matching placeholder.
                return NotificationResult.Error("MigrationErrorsNotification", UpdateUrl, migrationErrors);
            }
            catch (Exception)
            {
                return NotificationResult.Warning("CouldNotGetMigrationErrorsNotification", UpdateUrl);
            }
        }

        string UpdateUrl
        {
            get { return PortalUtils.NavigatePageURL("AuditLog").Replace("~", ""); }
        }
    }
}
