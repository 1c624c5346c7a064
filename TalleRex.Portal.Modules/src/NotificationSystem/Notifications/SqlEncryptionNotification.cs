/*
 * Checks, for administrators, whether stored data has been converted to SQL encryption, and
 * carries out the conversion when a master key exists. Get computes and caches the result. When
 * conversion has not happened yet and the key exists, GetInternal converts and encrypts more
 * fields, returning no notice. Without the key it returns a warning pointing to system settings.
 * HideNotification overwrites the cached entry with null so the warning stops showing.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.NotificationSystem.Notifications
{
    public class SqlEncryptionNotification : INotification
    {
        private const string CacheData = "SqlEncryptionNotification.Get";

        public NotificationResult Get()
        {
            if (!HttpContext.Current.User.Identity.IsAuthenticated)
                return null;

            return CacheHelper.Get(CacheData, () => Tuple.Create(GetInternal()))?.Item1;
        }

        public static void HideNotification()
        {
            try
            {
                if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                    return;

                // The stored value is a bare null, not a Tuple as in Get. Any failure here,
                // including in the role check, is ignored.
                CacheHelper.Set(CacheData, (NotificationResult)null);
            }
            catch { }
        }

        private NotificationResult GetInternal()
        {
            if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                return null;

            try
            {
                var isEncryptionConverted = ES.Services.System.IsSQLEncryptionConverted();

                if (isEncryptionConverted)
                    return null;

                var masterKeyExists = ES.Services.System.MasterKeyExists();

                if (masterKeyExists)
                {
                    // The salting state is read before ConvertEncrypteds runs, and that earlier
                    // answer decides whether the user is signed out.
                    bool allPasswordsSalted = ES.Services.System.AreAllPasswordsSalted();

                    ES.Services.System.ConvertEncrypteds();

                    if (!allPasswordsSalted)
                    {
                        var authManager = new WebPortal.Code.NetIdentity.AuthManager();
                        // When passwords were not all salted, the user is signed out and sent to
                        // the login page after the conversion.
                        authManager.SignOut();

                        HttpContext.Current.Response.Redirect(PortalUtils.NavigatePageURL("Login"));
                    }

                    // This runs after the conversion step. It returns null, so no notice is shown
                    // once a master key has been found.
                    ES.Services.System.EncryptMoreFields();

                    return null;
                }

                return NotificationResult.Warning("SqlEncryptionNotificationError", SystemSettingsUrl);
            }
            catch (Exception)
            {
                // Any service failure becomes a warning of its own instead of an error that
                // reaches the control.
                return NotificationResult.Warning("CouldNotGetSqlEncryptionNotificationError", SystemSettingsUrl);
            }
        }

        private string SystemSettingsUrl
        {
            get { return PortalUtils.NavigatePageURL("SystemSettings").Replace("~", ""); }
        }
    }
}
