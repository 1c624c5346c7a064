/*
 * Shows the installed license and lets an administrator fetch, upload, update, auto-renew or clear
 * it through the enterprise server's system service. On first load BindLicense asks for the
 * current license XML. When there is none, it shows the get-license panel. Otherwise it parses the
 * XML, picks the buy or upgrade controls by license template, and passes the parsed file to
 * BindCurrentLicense, which fills the detail labels and the quota repeater. Each handler that
 * changes the license ends by clearing the licensing caches and rebinding, so this page and the
 * site-wide license check both see the new state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal
{
    public partial class Licensing : TalleRexModuleBase
    {
        /// <summary>
        /// Package whose quota table supplies the rows listed in the quota section; the licensing
        /// message check reads the same id.
        /// </summary>
        private const int SERVER_ADMIN_PACKAGE_ID = 1;

        /// <summary>
        /// Rebuilt on each bind and not kept across postbacks, so it is null on a postback until
        /// BindLicense runs.
        /// </summary>
        public List<LicenseQuotaModel> Quotas { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    if (!IsPostBack)
                    {
                        BindLicense();

                        // Query flags set by the request control's redirects after a free or
                        // premium license is obtained.
                        if (Request["LicenseSuccess"] != null)
                            ShowSuccessMessage("LicenseSuccess");
                        if (Request["PremiumLicenseSuccess"] != null)
                            ShowSuccessMessage("LICENSE_PREMIUM_GET");
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("SYSTEM_SETTINGS_LOAD", ex);
                }
            }
        }

        private void BindLicense()
        {
            var machineSID = ES.Services.System.GetMachineSID();
            var licenseXml = ES.Services.System.GetCurrentLicense();

            // With no stored license, only the get-license section shows, the group repeater is
            // hidden and nothing further is bound.
            if (string.IsNullOrEmpty(licenseXml))
            {
                ShowWarningMessage("AddLicense");
                dlGroups.Visible = false;
                secGetLicense.Visible = true;
                panGetLicense.Visible = true;
                return;
            }

            // A negative verification result only displays its message; the license is still
            // parsed and shown below.
            var verifyResult = ES.Services.System.VerifyLicense(licenseXml);
            if (verifyResult < 0)
            {
                ShowResultMessage(verifyResult);
            }

            var licenseFile = LicenseManager.GetLicenseFromString(licenseXml);

            // Only this exact template text selects the buy controls; any other value, including
            // null, shows the upgrade controls. Both branches show the machine SID.
            if (licenseFile.LicenseTemplate == "Free License")
            {
                locBuyMachineSID.Text = machineSID;
                btnBuyLicense.Visible = true;
                lblBuyLicense.Visible = true;
            }
            else
            {
                locBuyMachineSID.Text = machineSID;
                btnUpgradeLicense.Visible = true;
                lnkUpgradeLicense.Visible = true;
                lblUpgradeLicense.Visible = true;
            }

            BindCurrentLicense(licenseFile);
        }

        private void BindCurrentLicense(LicenseFile licenseFile)
        {
            secLicenseQuotas.Visible = true;
            secClearLicense.Visible = true;

            var commonSettings = ES.Services.System.GetLicenseCommonSettings();
            chkAutoRenewLicense.Checked = commonSettings.AutoRenew;

            txtAddress.Text = licenseFile.Address;
            txtCity.Text = licenseFile.City;
            txtCompanyName.Text = licenseFile.CompanyName;
            txtCountry.Text = licenseFile.Country;
            txtEmail.Text = licenseFile.Email;
            txtFax.Text = licenseFile.Fax;
            txtLicenseType.Text = licenseFile.LicenseTemplate;
            txtName.Text = licenseFile.Name;
            txtPhone.Text = licenseFile.Phone;
            txtState.Text = licenseFile.State;
            txtWebSite.Text = licenseFile.Website;
            txtCreatedDate.Text = licenseFile.CreatedDate.ToShortDateString();
            // A null expiration date is shown as the shared localized unlimited text instead of a
            // date.
            txtExpirationDate.Text = licenseFile.ExpirationDate.HasValue ? licenseFile.ExpirationDate.Value.ToShortDateString() : GetSharedLocalizedString("Text.Unlimited");

            Quotas = new List<LicenseQuotaModel>();

            // The license's own quotas only decide whether the table is read; the listed values
            // come from the admin package, so a license without quotas gives an empty list and an
            // empty repeater.
            if (licenseFile.Quotas != null)
            {
                var adminPackageDataSet = ES.Services.Packages.GetPackageQuotas(SERVER_ADMIN_PACKAGE_ID);

                // Reads the second table of the returned data set; Convert.ToInt32 throws on a
                // DBNull in any numeric column.
                foreach (DataRow quotaInfo in adminPackageDataSet.Tables[1].Rows)
                {
                    // QuotaAvailable is set to -1 for every row and is not computed here.
                    Quotas.Add(new LicenseQuotaModel
                    {
                        QuotaId = Convert.ToInt32(quotaInfo["QuotaID"]),
                        QuotaName = quotaInfo["QuotaName"] as string,
                        GroupId = Convert.ToInt32(quotaInfo["GroupID"]),
                        GroupName = quotaInfo["GroupName"] as string,
                        QuotaDescription = quotaInfo["QuotaDescription"] as string,
                        QuotaTypeID = Convert.ToInt32(quotaInfo["QuotaTypeID"]),
                        QuotaValue = Convert.ToInt32(quotaInfo["QuotaValue"]),
                        QuotaUsedValue = Convert.ToInt32(quotaInfo["QuotaUsedValue"]),
                        QuotaAvailable = -1
                    });
                }
            }

            // Keeps one representative row per group, sorted by group name: rows in groups 3, 3
            // and 5 give two repeater items. The full rows of each group come from GetGroupQuotas.
            dlGroups.DataSource = Quotas
                .GroupBy(q => q.GroupId)
                .Select(x => x.First())
                .OrderBy(o => o.GroupName);

            dlGroups.DataBind();
        }

        protected void btnGetLicense_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("get_license"));
        }

        protected void btnBuyLicense_Click(object sender, EventArgs e)
        {
            // Sends the browser to an external pricing page with this machine's SID as a query
            // parameter.
            Response.Redirect("https://licensing.example/pricing/?SID=" + ES.Services.System.GetMachineSID());
        }

        protected void btnUpgradeLicense_Click(object sender, EventArgs e)
        {
            string machineSID = ES.Services.System.GetMachineSID();

            var url = ES.Services.System.GetBillingUrl(machineSID);

            // An empty billing URL leaves the user on the page with no message.
            if (url != "")
            {
                Response.Redirect(url);
            }
        }

        protected void lnkUpgradeLicense_Click(object sender, EventArgs e)
        {
            Response.Redirect("https://licensing.example/pricing/?SID=" + ES.Services.System.GetMachineSID());
        }

        protected void btnUploadLicense_Click(object sender, EventArgs e)
        {
            UploadLicense();
        }

        protected void btnClearLicense_Click(object sender, EventArgs e)
        {
            try
            {
                // A negative result shows its message and stops, so the user stays on the page.
                var result = ES.Services.System.DeleteLicense();
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                return;
            }

            // Kept outside the try so the catch above never handles what the redirect raises while
            // ending the request; it runs only after a successful delete.
            Response.Redirect(EditUrl(""));
        }

        protected void btnUpdateLicense_Click(object sender, EventArgs e)
        {
            string licenseXml;
            try
            {
                // A null result is turned into an exception so both kinds of failure reach the
                // same catch and show one message without detail.
                licenseXml = ES.Services.System.UpdateLicense();
                if (licenseXml == null)
                    throw new Exception();
            }
            catch
            {
                ShowErrorMessage("LICENSE_UPDATE");
                return;
            }

            // Verifies and stores the downloaded license; on failure it has already shown its own
            // message.
            if (!LicensingRequest.CheckAndApplyLicense(licenseXml, this))
                return;

            ShowSuccessMessage("LICENSE_UPDATE");

            // Cleared before rebinding so the site-wide license check and the license notification
            // read the new license instead of cached values.
            ClearCache();

            BindLicense();
        }

        protected void chkAutoRenewLicense_OnCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Only AutoRenew is set; the service receives every other member at its default.
                var commonSettings = new LicenseCommonSettings
                {
                    AutoRenew = chkAutoRenewLicense.Checked
                };

                var result = ES.Services.System.SetLicenseCommonSettings(commonSettings);
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("LICENSE_SET_AUTO_UPDATE", ex);
                return;
            }

            ShowSuccessMessage("LICENSE_SET_AUTO_UPDATE");

            ClearCache();

            BindLicense();
        }

        /// <summary>
        /// Resets, for all sessions, the license-check flag kept by LicensingMessage, and clears
        /// the notification's cached license.
        /// </summary>
        private void ClearCache()
        {
            LicensingMessage.ClearCache();
            NotificationSystem.Notifications.LicenseNotification.ClearCache();
        }

        private void UploadLicense()
        {
            string licenseXml;
            try
            {
                // Without a chosen file the click does nothing and shows no message.
                if (!LicenseFileUpload.HasFile)
                    return;

                // Reads the whole upload as text; StreamReader detects a byte order mark and
                // otherwise assumes UTF-8.
                licenseXml = new System.IO.StreamReader(LicenseFileUpload.FileContent).ReadToEnd();

                var verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    ShowResultMessage(verifyResult);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("LICENSE_UPLOAD_SAVE", ex);
                return;
            }

            // Verify and store sit in separate tries so each failure is reported under its own
            // message key; licenseXml is always assigned when this point is reached.
            try
            {
                var result = ES.Services.System.SetLicense(licenseXml);
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                return;
            }

            ShowSuccessMessage("LICENSE_UPLOAD_SAVE");

            ClearCache();

            BindLicense();
        }

        /// <summary>
        /// Filters the list built by the last bind; calling it before BindCurrentLicense in the
        /// same request throws, because Quotas is null then.
        /// </summary>
        public IEnumerable<LicenseQuotaModel> GetGroupQuotas(int groupId)
        {
            return Quotas.Where(q => q.GroupId == groupId);
        }
    }
}
