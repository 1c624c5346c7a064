/*
 * Runs the server side of the devices page. It shows the organization's userless provisioning key,
 * lets the user renew it and rename a device, and downloads Excel reports built by the
 * WindowsAgent service. Each report path follows the same steps: it gets the organization for
 * PanelRequest.ItemID and builds a file name from the organization id and today's UTC date. It
 * then asks the service to generate the file into a Reports folder and streams the file back
 * through FileManagerHelper.DownloadFile. A null result becomes a warning and an exception becomes
 * an error, both under DEVICES_REPORT.
 */
using System;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class Devices : TalleRexModuleBase
    {
        /// <summary>
        /// Passed to every FileManagerHelper.DownloadFile call here, so all four report downloads
        /// share one cookie name.
        /// </summary>
        private const string DownloadReportCookieName = "DevicesReportsDownloadCookie";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered on every request, postbacks included, so the plugin script is present
            // each time the control renders.
            Page.ClientScript.RegisterClientScriptInclude("countdown",
                ResolveUrl("~/Scripts/plugin/jquery-countdown/jquery.countdown.min.js"));

            // The key fields and the session message are set only on the first load; after a
            // renewal, btnRenewKey_Click refreshes the key fields itself.
            if (!IsPostBack)
            {
                SetProvisioningKeys();

                // The session flag is consumed: it is cleared before the message is shown, so a
                // later load of this control does not show it again.
                if (Session["ACTIONS_MESSAGE"] != null)
                {
                    Session["ACTIONS_MESSAGE"] = null;
                    messageBox.ShowSuccessMessage("ACTIONS_MESSAGE");
                }
            }

            // These two lines run on every request, postbacks included, so the iframe source and
            // the hidden item id are reset each time.
            iframeScreenConnect.Src = "";
            itemIdOfOrg.Value = PanelRequest.ItemID.ToString();
        }


        /// <summary>
        /// Fills the domain, key and expiry fields for the current item. A null result disables the
        /// show-key button and returns without touching the fields. A service failure is shown as
        /// an error and also leaves the fields as they were.
        /// </summary>
        private void SetProvisioningKeys()
        {
            try
            {
                var result = ES.Services.WindowsAgent.GetUserlessKey(PanelRequest.ItemID);
                if (result == null)
                {
                    btnShowKey.Enabled = false;
                    return;
                }

                txtDomain.Text = result.DomainName;
                txtKey.Text = result.Key;
                // The "s" format gives a sortable date and time without a zone, so the appended Z
                // marks the expiry as UTC, giving the shape yyyy-MM-ddTHH:mm:ssZ.
                lblExpires.Text = result.ExpirationUtcTime.ToString("s") + "Z";
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_USERLESS_KEY", ex);
            }
        }

        protected void DeviceStatus_OnLoad(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;
        }

        protected void DeviceProperty_OnLoad(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;
        }

        /// <summary>
        /// Generates the main devices report and downloads it, filtered by the location in
        /// DeviceLocationId and by the exclude-storage check box. The name has the shape
        /// DevicesReport_{OrganizationId}_yyyy-MM-dd.xlsx, so two downloads on the same UTC day get
        /// the same name.
        /// </summary>
        protected void btnDownloadReport_OnClick(object sender, EventArgs e)
        {
            try
            {
                DateTime reportDate = DateTime.UtcNow.Date;
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                string relativeDestinationFolder = "Reports";
                string reportFileName = string.Format("DevicesReport_{0}_{1:yyyy-MM-dd}.xlsx", org.OrganizationId, reportDate);

                var locationId = DeviceLocationId.LocationIdInt;
                var excludeStorage = chbExcludeDeviceStorage.Checked;
                var result = ES.Services.WindowsAgent.GenerateDevicesReportFile(PanelRequest.ItemID, PanelRequest.SpaceID, relativeDestinationFolder, reportFileName, excludeStorage, locationId, false);
                // A null result means no file came back, so the warning is shown and DownloadFile
                // is not called.
                if (result == null)
                {
                    messageBox.ShowWarningMessage("DEVICES_REPORT");
                    return;
                }

                FileManagerHelper.DownloadFile(Response, reportFileName, result, DownloadReportCookieName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_REPORT", ex);
            }
        }

        /// <summary>
        /// Applies a location id held in the session to the filter selector, then removes it, so it
        /// preselects only on the first load after it is stored.
        /// </summary>
        protected void OrganizationLocationId_OnLoad(object sender, EventArgs e)
        {
            var ddlLocationsFilter = (LocationSelector)sender;

            if (Session["organizationLocationId"] != null)
            {
                ddlLocationsFilter.SelectedValue = Session["organizationLocationId"].ToString();
                Session.Contents.Remove("organizationLocationId");
            }
        }

        /// <summary>
        /// Reached only through option 1 of the download-reports list. Builds
        /// MissingUpdatesReport_{OrganizationId}_yyyy-MM-dd.xlsx with no location or storage
        /// filter.
        /// </summary>
        private void MissingUpdatesReport() 
        {
            try
            {
                DateTime reportDate = DateTime.UtcNow.Date;
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                string relativeDestinationFolder = "Reports";
                string reportFileName = string.Format("MissingUpdatesReport_{0}_{1:yyyy-MM-dd}.xlsx", org.OrganizationId, reportDate);

                var result = ES.Services.WindowsAgent.GenerateMissingUpdatesReportFile(PanelRequest.ItemID, PanelRequest.SpaceID, relativeDestinationFolder, reportFileName);
                if (result == null)
                {
                    messageBox.ShowWarningMessage("DEVICES_REPORT");
                    return;
                }

                FileManagerHelper.DownloadFile(Response, reportFileName, result, DownloadReportCookieName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_REPORT", ex);
            }
        }

        /// <summary>
        /// Renames the device whose id is in hdnDeviceId. A non-numeric id makes int.Parse throw,
        /// and the catch reports that like any service failure.
        /// </summary>
        protected void btnSetFriendlyName_Click(object sender, EventArgs e)
        {
            try
            {
                ES.Services.WindowsAgent.SetFriendlyName(int.Parse(hdnDeviceId.Value), txtFriendlyName.Text);

                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// RenewKey handles its own errors, so SetProvisioningKeys always runs next and shows the
        /// renewed key, or the old one if renewal failed.
        /// </summary>
        protected void btnRenewKey_Click(object sender, EventArgs e)
        {
            RenewKey();
            SetProvisioningKeys();
        }

        protected void RenewKey()
        {
            try
            {
                ES.Services.WindowsAgent.RenewUserlessKey(PanelRequest.ItemID);

                ShowSuccessMessage("RENEWKEY_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("RENEWKEY_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Starts a download as soon as an option is picked. A value that does not parse becomes
        /// -1, and like any value other than 1, 2 or 3 it falls to the default branch and does
        /// nothing.
        /// </summary>
        protected void DownloadReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            var ddlDownloadReports = (BootstrapDropDownList)sender;
            switch (Utils.ParseInt(ddlDownloadReports.SelectedValue, -1))
            {
                case 1:
                    MissingUpdatesReport();
                    break;

                case 2:
                    DownloadDevicesSoftwareReport();
                    break;

                case 3:
                    DownloadUnknownLocationsReport();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Option 3. Builds DeviceUnknownLocationsReport_{OrganizationId}_yyyy-MM-dd.xlsx through
        /// the same generate, null check and download sequence as the other reports.
        /// </summary>
        private void DownloadUnknownLocationsReport()
        {
            try
            {
                DateTime reportDate = DateTime.UtcNow.Date;
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                string relativeDestinationFolder = "Reports";
                string reportFileName = string.Format("DeviceUnknownLocationsReport_{0}_{1:yyyy-MM-dd}.xlsx", org.OrganizationId, reportDate);

                var result = ES.Services.WindowsAgent.GenerateUnknownLocationsDevicesReportFile(PanelRequest.ItemID, PanelRequest.SpaceID, relativeDestinationFolder, reportFileName);
                if (result == null)
                {
                    messageBox.ShowWarningMessage("DEVICES_REPORT");
                    return;
                }

                FileManagerHelper.DownloadFile(Response, reportFileName, result, DownloadReportCookieName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_REPORT", ex);
            }
        }

        /// <summary>
        /// Option 2. The service call receives only the item, space, folder and file name.
        /// </summary>
        private void DownloadDevicesSoftwareReport()
        {
            try
            {
                DateTime reportDate = DateTime.UtcNow.Date;
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                string relativeDestinationFolder = "Reports";
                string reportFileName = string.Format("DevicesSoftwareReport_{0}_{1:yyyy-MM-dd}.xlsx", org.OrganizationId, reportDate);

                var locationId = DeviceLocationId.LocationIdInt;
                var excludeStorage = chbExcludeDeviceStorage.Checked;
                var result = ES.Services.WindowsAgent.GenerateDevicesSoftwareReportFile(PanelRequest.ItemID, PanelRequest.SpaceID, relativeDestinationFolder, reportFileName);
                if (result == null)
                {
                    messageBox.ShowWarningMessage("DEVICES_REPORT");
                    return;
                }

                FileManagerHelper.DownloadFile(Response, reportFileName, result, DownloadReportCookieName);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DEVICES_REPORT", ex);
            }
        }
    }
}
