/*
 * Warns administrators when the installed license is close to expiring, and renews it when
 * auto-renew is on. Get computes the result once through CacheHelper and returns that stored
 * result on later calls. GetInternal reads the current license string, parses it and checks the
 * expiry window. Depending on the common license settings, it then either verifies the license and
 * warns, or fetches, verifies and installs a new license and reports the outcome.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.NotificationSystem.Notifications
{
    public class LicenseNotification : INotification
    {
        private const int DAYS_BEFORE_EXPIRE = 10;
        private const string CacheData = "LicenseNotification.Get";

        public NotificationResult Get()
        {
            if (!HttpContext.Current.User.Identity.IsAuthenticated)
                return null;

            // The result is wrapped in a Tuple so that a null result is still stored as a non-null
            // cache entry; ?.Item1 unwraps it.
            return CacheHelper.Get(CacheData, () => Tuple.Create(GetInternal()))?.Item1;
        }

        public static void ClearCache()
        {
            CacheHelper.ClearAllSessions(CacheData);
        }

        public static string GetCurrentLicenseCached()
        {
            // The license string is cached under its own key, so repeated calls within the request
            // fetch it only once.
            return CacheHelper.GetFromHttpContext("LicenseNotification.GetCurrentLicense", () => ES.Services.System.GetCurrentLicense());
        }

        NotificationResult GetInternal()
        {
            if (PanelSecurity.EffectiveUser.Role != UserRole.Administrator)
                return null;

            var currentLicenseString = GetCurrentLicenseCached();

            if (string.IsNullOrEmpty(currentLicenseString))
                return null;

            var licenseObj = LicenseManager.GetLicenseFromString(currentLicenseString);

            // The method stops here, with no further service calls, unless expiry falls within
            // DAYS_BEFORE_EXPIRE days.
            if (!IsGoingToExpire(licenseObj))
                return null;

            var commonLicenseSettings = ES.Services.System.GetLicenseCommonSettings();

            if (!commonLicenseSettings.AutoRenew)
            {
                // A negative verification result is treated as an invalid license and reported as
                // an error instead of a warning.
                if (ES.Services.System.VerifyLicense(currentLicenseString) < 0)
                    return NotificationResult.Error("Error.3201", LicenseUrl);

                return NotificationResult.Warning("LicenseIsExpiring", LicenseUrl);
            }

            // Each of the three steps must succeed in order. A negative result from verify or set,
            // or any exception, ends the attempt as a single LicenseCouldNotUpdate error.
            try
            {
                var newLicenseString = ES.Services.System.UpdateLicense();

                if (ES.Services.System.VerifyLicense(newLicenseString) < 0)
                    throw new Exception();

                if (ES.Services.System.SetLicense(newLicenseString) < 0)
                    throw new Exception();
            }
            catch (Exception)
            {
                return NotificationResult.Error("LicenseCouldNotUpdate", LicenseUrl);
            }

            return NotificationResult.Success("Success.LICENSE_UPDATE", LicenseUrl);
        }

        private string LicenseUrl
        {
            // The "~" is removed from the navigated URL before it is placed in the notice link.
            get { return PortalUtils.NavigatePageURL("Licensing").Replace("~", ""); }
        }

        static bool IsGoingToExpire(LicenseFile licenseObj)
        {
            // With ten days, a license expiring five days from now is earlier than now plus ten
            // and counts as expiring. A license that has already expired also counts.
            return licenseObj.ExpirationDate < DateTime.Now.AddDays(DAYS_BEFORE_EXPIRE);
        }
    }
}
