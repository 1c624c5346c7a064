/*
 * Runs a license check on page load and caches the result under a fixed key, so a passing check is
 * not repeated until ClearCache wipes that entry for all sessions. CheckLicense skips anonymous
 * users and two pages. When the license or master key is missing, it sends a non-peer
 * administrator to the first-login wizard and warns everyone else. For non-peer administrators,
 * CheckQuotasNotEdit then compares each license quota with the admin package's local quota and
 * redirects to an error view when the local value exceeds the license.
 */
using System;
using System.Web;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using ES = TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Providers;
using System.Data;
using Newtonsoft.Json;
using CacheHelper = TalleRex.WebPortal.Code.CacheHelper;

namespace TalleRex.Portal
{
    public partial class LicensingMessage : TalleRexModuleBase
    {
        private const int SERVER_ADMIN_PACKAGE_ID = 1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only a true result makes later loads skip the check; a false result is stored too,
            // but reads back as false, so the check runs again next load.
            if (!CacheHelper.Get<bool>("LicensingMessage_LicenseChecked", null))
                CacheHelper.Set("LicensingMessage_LicenseChecked", this.CheckLicense());
        }

		public static void ClearCache()
		{
            CacheHelper.ClearAllSessions("LicensingMessage_LicenseChecked");
        }

		private bool CheckLicense()
        {
            try
            {
                // Anonymous visitors and the audit log and wizard pages are not checked, which
                // also keeps the wizard redirect from repeating on the wizard itself.
                if (!this.Context.User.Identity.IsAuthenticated)
                    return false;

                string currentPageID = PortalUtils.GetCurrentPageId();
                if (currentPageID == "AuditLog" || currentPageID == "FirstLoginWizard")
                    return false;
                
                var isAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator;
                var isPeer = PanelSecurity.LoggedUser.IsPeer;

                var licenseXml = NotificationSystem.Notifications.LicenseNotification.GetCurrentLicenseCached();
                
                bool haveMasterKey = ES.Services.System.MasterKeyExists();
                bool haveNoLicense = string.IsNullOrEmpty(licenseXml);

                if (haveNoLicense || !haveMasterKey)
                {
                    // Peers and non-administrators only get a warning; the administrator redirect
                    // ends the request.
                    if (isAdmin && !isPeer)
                        Response.Redirect(PortalUtils.NavigatePageURL("FirstLoginWizard"), true);
                    else
                        ShowLicenseWarning();
                    return false;
                }

                var verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    if (isAdmin)
                    {
                        ShowResultMessage(verifyResult);
                    }
                    else
                    {
                        ShowLicenseWarning();
                    }
                    return false;
                }

                // Redirect or create message if quotas edited
                if (isAdmin && !isPeer && !CheckQuotasNotEdit(licenseXml))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("LicenseError", ex);
                return false;
            }
        }

        private bool CheckQuotasNotEdit(string licenseXml)
        {
            var licenseFile = LicenseManager.GetLicenseFromString(licenseXml);
            var adminPackageDataSet = ES.Services.Packages.GetPackageQuotas(SERVER_ADMIN_PACKAGE_ID);

            foreach (var licenseQuota in licenseFile.Quotas)
            {
                foreach (DataRow quotaInfo in adminPackageDataSet.Tables[1].Rows)
                {
                    if (LicenseManager.IsQuotasEquals(licenseQuota, Convert.ToInt32(quotaInfo["QuotaID"]), quotaInfo["QuotaName"].ToString(), Convert.ToInt32(quotaInfo["GroupID"])))
                    {
                        var localQuotaValue = Convert.ToInt32(quotaInfo["QuotaValue"]);

                        // With a license value of 50, a local -1 or 80 triggers the redirect and
                        // 40 passes; a license value of -1 accepts any local value.
                        var localUnlimited = localQuotaValue == -1 && licenseQuota.QuotaValue != -1;
                        var greaterThanLicense = localQuotaValue > licenseQuota.QuotaValue && licenseQuota.QuotaValue != -1;

                        // The named storage quota always passes. Break stops at the first matching
                        // row and moves on to the next license quota.
                        if ((!localUnlimited && !greaterThanLicense)
                            || quotaInfo["QuotaName"].ToString() == "EnterpriseStorage.PersonalFoldersDiskStorageSpace")
                            break;

                        // Redirect to quota editing error page
                        Response.Redirect(PortalUtils.NavigatePageURL(
                            "Licensing",
                            "quotaInvalid",
                            quotaInfo["QuotaName"].ToString(),
                            $"localValue={localQuotaValue}&licenseQuota={licenseQuota.QuotaValue}"),
                            true);
                        return false;
                    }
                }
            }
            return true;
        }

        private void ShowLicenseWarning()
        {
            ShowWarningMessage("IncorrectLicense");
        }
    }
}
