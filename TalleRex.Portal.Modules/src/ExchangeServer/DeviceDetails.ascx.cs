/*
 * Renders the detail view of one Windows agent device and handles the admin actions started from
 * it. On the first load FillData fetches the device, its settings, users, cloud twin and stored
 * system inventory. It then passes parts of the parsed inventory to the Bind helpers, which fill
 * the repeaters, labels, updates chart, firewall panel, command list, settings form and location
 * list. A postback skips that full bind and instead refreshes one telemetry panel or runs a button
 * or checkbox handler, which sends a request through ES.Services.WindowsAgent. Device commands
 * then call FillData again so the new pending state is shown. The device is identified by the
 * DeviceId, AccountID and ItemId query string values read throughout, and the AD password typed on
 * a postback is held in pw between Page_Load and the save handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI.DataVisualization.Charting;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Code.SharedModel;
using TalleRex.EnterpriseServer.Documentation;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Providers.WinAgent.Infos;
using WinAgentSettings = TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings;

namespace TalleRex.Portal.ExchangeServer
{
    /// <summary>
    /// Code-behind of the device details user control; each protected field is matched by name to a
    /// control declared in the markup, so renaming a field needs the same change there.
    /// </summary>
    public class DeviceDetails : TalleRexModuleBase
    {
        /// <summary>
        /// Holds the AD sync password posted with the current request. Page_Load copies it here and
        /// then empties the textbox, and btnUpdateDeviceSettings_OnClick reads it, falling back to
        /// the stored password when it is empty. It lives for one request only.
        /// </summary>
        private string pw;

        #region Headers

        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.Localize locTitle;
        protected System.Web.UI.WebControls.Literal litSeparator;
        protected System.Web.UI.WebControls.Literal litDisplayName;

        #endregion

        #region Alerts

        protected SimpleMessageBox messageBox;

        #endregion

        #region Tabs

        protected TalleRex.Portal.Documentation.Notes.DocumentationTabs tabs;

        #endregion

        #region Commands

        protected SkinControls.BootstrapDropDownList ddlDeviceCommands;
        protected SkinControls.SimpleButton btnApply;
        protected SkinControls.SimpleButton btnRename;

        #endregion

        #region Locations

        protected SkinControls.BootstrapDropDownList ddlOrganizationLocations;
        protected SkinControls.SimpleButton btnSetLocation;

        #endregion

        #region Settings

        protected SkinControls.BootstrapDropDownList ddlSettings;
        protected SkinControls.SimpleButton btnSetSettings;

        #endregion

        #region Details

        protected System.Web.UI.WebControls.Repeater rptUsers;
        protected System.Web.UI.DataVisualization.Charting.Chart UpdatesChart;
        protected System.Web.UI.WebControls.Label AntivirusLabel;
        protected System.Web.UI.WebControls.Label
            FirewallLabel,
            InternalIpAddressLabel,
            ExternalIpAddressLabel,
            lblTalleRexWindowsAgentVersion,
            lblTalleRexTSPrint,
            lblTalleRexTSScan,
            lblOfficeVersion,
            lblChromeVersion,
            lblTeamsVersion,
            lblAdobeAcrobatVersion,
            lblAzureInfoProtectionVersion;

        protected System.Web.UI.WebControls.Label ConnectedToWsusServerLabel;
        protected SkinControls.SimpleButton btnScreenConnect;
        protected System.Web.UI.WebControls.Label UpdatesLabel;
        protected System.Web.UI.WebControls.Label lblLastCheckin;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAzureIoTName;
        protected System.Web.UI.WebControls.Label lblAzureIoTName;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div1;
        protected System.Web.UI.WebControls.Label lblLogAnaliticName;

        protected System.Web.UI.HtmlControls.HtmlGenericControl div2;
        protected System.Web.UI.WebControls.Label lblSoftwareInstallationStatus;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divWarrantyEndDate;
        protected System.Web.UI.WebControls.Label lblWarrantyEndDate;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divUnsignedDrivers;

        protected System.Web.UI.WebControls.Label lblUnsignedDrivers;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divIntuneCompliantStatus;
        protected System.Web.UI.WebControls.Label lblIntuneCompliantStatus;
        protected GeoLocationViewer geolocation;

        #endregion

        #region Telemetry

        protected System.Web.UI.HtmlControls.HtmlGenericControl liMemory;
        protected System.Web.UI.HtmlControls.HtmlGenericControl updatesDropdown;
        protected System.Web.UI.HtmlControls.HtmlAnchor criticalUpdatesLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor definitionUpdatesLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor driversLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor featurePacksLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor securityUpdatesLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor servicePacksLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor toolsLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor updateRollupsLink;
        protected System.Web.UI.HtmlControls.HtmlAnchor updatesLink;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liLocation;

        protected System.Web.UI.WebControls.Repeater rptOS;
        protected System.Web.UI.WebControls.Repeater rptCPU;

        /// <summary>
        /// The telemetry panels are not filled by FillData; Page_Load fills one of them on a
        /// partial postback whose event argument names its table.
        /// </summary>
        protected Telemetry telemetryCpu;
        protected Telemetry telemetryMemory;
        protected System.Web.UI.WebControls.Repeater rptBIOS;
        protected System.Web.UI.WebControls.Repeater rptMotherboard;
        protected System.Web.UI.WebControls.Repeater rptMonitor;
        protected System.Web.UI.WebControls.Repeater rptSystem;
        protected System.Web.UI.WebControls.Repeater rptNetwork;
        protected System.Web.UI.WebControls.Repeater rptPhysDisks;
        protected System.Web.UI.WebControls.Repeater rptLogicDisks;
        protected System.Web.UI.WebControls.Repeater rptSoftware;
        protected Telemetry telemetryNetwork;
        protected Telemetry telemetryDrives;
        protected System.Web.UI.UpdatePanel UpdatePanel;
        protected System.Web.UI.WebControls.Label DomainNetworksLabel;
        protected System.Web.UI.WebControls.CheckBox DomainNetworksCheckbox;
        protected System.Web.UI.WebControls.Label NoDomainLabel;
        protected System.Web.UI.WebControls.Label EnablingDomainLabel;
        protected System.Web.UI.WebControls.Label DisablingDomainLabel;
        protected System.Web.UI.WebControls.Label PrivateNetworksLabel;
        protected System.Web.UI.WebControls.CheckBox PrivateNetworksCheckbox;
        protected System.Web.UI.WebControls.Label EnablingPrivateLabel;
        protected System.Web.UI.WebControls.Label DisablingPrivateLabel;
        protected System.Web.UI.WebControls.Label PublicNetworksLabel;
        protected System.Web.UI.WebControls.CheckBox PublicNetworksCheckbox;
        protected System.Web.UI.WebControls.Label EnablingPublicLabel;
        protected System.Web.UI.WebControls.Label DisablingPublicLabel;
        protected System.Web.UI.WebControls.Repeater rptCriticalUpdates;
        protected System.Web.UI.WebControls.Repeater rptDefinitionUpdates;
        protected System.Web.UI.WebControls.Repeater rptDrivers;
        protected System.Web.UI.WebControls.Repeater rptFeaturePacks;
        protected System.Web.UI.WebControls.Repeater rptSecurityUpdates;
        protected System.Web.UI.WebControls.Repeater rptServicePacks;
        protected System.Web.UI.WebControls.Repeater rptTools;
        protected System.Web.UI.WebControls.Repeater rptUpdateRollups;
        protected System.Web.UI.WebControls.Repeater rptUpdates;

        // settings

        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected SimpleMessageBox messageBoxSettings;
        protected SkinControls.SimpleCheckBox chkAdSyncEnabled;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowRemoteAdSsl;
        protected SkinControls.SimpleCheckBox chkRemoteAdSsl;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowAdSyncLogin;
        protected System.Web.UI.WebControls.TextBox txtAdSyncLogin;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowAdSyncPassword;
        protected PasswordControl txtAdSyncPassword;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowAdLastLoginStatus;
        protected System.Web.UI.WebControls.TextBox txtAdLastLoginStatus;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowSyncPasswords;
        protected SkinControls.SimpleCheckBox chkSyncPasswords;

        protected System.Web.UI.HtmlControls.HtmlGenericControl fieldsetVeeam;

        protected SkinControls.SimpleCheckBox chkVeeamSyncEnabled;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divForceFullSync;
        protected SkinControls.SimpleButton btnForceVeeamFullSync;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamServer;
        protected System.Web.UI.WebControls.TextBox txtVeeamSever;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamDatabase;
        protected System.Web.UI.WebControls.TextBox txtVeeamDatabase;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamTrusted;
        protected SkinControls.SimpleCheckBox chkVeeamTrusted;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamLogin;
        protected System.Web.UI.WebControls.TextBox txtVeeamLogin;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamPassword;
        protected PasswordControl txtVeeamPassword;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamLastConnectStatus;
        protected System.Web.UI.WebControls.TextBox txtVeeamLastConnectStatus;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamMaxLastSeenDaysCount;
        protected System.Web.UI.WebControls.Localize locMaxLastSeenDaysCount;
        protected System.Web.UI.WebControls.TextBox txtVeeamMaxLastSeenDaysCount;
        protected System.Web.UI.WebControls.RegularExpressionValidator valRegexMaxLastSeenDaysCount;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamMinRestorePointsCount;
        protected System.Web.UI.WebControls.Localize locMinRestorePointsCount;
        protected System.Web.UI.WebControls.TextBox txtVeeamMinRestorePointsCount;
        protected System.Web.UI.WebControls.RegularExpressionValidator valRegexMinRestorePointsCount;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowVeeamMinCopiesCount;
        protected System.Web.UI.WebControls.Localize locMinCopiesCount;
        protected System.Web.UI.WebControls.TextBox txtVeeamMinCopiesCount;
        protected System.Web.UI.WebControls.RegularExpressionValidator valRegexMinCopiesCount;

        protected System.Web.UI.HtmlControls.HtmlGenericControl fieldsetLowDriveSpaceAlert;
        protected SkinControls.SimpleCheckBoxList cblLowDriveSpaceAlertDisks1;

        protected System.Web.UI.HtmlControls.HtmlGenericControl fieldsetAzureIoT;
        protected SkinControls.SimpleCheckBox chkAzureIoTDisabled;

        /// <summary>
        /// Property names that removeFields strips from the parsed inventory at every depth before
        /// any repeater is bound, so these keys never reach the detail tables.
        /// </summary>
        private string[] _keysToSkip = { "TimeTaken_Seconds", "InstallDate", "InstallDate2", "ProcessorId" };
        protected SkinControls.SimpleButton btnUpdateDeviceSettings;
        protected Telemetry telemetryLocation;

        protected System.Web.UI.HtmlControls.HtmlIframe iframeScreenConnect;
        protected System.Web.UI.WebControls.TextBox txtNewName;
        protected SkinControls.SimpleButton btnRenameDevice;

        /// <summary>
        /// The "SystemInfo" object of the device's stored info JSON, set by FillData and read by
        /// both BindData overloads. As a plain property it is rebuilt on every request, so it is
        /// null on any postback that does not run FillData and also when the device has no info at
        /// all.
        /// </summary>
        private JToken _data
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Runs on every request before any control event handler. The tabs are configured first,
        /// then either the full first-load bind runs or the postback branch prepares state for the
        /// handlers that follow.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The documentation tabs get the selected user, the device tag and the item on every
            // request, postbacks included, before the branch below.
            tabs.UserId = PanelSecurity.SelectedUserId;
            tabs.TagType = TagType.Device;
            tabs.TagTypeId = DeviceId;
            tabs.ItemId = PanelRequest.ItemID;
            tabs.ReturnTabUrl = tabs.GetEncodedReturnTabUrl(Request);

            if (!IsPostBack)
            {
                FillData();
            }
            else
            {
                // The copy has to come before the clear. The save handler runs after Page_Load and
                // reads pw, so swapping these two lines would always save the stored password
                // instead of the typed one.
                pw = txtAdSyncPassword.Text;
                txtAdSyncPassword.Text = "";
                // This is a partial refresh of one telemetry panel. The event target must end with
                // "updatePanelTelemetry", and the event argument picks the panel: for example,
                // "TableMemory" fills telemetryMemory. Any other argument leaves el null, so
                // nothing is filled.
                if (Request["__EVENTTARGET"]?.EndsWith("updatePanelTelemetry") == true)
                {
                    Telemetry el = null;
                    if (Request["__EVENTARGUMENT"] == "TableCPU") el = telemetryCpu;
                    else if (Request["__EVENTARGUMENT"] == "TableMemory") el = telemetryMemory;
                    else if (Request["__EVENTARGUMENT"] == "TableLogicDisks") el = telemetryDrives;
                    else if (Request["__EVENTARGUMENT"] == "TableNetwork") el = telemetryNetwork;
                    else if (Request["__EVENTARGUMENT"] == "TableLocation") el = telemetryLocation;
                    // AccountID is parsed as a Guid here; a missing or malformed value throws, and
                    // this method has no handler for it.
                    el?.FillData(DeviceId, new Guid(Request.QueryString["AccountID"].ToString()));
                }
            }

            // clear the ScreenConnect iframe
            iframeScreenConnect.Src = "";
        }

        /// <summary>
        /// Builds the whole view from service data; it runs on the first load and again after every
        /// device command. One try wraps everything, so any failing call, including an unparsable
        /// query string value, stops the remaining binds and shows a single error message.
        /// </summary>
        private void FillData()
        {
            try
            {
                // The device is looked up by the AccountID Guid, while the user and settings calls
                // below use the numeric DeviceId and ItemId, so the three query string values must
                // describe the same device.
                var deviceInfo = ES.Services.WindowsAgent.GetDevice(new Guid(Request.QueryString["AccountID"].ToString()), true);
                var deviceId = int.Parse(Request.QueryString["DeviceId"]);
                var itemId = int.Parse(Request.QueryString["ItemId"]);

                // A deleted device ends the bind here and sends the browser back to the devices
                // list of the same item and space.
                if (deviceInfo.Deleted)
                {
                    ShowWarningMessage(GetLocalizedString("DeviceWasDeleted.Text"));
                    Response.Redirect(PortalUtils.NavigateURL("SpaceExchangeServer", "ExchangeServer", "devices", new[] { "ItemID=" + itemId, "SpaceID=" + PanelRequest.SpaceID }));
                    return;
                }

                var settings = ES.Services.WindowsAgent.GetWinAgentSettingsByDeviceGuid(new Guid(Request.QueryString["AccountID"].ToString()));
                // Users are grouped by AccountID, and the first row of each group supplies the
                // display fields, so an account linked to the device by several rows is listed
                // once.
                var accounts = ES.Services.WindowsAgent.GetDeviceUsers(deviceId, itemId).GroupBy(i => i.AccountID)
                    .Select(o => new { o.Key, o.First().AccountDisplayName, o.First().Name, o.First().IsAzureAd })
                    .ToArray();

                // Both list items follow the TelemetryEnabled setting; a null BoolValue counts as
                // off because only true passes the comparison.
                liLocation.Visible = liMemory.Visible = settings[WinAgentSettingsKey.TelemetryEnabled].BoolValue == true;

                // Starting from an empty twin lets the view render when the cloud call fails. The
                // catch below only warns, and every later twin reader then works with that empty
                // twin.
                DeviceTwin twin = new DeviceTwin();
                try
                {
                    twin = ES.Services.WindowsAgent.GetIoTTwin(deviceId);
                }
                catch (Exception)
                {
                    ShowWarningMessage("AZURE_UNAVAILABLE");
                }

                rptUsers.DataSource = accounts;
                rptUsers.DataBind();

                litDisplayName.Text = deviceInfo.Name;
                txtNewName.Text = deviceInfo.Name;

                lblLastCheckin.Text = deviceInfo.LastHeartbeat.ToString("G");

                lblAzureIoTName.Text = deviceInfo.IoTName;
                divAzureIoTName.Visible = deviceInfo.IoTEnabled;

                divWarrantyEndDate.Visible = settings[WinAgentSettingsKey.WarrantyInfoEnabled].BoolValue == true;

                // The map needs both the GeolocationEnabled switch and a non-empty API key; the
                // key is handed to the viewer either way.
                geolocation.Visible = settings[WinAgentSettingsKey.GeolocationEnabled].BoolValue == true
                    && !string.IsNullOrEmpty(settings[WinAgentSettingsKey.GeolocationApiKey].Value);
                geolocation.ApiKey = settings[WinAgentSettingsKey.GeolocationApiKey].Value;

                // Id -1 marks the default variant, and btnSetSettings_OnClick turns -1 back into
                // null when saving.
                var defaultVariant = new { Id = -1, Name = GetLocalizedString("Default.Text"), Type = WinAgentSettingsType.Default };
                // The list is the default variant followed by every settings row whose type is not
                // Default, so a stored Default row is replaced by the localized entry. Union
                // compares the anonymous objects by value, so identical entries appear once.
                var settingsList =
                    new[] { defaultVariant }.Union(
                        ES.Services.WindowsAgent.GetWinAgentSettingsDataSource(deviceInfo.ItemID).Rows.Cast<DataRow>()
                            .Select(o => new { Id = int.Parse(o["Id"].ToString()), Name = o["Name"].ToString(), Type = (WinAgentSettingsType)int.Parse(o["Type"].ToString()) })
                            .Where(o => !(o.Type == WinAgentSettingsType.Default))).ToArray();

                ddlSettings.DataSource = settingsList;
                ddlSettings.DataBind();

                // The device's own SettingId wins. Otherwise the first entry whose type number
                // equals the device type is chosen: for example, SettingId null, DeviceType 3 and
                // a row {Id 12, Type 3} give "12". With no match FirstOrDefault yields null, which
                // string.Format renders as an empty string.
                ddlSettings.SelectedValue = string.Format("{0}", deviceInfo.SettingId ??
                                                         settingsList
                                                             .Where(o => (int)o.Type == (int)deviceInfo.DeviceType)
                                                             .Select(o => (int?)o.Id)
                                                             .FirstOrDefault());

                // The chart starts hidden; only BindChart makes it visible, and only when at least
                // one update category has entries.
                UpdatesChart.Visible = false;

                // A device that has reported no inventory skips this whole block. _data then stays
                // null, the inventory repeaters are not bound on this request, and BindSettings
                // below receives null.
                if (deviceInfo.Info != null)
                {
                    // Only the SystemInfo subtree is kept, and every later section lookup is
                    // relative to it.
                    _data = TalleRex.EnterpriseServer.Base.Common.JsonHelper.DeserializeExcludingNulls(deviceInfo.Info)["SystemInfo"];
                    // Stripping must happen before the BindData calls, because the repeaters are
                    // given the live JSON containers of this tree.
                    removeFields(_data, _keysToSkip);


                    // The one-name overloads bind a whole section; the two-name overloads reach
                    // one level deeper, such as Updates then SecurityUpdates.
                    BindData("OS", rptOS);
                    BindData("CPU", rptCPU);
                    BindData("Bios", rptBIOS);
                    BindData("Monitor", rptMonitor);
                    BindData("Motherboard", rptMotherboard);
                    BindData("System", rptSystem);
                    BindData("Network", "Adapters", rptNetwork);

                    BindData("DisksLogical", "Disks", rptLogicDisks);
                    BindData("DisksPhysical", "Disks", rptPhysDisks);
                    BindData("Software", "Apps", rptSoftware);

                    BindData("Updates", "CriticalUpdates", rptCriticalUpdates);
                    BindData("Updates", "DefinitionUpdates", rptDefinitionUpdates);
                    BindData("Updates", "Drivers", rptDrivers);
                    BindData("Updates", "FeaturePacks", rptFeaturePacks);
                    BindData("Updates", "SecurityUpdates", rptSecurityUpdates);
                    BindData("Updates", "ServicePacks", rptServicePacks);
                    BindData("Updates", "Tools", rptTools);
                    BindData("Updates", "UpdateRollups", rptUpdateRollups);
                    BindData("Updates", "Updates", rptUpdates);

                    // These helpers take the raw JSON text of one section (null when the section
                    // is absent) and deserialize it themselves. The firewall helper also needs the
                    // device and twin because IoT-enabled devices report firewall state through
                    // the twin.
                    BindFirewallData(_data?["Firewall"]?.ToString(), deviceInfo, twin);
                    BindIpData(_data?["Ip"]?.ToString());
                    BindWsusServerInfo(deviceInfo.Guid, settings, _data?["WsusServer"]?.ToString());
                    BindUpdates(_data?["Updates"]?.ToString(), deviceInfo.ID);
                    BindScreenConnect(deviceInfo.LastHeartbeat, _data?["ScreenConnectID"]?.ToString(), settings);

                    // Agent and app versions are read from the full info string, not from the
                    // stripped _data tree.
                    BindTalleRexWindowsAgentVersion(deviceInfo.Info);
                    BindApps(deviceInfo.Info);
                    // An absent AntiVirusStatus shows the NoInfo resource; otherwise its text is
                    // shown as reported.
                    AntivirusLabel.Text = _data?["AntiVirusStatus"]?.ToString() == null ? GetLocalResourceObject("NoInfo").ToString() : _data["AntiVirusStatus"].ToString();

                    // The resource key is built from the status value, so every value the device
                    // can report needs a matching "IntuneCompliantStatus.<value>.Text" entry.
                    lblIntuneCompliantStatus.Text = GetLocalizedString("IntuneCompliantStatus." + deviceInfo.IntuneCompliantStatus + ".Text");
                    // The warranty date is shown only when the feature is on and the Warranty
                    // section has content; otherwise the label keeps its markup text.
                    if (divWarrantyEndDate.Visible)
                    {
                        string json = _data?["Warranty"]?.ToString();
                        if (!string.IsNullOrEmpty(json))
                        {
                            lblWarrantyEndDate.Text = JsonConvert.DeserializeObject<DeviceInfo_Warranty>(json).EndDate.ToString();
                        }
                    }

                    // The organization location of the device is tried first and the twin's
                    // reported "Location" second. The viewer is hidden when neither yields text;
                    // otherwise one pin labelled with the device name is added.
                    if (geolocation.Visible)
                    {
                        var location = DevicesHelper.GetGeolocationByOrgLocationId(deviceInfo.ItemID, deviceInfo.OrganizationLocationId, geolocation.ApiKey, null);
                        if (location == null)
                            location = twin?.GetReportedProperty("Location");

                        geolocation.Visible = !string.IsNullOrEmpty(location);
                        if (location != null)
                            geolocation.Add(location, deviceInfo.Name, null);
                    }
                }

                // These three binds run whether or not inventory exists; BindSettings gets _data,
                // which may be null.
                var deviceSettings = ES.Services.WindowsAgent.GetDeviceSettingsWithPolicies(deviceId);
                BindCommandDropDown(deviceInfo, deviceSettings);
                BindSettings(deviceSettings, _data);
                BindLocations(deviceInfo);

                // The twin flag is read as an integer bit set, defaulting to "0" when it is absent
                // or the twin is null. Text that does not parse also leaves 0, which is shown as
                // success.
                int installationStatus = 0;
                int.TryParse(twin?.GetReportedProperty("DS_SoftwareInstallationStatusFlag") ?? "0", out installationStatus);

                if (installationStatus == 0)
                {
                    lblSoftwareInstallationStatus.Text = GetLocalizedString("SoftwareInstallationStatusFlag.Success");
                }
                else
                {
                    // Each non-zero enum member whose bits are all set in the flag is listed. For
                    // example, if the flag were 5 and the enum had members 1, 2 and 4, members 1
                    // and 4 would match and their localized names would be joined with ", ".
                    lblSoftwareInstallationStatus.Text =
                        string.Join(", ", Enum.GetValues(typeof(SoftwareInstallationStatusFlag))
                            .Cast<SoftwareInstallationStatusFlag>()
                            .Where(o => (int)o != 0)
                            .Where(o => (installationStatus & (int)o) == (int)o)
                            .Select(o => GetLocalizedString("SoftwareInstallationStatusFlag." + o.ToString())));
                }
            }
            catch (Exception ex)
            {
                // Every failure inside FillData, whatever its step, is reported under this one
                // resource key.
                ShowErrorMessage("ORGANIZATION_GET_LOCATION_DETAILS", ex);
            }
        }

        /// <summary>
        /// Rebuilds the location list from the item's stored organization locations and preselects
        /// the device's current one.
        /// </summary>
        private void BindLocations(DeviceInfo deviceInfo)
        {
            try
            {
                int itemId;
                // An ItemId that is not a number warns and returns before the list is cleared, so
                // the list keeps any items it already had.
                if (!int.TryParse(Request.QueryString["ItemId"], out itemId))
                {
                    ShowWarningMessage("ORGANIZATION_GET_LOCATION_DETAILS");
                    return;
                }

                OrganizationLocation[] locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(itemId, true);

                ddlOrganizationLocations.Items.Clear();
                foreach (OrganizationLocation location in locations)
                {
                    var item = new System.Web.UI.WebControls.ListItem(location.LocationName, location.Id.ToString());

                    // When the device has no location (null or 0), the location literally named
                    // "Default" is preselected; a location whose id equals the device's location
                    // is selected by the test below.
                    if ((deviceInfo.OrganizationLocationId == null || deviceInfo.OrganizationLocationId == 0) && location.LocationName == "Default")
                        item.Selected = true;

                    if (deviceInfo.OrganizationLocationId == location.Id)
                        item.Selected = true;

                    ddlOrganizationLocations.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("DEVICE_DETAILS_GET_LOCATIONS", ex);
            }
        }

        /// <summary>
        /// The "Commands" placeholder with value 0 always comes first. Each command is added when
        /// the role answer is Allow or Undefined, so only an explicit other answer hides it. Item
        /// values are Command numbers, which btnApply_Click switches on.
        /// </summary>
        private void BindCommandDropDown(DeviceInfo deviceInfo, DeviceSettings deviceSettings)
        {
            ddlDeviceCommands.Items.Clear();

            // Value "0" matches no Command member, so applying with the placeholder selected
            // reaches the default branch and warns.
            ddlDeviceCommands.Items.Add(new System.Web.UI.WebControls.ListItem("Commands", "0"));
            var commands = new List<System.Web.UI.WebControls.ListItem>();

            var repairSettingsAccessType = PeerRoleHelper.GetRoleAccess("Devices", "repair_settings");
            if (repairSettingsAccessType == RoleAccessType.Allow || repairSettingsAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Repair Settings", ((int)Command.RepairSettings).ToString()));
            }

            var rebootAccessType = PeerRoleHelper.GetRoleAccess("Devices", "reboot_machines");
            if (rebootAccessType == RoleAccessType.Allow || rebootAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Reboot Device", ((int)Command.RebootDevice).ToString()));
            }

            var removeAccessType = PeerRoleHelper.GetRoleAccess("Devices", "delete_device");
            if (removeAccessType == RoleAccessType.Allow || removeAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Delete Device", ((int)Command.DeleteDevice).ToString()));
            }

            var installUpdatesAccessType = PeerRoleHelper.GetRoleAccess("Devices", "install_win_updates");
            if (installUpdatesAccessType == RoleAccessType.Allow || installUpdatesAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Install Updates",
                    ((int)Command.InstallUpdates).ToString()));
            }

            var updateAccessType = PeerRoleHelper.GetRoleAccess("Devices", "update_agent");
            if (updateAccessType == RoleAccessType.Allow || updateAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Update Agent", ((int)Command.UpdateAgent).ToString()));
            }

            var unmapAccessType = PeerRoleHelper.GetRoleAccess("Devices", "unmap");
            if (unmapAccessType == RoleAccessType.Allow || unmapAccessType == RoleAccessType.Undefined)
            {
                // Unmapping and remapping cloud folders are offered only to IoT-enabled devices,
                // in addition to the role check.
                if (deviceInfo.IoTEnabled)
                {
                    commands.Add(new System.Web.UI.WebControls.ListItem("Unmap Cloud Folders", ((int)Command.Unmap).ToString()));
                }
            }

            var remapAccessType = PeerRoleHelper.GetRoleAccess("Devices", "remap");
            if (remapAccessType == RoleAccessType.Allow || remapAccessType == RoleAccessType.Undefined)
            {
                if (deviceInfo.IoTEnabled)
                {
                    commands.Add(new System.Web.UI.WebControls.ListItem("Remap Cloud Folders", ((int)Command.Remap).ToString()));
                }
            }

            var reinstallScreenConnectClientAccessType = PeerRoleHelper.GetRoleAccess("Devices", "reinstall_screenconnect");
            if (reinstallScreenConnectClientAccessType == RoleAccessType.Allow || reinstallScreenConnectClientAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Reinstall ScreenConnect Client", ((int)Command.ReinstallScreenConnectClient).ToString()));
            }

            var getLogsAccessType = PeerRoleHelper.GetRoleAccess("Devices", "send_logs");
            if (getLogsAccessType == RoleAccessType.Allow || getLogsAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Send Logs", ((int)Command.SendLogs).ToString()));
            }

            var resetAipSettingsAccessType = PeerRoleHelper.GetRoleAccess("Devices", "reset_aip_settings");
            if (resetAipSettingsAccessType == RoleAccessType.Allow || resetAipSettingsAccessType == RoleAccessType.Undefined)
            {
                commands.Add(new System.Web.UI.WebControls.ListItem("Reset AIP Settings", ((int)Command.ResetAipSettings).ToString()));
            }

            // The added commands are sorted by their text; for example, "Delete Device" comes
            // before "Reboot Device" whatever order they were added in. The placeholder stays on
            // top because it was added earlier.
            ddlDeviceCommands.Items.AddRange(commands.OrderBy(o => o.Text).ToArray());
        }

        /// <summary>
        /// Shows the agent version found in the raw info, or the NoInfo resource when the helper
        /// returns null.
        /// </summary>
        private void BindTalleRexWindowsAgentVersion(string data)
        {
            string version = WindowsAgentHelper.GetAgentVersion(data);
            lblTalleRexWindowsAgentVersion.Text = version ?? GetLocalResourceObject("NoInfo").ToString();
        }

        /// <summary>
        /// Each label shows the version WindowsAgentHelper finds in the raw info for the named app,
        /// or the NotInstalled resource. The unsigned drivers label shows the helper's text, or the
        /// "Ok" resource when the helper returns null.
        /// </summary>
        private void BindApps(string data)
        {
            var notInstalled = GetLocalResourceObject("NotInstalled")?.ToString();

            lblTalleRexTSPrint.Text = WindowsAgentHelper.GetAppVersion(data, "TSPrint") ?? notInstalled;
            lblTalleRexTSScan.Text = WindowsAgentHelper.GetAppVersion(data, "TSScan") ?? notInstalled;
            lblLogAnaliticName.Text = WindowsAgentHelper.GetAppVersion(data, "Microsoft Monitoring Agent") ?? notInstalled;            
            lblOfficeVersion.Text = WindowsAgentHelper.GetOfficeVersion(data) ?? notInstalled;
            lblChromeVersion.Text = WindowsAgentHelper.GetAppVersion(data, DeviceInfoHelper.ChromeAppName) ?? notInstalled;
            lblTeamsVersion.Text = WindowsAgentHelper.GetAppVersion(data, DeviceInfoHelper.TeamsAppName) ?? notInstalled;
            lblAdobeAcrobatVersion.Text = WindowsAgentHelper.GetAppVersion(data, DeviceInfoHelper.AdobeAcrobatAppName) ?? notInstalled;
            lblAzureInfoProtectionVersion.Text = WindowsAgentHelper.GetAppVersion(data, DeviceInfoHelper.AzureInformationProtection) ?? notInstalled;
            lblUnsignedDrivers.Text = WindowsAgentHelper.GetUnsignedDrivers(data) ?? GetLocalResourceObject("Ok")?.ToString();
        }

        /// <summary>
        /// The states are checked in order: integration off gives "Disabled", no connection id from
        /// the device gives "Offline", and otherwise the button reads "Connect".
        /// </summary>
        private void BindScreenConnect(DateTime lastHeartbeat, string screenConnectId, WinAgentSettings settings)
        {
            if (settings[WinAgentSettingsKey.ScreenConnectIntegration].BoolValue != true)
            {
                btnScreenConnect.Text = "Disabled";
                btnScreenConnect.Enabled = false;
                return;
            }

            if (string.IsNullOrEmpty(screenConnectId))
            {
                btnScreenConnect.Text = "Offline";
                btnScreenConnect.Enabled = false;
                return;
            }

            btnScreenConnect.Text = "Connect";
            btnScreenConnect.Enabled = true;

            // A denied role only hides the button; the click script below is still attached.
            var screenConnectAccessType = PeerRoleHelper.GetRoleAccess("Devices", "screenconnect_connection");
            if (screenConnectAccessType != RoleAccessType.Allow && screenConnectAccessType != RoleAccessType.Undefined)
            {
                btnScreenConnect.Visible = false;
            }

            // The client script receives AccountID and ItemID. The leading "return" lets
            // screenConnectJoin's result decide whether the button posts back to
            // btnScreenConnect_Click, because returning false cancels the postback.
            btnScreenConnect.OnClientClick =
                $"return screenConnectJoin('{Request.QueryString["AccountID"]}', '{PanelRequest.ItemID}')";
        }

        /// <summary>
        /// Gives "Yes" only when the device reports using WSUS and its URL equals the configured
        /// one. Absent or unparsable data, or a different URL, gives NoInfo; not using WSUS gives
        /// "No"; no configured URL gives WsusServerNotInstalled.
        /// </summary>
        private void BindWsusServerInfo(Guid guid, WinAgentSettings settings, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                ConnectedToWsusServerLabel.Text = GetLocalResourceObject("NoInfo").ToString();
                return;
            }

            var wsusServer = new JavaScriptSerializer().Deserialize<DeviceInfo_WsusServer>(data);

            if (wsusServer == null)
            {
                ConnectedToWsusServerLabel.Text = GetLocalResourceObject("NoInfo").ToString();
                return;
            }

            if (!wsusServer.IsWsusServerUsed)
            {
                ConnectedToWsusServerLabel.Text = GetLocalResourceObject("No").ToString();
                return;
            }

            string url = settings[WinAgentSettingsKey.WsusServerUrl].StringValue;

            if (string.IsNullOrEmpty(url))
            {
                ConnectedToWsusServerLabel.Text = GetLocalResourceObject("WsusServerNotInstalled").ToString();
                return;
            }

            // Both sides are lowercased first, so URLs that differ only in letter case still count
            // as a match.
            if (url.ToLower() == wsusServer.WsusServerUrl.ToLower())
            {
                ConnectedToWsusServerLabel.Text = GetLocalResourceObject("Yes").ToString();
                return;
            }
            ConnectedToWsusServerLabel.Text = GetLocalResourceObject("NoInfo").ToString();
        }

        /// <summary>
        /// Without data only the internal label is set to NoInfo, and the external label keeps its
        /// markup text. With data both labels get their prefix followed by the address or NoInfo.
        /// </summary>
        private void BindIpData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                InternalIpAddressLabel.Text = GetLocalResourceObject("NoInfo").ToString();
                return;
            }

            var ipObject = new JavaScriptSerializer().Deserialize<DeviceInfo_Ip>(data);
            if (ipObject != null)
            {
                InternalIpAddressLabel.Text = "Internal: ";
                ExternalIpAddressLabel.Text = "External: ";

                InternalIpAddressLabel.Text += string.IsNullOrEmpty(ipObject.InternalIp)
                    ? GetLocalResourceObject("NoInfo").ToString()
                    : ipObject.InternalIp;
                ExternalIpAddressLabel.Text += string.IsNullOrEmpty(ipObject.ExternalIp)
                    ? GetLocalResourceObject("NoInfo").ToString()
                    : ipObject.ExternalIp;
            }
            else
            {
                InternalIpAddressLabel.Text = GetLocalResourceObject("NoInfo").ToString();
            }
        }

        /// <summary>
        /// The chart and dropdown are built from the status before any early return, so they show
        /// the reported lists even while an update install is queued. The label then follows this
        /// precedence: queued install gives "Updating", then no data, then missing critical, then
        /// missing optional, then up to date.
        /// </summary>
        private void BindUpdates(string status, int deviceId)
        {
            BindChart(status);
            ConfigureUpdatesDropdown(status);

            // The device's queued commands are mapped to AgentCommand and matched by the full type
            // name of InstallUpdatesCommand, the same test ShowFirewallCommandsStatus uses for
            // firewall commands.
            var allcommand = ES.Services.WindowsAgent.GetDeviceCommandsByDeviceId(deviceId).Select(dc => new TalleRex.Providers.WinAgent.AgentCommand
            {
                Id = dc.ID,
                CommandType = dc.CommandType,
                SerializedContent = dc.SerializedContent
            }).ToArray();

            var installUpdatesCommand = new InstallUpdatesCommand();
            if (allcommand.Any(command => command.CommandType == installUpdatesCommand.GetType().FullName))
            {
                UpdatesLabel.Text = GetLocalResourceObject("Updating").ToString();
                return;
            }

            if (string.IsNullOrEmpty(status))
            {
                UpdatesLabel.Text = GetLocalResourceObject("NoInfo").ToString();
                return;
            }

            DeviceInfo_Updates updatesObj = new JavaScriptSerializer().Deserialize<DeviceInfo_Updates>(status);

            // Critical, security, service pack, rollup and plain update entries count as critical.
            // For example, a device reporting one driver and nothing else is shown as missing
            // optional updates.
            if (updatesObj.CriticalUpdates.Count > 0 ||
                updatesObj.SecurityUpdates.Count > 0 ||
                updatesObj.ServicePacks.Count > 0 ||
                updatesObj.UpdateRollups.Count > 0 ||
                updatesObj.Updates.Count > 0)
            {
                UpdatesLabel.Text = GetLocalResourceObject("MissingCriticalUpdates").ToString();
            }
            else if (updatesObj.DefinitionUpdates.Count > 0 ||
                     updatesObj.Drivers.Count > 0 ||
                     updatesObj.Tools.Count > 0 ||
                     updatesObj.FeaturePacks.Count > 0)
            {
                UpdatesLabel.Text = GetLocalResourceObject("MissingOptionalUpdates").ToString();
            }
            else
            {
                UpdatesLabel.Text = GetLocalResourceObject("UpToDate").ToString();
            }
        }

        /// <summary>
        /// Hides the whole dropdown when there is no data or all nine categories are empty.
        /// Otherwise it rewrites the anchor addresses and then hides each link whose category is
        /// empty.
        /// </summary>
        private void ConfigureUpdatesDropdown(string status)
        {
            if (string.IsNullOrEmpty(status))
            {
                updatesDropdown.Visible = false;
                return;
            }

            DeviceInfo_Updates updatesObj = new JavaScriptSerializer().Deserialize<DeviceInfo_Updates>(status);

            if (updatesObj.CriticalUpdates.Count == 0 &&
                updatesObj.SecurityUpdates.Count == 0 &&
                updatesObj.ServicePacks.Count == 0 &&
                updatesObj.UpdateRollups.Count == 0 &&
                updatesObj.Updates.Count == 0 &&
                updatesObj.DefinitionUpdates.Count == 0 &&
                updatesObj.Drivers.Count == 0 &&
                updatesObj.FeaturePacks.Count == 0 &&
                updatesObj.Tools.Count == 0)
            {
                updatesDropdown.Visible = false;
                return;
            }

            // Each link leads to its kind's list on this page; a bare "#list" would be resolved against this control's folder.
            // The fragment is taken from the link, whose address view state keeps, so a rebind after a command gives the same address.
            foreach (var link in updatesDropdown.Controls.OfType<System.Web.UI.HtmlControls.HtmlAnchor>())
                link.HRef = Request.RawUrl + link.HRef.Substring(link.HRef.IndexOf('#'));

            // Each link is hidden when its own category is empty, so the dropdown offers only
            // categories that have entries.
            if (updatesObj.CriticalUpdates.Count == 0)
            {
                criticalUpdatesLink.Visible = false;
            }

            if (updatesObj.DefinitionUpdates.Count == 0)
            {
                definitionUpdatesLink.Visible = false;
            }

            if (updatesObj.Drivers.Count == 0)
            {
                driversLink.Visible = false;
            }

            if (updatesObj.FeaturePacks.Count == 0)
            {
                featurePacksLink.Visible = false;
            }

            if (updatesObj.SecurityUpdates.Count == 0)
            {
                securityUpdatesLink.Visible = false;
            }

            if (updatesObj.ServicePacks.Count == 0)
            {
                servicePacksLink.Visible = false;
            }

            if (updatesObj.Tools.Count == 0)
            {
                toolsLink.Visible = false;
            }

            if (updatesObj.UpdateRollups.Count == 0)
            {
                updateRollupsLink.Visible = false;
            }

            if (updatesObj.Updates.Count == 0)
            {
                updatesLink.Visible = false;
            }
        }

        /// <summary>
        /// Draws a pie of the non-empty update categories. Without data or entries it returns early
        /// and the chart stays hidden as FillData left it.
        /// </summary>
        private void BindChart(string status)
        {
            if (string.IsNullOrEmpty(status))
                return;

            DeviceInfo_Updates updatesObj = new JavaScriptSerializer().Deserialize<DeviceInfo_Updates>(status);

            if (updatesObj.CriticalUpdates.Count == 0 &&
                updatesObj.SecurityUpdates.Count == 0 &&
                updatesObj.ServicePacks.Count == 0 &&
                updatesObj.UpdateRollups.Count == 0 &&
                updatesObj.Updates.Count == 0 &&
                updatesObj.DefinitionUpdates.Count == 0 &&
                updatesObj.Drivers.Count == 0 &&
                updatesObj.FeaturePacks.Count == 0 &&
                updatesObj.Tools.Count == 0)
            {
                return;
            }

            UpdatesChart.Visible = true;
            // The width is 400 by default and is narrowed below when only Drivers, Tools or
            // Updates have entries.
            UpdatesChart.Width = 400;

            UpdatesChart.Series[0]["PieLabelStyle"] = "Outside";
            UpdatesChart.Series[0]["PieLineColor"] = "Black";
            UpdatesChart.Series[0].LabelBorderDashStyle = ChartDashStyle.NotSet;
            UpdatesChart.Series[0].BorderWidth = 1;
            UpdatesChart.Series[0].ChartType = SeriesChartType.Pie;
            UpdatesChart.ChartAreas["ChartArea1"].Area3DStyle.Enable3D = true;

            // The narrow width applies when every category except Drivers, Tools and Updates is
            // empty; for example, 2 drivers and 1 tool give a chart 300 wide.
            if (updatesObj.CriticalUpdates.Count == 0 &&
                updatesObj.DefinitionUpdates.Count == 0 &&
                updatesObj.FeaturePacks.Count == 0 &&
                updatesObj.SecurityUpdates.Count == 0 &&
                updatesObj.ServicePacks.Count == 0 &&
                updatesObj.UpdateRollups.Count == 0)
            {
                UpdatesChart.Width = 300;
            }

            // There is one slot per category. Slots are filled in order without gaps through
            // index: for example, Critical 3 and Drivers 1 put "Critical Updates(3)"/3 in slot 0
            // and "Drivers(1)"/1 in slot 1, index ends at 2, and the later slots keep null and 0.
            string[] points = new string[9];
            int[] integerValues = new int[9];

            int index = 0;
            if (updatesObj.CriticalUpdates.Count > 0)
            {
                points[index] = string.Format("Critical Updates({0})", updatesObj.CriticalUpdates.Count);
                integerValues[index] = updatesObj.CriticalUpdates.Count;
                index++;
            }

            if (updatesObj.DefinitionUpdates.Count > 0)
            {
                points[index] = string.Format("Definition Updates({0})", updatesObj.DefinitionUpdates.Count);
                integerValues[index] =updatesObj.DefinitionUpdates.Count;
                index++;
            }

            if (updatesObj.Drivers.Count > 0)
            {
                points[index] = string.Format("Drivers({0})", updatesObj.Drivers.Count);
                integerValues[index] = updatesObj.Drivers.Count;
                index++;
            }

            if (updatesObj.FeaturePacks.Count > 0)
            {
                points[index] = string.Format("Feature Packs({0})", updatesObj.FeaturePacks.Count);
                integerValues[index] = updatesObj.FeaturePacks.Count;
                index++;
            }

            if (updatesObj.SecurityUpdates.Count > 0)
            {
                points[index] = string.Format("Security Updates({0})", updatesObj.SecurityUpdates.Count);
                integerValues[index] = updatesObj.SecurityUpdates.Count;
                index++;
            }

            if (updatesObj.ServicePacks.Count > 0)
            {
                points[index] = string.Format("Service Packs({0})", updatesObj.ServicePacks.Count);
                integerValues[index] = updatesObj.ServicePacks.Count;
                index++;
            }

            if (updatesObj.Tools.Count > 0)
            {
                points[index] = string.Format("Tools({0})", updatesObj.Tools.Count);
                integerValues[index] = updatesObj.Tools.Count;
                index++;
            }

            if (updatesObj.UpdateRollups.Count > 0)
            {
                points[index] = string.Format("Update Rollups({0})", updatesObj.UpdateRollups.Count);
                integerValues[index] = updatesObj.UpdateRollups.Count;
                index++;
            }

            if (updatesObj.Updates.Count > 0)
            {
                points[index] = string.Format("Updates({0})", updatesObj.Updates.Count);
                integerValues[index] = updatesObj.Updates.Count;
                index++;
            }

            // The labels become the X values and integerValues the single Y set; all nine slots
            // are passed as they stand.
            UpdatesChart.Series[0].Points.DataBindXY(points, new[] { integerValues });
        }

        /// <summary>
        /// The six pending labels are hidden first, so only the status checks at the end can show
        /// them. A denied role shows NoInfo and disables the boxes. IoT-enabled devices read their
        /// state from the twin, and others read it from the reported JSON.
        /// </summary>
        private void BindFirewallData(string status, DeviceInfo device, DeviceTwin twin)
        {
            EnablingDomainLabel.Visible = false;
            DisablingDomainLabel.Visible = false;
            EnablingPrivateLabel.Visible = false;
            DisablingPrivateLabel.Visible = false;
            EnablingPublicLabel.Visible = false;
            DisablingPublicLabel.Visible = false;

            var accessType = PeerRoleHelper.GetRoleAccess("Devices", "firewall_access");
            if (accessType != RoleAccessType.Allow && accessType != RoleAccessType.Undefined)
            {
                BindFirewallNoInfoData();
                return;
            }

            DeviceInfo_Firewall firewall;

            if (device.IoTEnabled)
            {
                firewall = GetFirewallInfo(twin);
            }
            else
            {
                if (string.IsNullOrEmpty(status))
                {
                    BindFirewallNoInfoData();
                    return;
                }
                firewall = new JavaScriptSerializer().Deserialize<DeviceInfo_Firewall>(status);
            }

            if (firewall == null)
            {
                BindFirewallNoInfoData();
                return;
            }

            // Domain state is nullable, and null means the device reported no domain profile; the
            // other two are plain booleans.
            DomainNetworksCheckbox.Checked = firewall.IsDomainNetworksEnabled == true;
            PrivateNetworksCheckbox.Checked = firewall.IsHomeOrWorkNetworksEnabled;
            PublicNetworksCheckbox.Checked = firewall.IsPublicNetworksEnabled;

            // The overall status needs every reported profile to be on, and without domain data
            // only private and public count. For example, domain null with private and public true
            // gives "Ok", while domain false gives "Disabled".
            if (firewall.IsDomainNetworksEnabled != null)
            {
                NoDomainLabel.Visible = false;

                if (firewall.IsDomainNetworksEnabled == true && firewall.IsHomeOrWorkNetworksEnabled &&
                    firewall.IsPublicNetworksEnabled)
                    FirewallLabel.Text = GetLocalResourceObject("Ok").ToString();
                else
                    FirewallLabel.Text = GetLocalResourceObject("Disabled").ToString();
            }
            else
            {
                // With no domain profile the domain box is disabled and the no-domain note is
                // shown in its place.
                NoDomainLabel.Visible = true;
                DomainNetworksCheckbox.Enabled = false;

                if (firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled)
                    FirewallLabel.Text = GetLocalResourceObject("Ok").ToString();
                else
                    FirewallLabel.Text = GetLocalResourceObject("Disabled").ToString();
            }

            // Pending changes are read from the twin's desired and reported properties for
            // IoT-enabled devices, and from queued agent commands for the rest.
            if (device.IoTEnabled)
            {
                ShowFirewallIoTMessageStatus(device.ID, twin);
                return;
            }

            ShowFirewallCommandsStatus(device.ID);
        }

        /// <summary>
        /// Returns null when the twin has no domain status key, which BindFirewallData treats as no
        /// info. Values are compared with bool's text "True": "True" gives true, and "False" or an
        /// absent value gives false. Only the domain value becomes null, when it is empty.
        /// </summary>
        public DeviceInfo_Firewall GetFirewallInfo(DeviceTwin twin)
        {
            if (twin.ReportedProperties.All(p => p.Key != "FirewallDomainNetworksStatus"))
                return null;

            return new DeviceInfo_Firewall()
            {
                IsDomainNetworksEnabled = string.IsNullOrEmpty(twin.GetReportedProperty("FirewallDomainNetworksStatus")) ? (bool?)null : twin.GetReportedProperty("FirewallDomainNetworksStatus") == true.ToString(),
                IsHomeOrWorkNetworksEnabled = twin.GetReportedProperty("FirewallPrivateNetworksStatus") == true.ToString(),
                IsPublicNetworksEnabled = twin.GetReportedProperty("FirewallPublicNetworksStatus") == true.ToString()
            };
        }

        /// <summary>
        /// For each profile, the enabling label shows when the desired value is "True" but the
        /// reported one is not, and the disabling label shows when the desired value is "False" but
        /// the reported one is not. For example, desired "True" and reported "False" show
        /// EnablingDomainLabel.
        /// </summary>
        public void ShowFirewallIoTMessageStatus(int deviceId, DeviceTwin twin)
        {
            try
            {
                // A null twin is turned into an error message; the labels then stay as
                // BindFirewallData left them.
                if (twin == null)
                    throw new Exception("Twin is null or Azure Hub Connection is failed");

                EnablingDomainLabel.Visible = twin.GetDesiredProperty("FirewallDomainNetworksStatus") == true.ToString() &&
                    twin.GetReportedProperty("FirewallDomainNetworksStatus") != true.ToString();

                DisablingDomainLabel.Visible = twin.GetDesiredProperty("FirewallDomainNetworksStatus") == false.ToString() &&
                    twin.GetReportedProperty("FirewallDomainNetworksStatus") != false.ToString();

                EnablingPrivateLabel.Visible = twin.GetDesiredProperty("FirewallPrivateNetworksStatus") == true.ToString() &&
                    twin.GetReportedProperty("FirewallPrivateNetworksStatus") != true.ToString();

                DisablingPrivateLabel.Visible = twin.GetDesiredProperty("FirewallPrivateNetworksStatus") == false.ToString() &&
                    twin.GetReportedProperty("FirewallPrivateNetworksStatus") != false.ToString();

                EnablingPublicLabel.Visible = twin.GetDesiredProperty("FirewallPublicNetworksStatus") == true.ToString() &&
                    twin.GetReportedProperty("FirewallPublicNetworksStatus") != true.ToString();

                DisablingPublicLabel.Visible = twin.GetDesiredProperty("FirewallPublicNetworksStatus") == false.ToString() &&
                    twin.GetReportedProperty("FirewallPublicNetworksStatus") != false.ToString();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Can't get Firewall IoT Message Status", ex);
            }
        }

        /// <summary>
        /// Reads the device's queued commands, keeps the SetFirewallStatusCommand ones by full type
        /// name and deserializes each one. For every kind present, the pending label shows, the
        /// box's input gets a disabled attribute and its check shows the target state.
        /// </summary>
        public void ShowFirewallCommandsStatus(int deviceId)
        {
            var allcommand = ES.Services.WindowsAgent.GetDeviceCommandsByDeviceId(deviceId).Select(dc => new TalleRex.Providers.WinAgent.AgentCommand
            {
                Id = dc.ID,
                CommandType = dc.CommandType,
                SerializedContent = dc.SerializedContent
            }).ToArray();

            var setFirewallCommand = new SetFirewallStatusCommand();
            var commands = allcommand.Where(command => command.CommandType == setFirewallCommand.GetType().FullName).ToArray();

            var setFirewallCommands = new List<SetFirewallStatusCommand>();
            foreach (var command in commands)
            {
                var getInfoCommand = new JavaScriptSerializer().Deserialize<SetFirewallStatusCommand>(command.SerializedContent);
                setFirewallCommands.Add(getInfoCommand);
            }

            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.DisableDomainNetworks))
            {
                DisablingDomainLabel.Visible = true;
                DomainNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                DomainNetworksCheckbox.Checked = false;
            }

            // The enable checks run after the matching disable checks, so when both are queued for
            // a profile the box ends up checked and both labels show.
            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.EnableDomainNetworks))
            {
                EnablingDomainLabel.Visible = true;
                DomainNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                DomainNetworksCheckbox.Checked = true;
            }

            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.DisablePrivateNetworks))
            {
                DisablingPrivateLabel.Visible = true;
                PrivateNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                PrivateNetworksCheckbox.Checked = false;
            }

            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.EnablePrivateNetworks))
            {
                EnablingPrivateLabel.Visible = true;
                PrivateNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                PrivateNetworksCheckbox.Checked = true;
            }

            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.DisablePublicNetworks))
            {
                DisablingPublicLabel.Visible = true;
                PublicNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                PublicNetworksCheckbox.Checked = false;
            }

            if (setFirewallCommands.Any(command => command.Command == FirewallCommand.EnablePublicNetworks))
            {
                EnablingPublicLabel.Visible = true;
                PublicNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
                PublicNetworksCheckbox.Checked = true;
            }
        }

        /// <summary>
        /// Shows NoInfo and disables all three profile boxes; used when the role is denied or no
        /// firewall data can be read.
        /// </summary>
        private void BindFirewallNoInfoData()
        {
            FirewallLabel.Text = GetLocalResourceObject("NoInfo").ToString();
            DomainNetworksCheckbox.Enabled = false;
            PublicNetworksCheckbox.Enabled = false;
            PrivateNetworksCheckbox.Enabled = false;
        }

        /// <summary>
        /// Binds the container found at _data[prop]. When the section is absent, a single JProperty
        /// "Info" holding the NoDataYet resource is bound instead, so the table shows one
        /// name/value row. If the value is not a container, the cast gives null and the repeater
        /// renders no items.
        /// </summary>
        private void BindData(string prop, System.Web.UI.WebControls.Repeater repeater)
        {
            if (_data != null && _data.SelectToken(prop) != null)
            {
                JContainer container = _data[prop] as JContainer;
                repeater.DataSource = container;
            }
            else
            {
                var noDataYet = new List<JProperty>();
                noDataYet.Add(new JProperty("Info", GetLocalResourceObject("NoDataYet").ToString()));
                repeater.DataSource = noDataYet;
            }

            repeater.DataBind();
        }

        /// <summary>
        /// Builds the edit_user address in the current package, carrying the account, the current
        /// item and Context=User.
        /// </summary>
        public string GetUserEditUrl(string accountId)
        {
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "edit_user",
                "AccountID=" + accountId, "ItemID=" + PanelRequest.ItemID.ToString(), "Context=User");
        }

        /// <summary>
        /// Same as the one-name overload but one level deeper. Its fallback is one row that itself
        /// holds the Info property, matching sections whose items are objects, such as the list of
        /// disks.
        /// </summary>
        private void BindData(string prop1, string prop2, System.Web.UI.WebControls.Repeater repeater)
        {
            if (_data != null && _data.SelectToken(prop1) != null && _data[prop1].SelectToken(prop2) != null)
            {
                JContainer container = _data[prop1][prop2] as JContainer;
                repeater.DataSource = container;
            }
            else
            {
                var noDataYet = new List<List<JProperty>>();
                noDataYet.Add(new List<JProperty>());
                noDataYet[0].Add(new JProperty("Info", GetLocalResourceObject("NoDataYet").ToString()));
                repeater.DataSource = noDataYet;
            }

            repeater.DataBind();
        }

        /// <summary>
        /// Casts the bound item to JProperty, so it only works for property items like those in the
        /// fallback rows; any other item type throws.
        /// </summary>
        public string GetName(object obj)
        {
            return ((JProperty)obj).Name;
        }

        /// <summary>
        /// Returns the property value's text; the JProperty cast rule of GetName applies here too.
        /// </summary>
        public string GetValue(object obj)
        {
            return (((JProperty)obj).Value).ToString();
        }

        /// <summary>
        /// Walks the tree depth-first and removes every property whose name is in fields. Matches
        /// are collected and removed only after the loop, so the children being enumerated are not
        /// changed during the walk. The recursion also enters each JProperty, whose child is its
        /// value, and so reaches nested objects and arrays. A token that is not a container ends
        /// that branch.
        /// </summary>
        private void removeFields(JToken token, string[] fields)
        {
            JContainer container = token as JContainer;
            if (container == null) return;

            List<JToken> removeList = new List<JToken>();
            foreach (JToken el in container.Children())
            {
                JProperty p = el as JProperty;
                if (p != null && fields.Contains(p.Name))
                {
                    removeList.Add(el);
                }
                removeFields(el, fields);
            }

            foreach (JToken el in removeList)
            {
                el.Remove();
            }
        }

        /// <summary>
        /// True while the last heartbeat plus 305 seconds is not earlier than the server's local
        /// time; for example, a heartbeat at 10:00:00 counts as online through 10:05:05.
        /// </summary>
        protected bool IsDeviceOnline(DateTime dt)
        {
            return (dt.AddSeconds(305) >= DateTime.Now);
        }

        /// <summary>
        /// Runs after Page_Load has blanked the iframe, so the address set here shows only in this
        /// response. An empty AccountID is recorded in the result and thrown, so the catch shows it
        /// through the message box.
        /// </summary>
        protected void btnScreenConnect_Click(object sender, EventArgs e)
        {
            var result = new TalleRex.Providers.Common.ResultObject();
            try
            {
                string accountId = Request.QueryString["AccountID"].ToString();
                if (string.IsNullOrEmpty(accountId))
                {
                    result.ErrorCodes.Add("AccountId is null or empty.");
                    throw new ArgumentNullException("accountId");
                }

                iframeScreenConnect.Src = EditUrl("Id", accountId, "device_screen_connect",
                    "SpaceID=" + PanelRequest.SpaceID, "ItemID=" + PanelRequest.ItemID);
            }
            catch (Exception ex)
            {
                result.AddError(ex.Message, ex);
                messageBox.ShowMessage(result, "ScreenConnect", "ScreenConnect");
            }
        }

        /// <summary>
        /// The rendered input is disabled at once so it cannot be toggled again while the change is
        /// pending. The device is fetched fresh to choose the path. IoT-enabled devices get the
        /// desired twin property "True" or "False" and no label here; the difference from the
        /// reported value shows on the next full bind. Other devices get a firewall command and the
        /// matching pending label.
        /// </summary>
        protected void DomainNetworksCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            DomainNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
            int deviceId = DeviceId;
            var device = ES.Services.WindowsAgent.GetDeviceById(deviceId, false);

            if (device.IoTEnabled)
            {
                var item = new TwinProperty("FirewallDomainNetworksStatus", DomainNetworksCheckbox.Checked.ToString());
                ES.Services.WindowsAgent.UpdateIoTDesiredProperies(deviceId, new TwinProperty[] { item });
                return;
            }

            EnablingDomainLabel.Visible = DomainNetworksCheckbox.Checked;
            FirewallCommand commandType;
            if (DomainNetworksCheckbox.Checked)
            {
                commandType = FirewallCommand.EnableDomainNetworks;
                EnablingDomainLabel.Visible = true;
            }
            else
            {
                commandType = FirewallCommand.DisableDomainNetworks;
                DisablingDomainLabel.Visible = true;
            }

            ES.Services.WindowsAgent.SendFirewallCommand(deviceId, commandType);
        }

        /// <summary>
        /// Same flow as the domain handler, applied to the private network profile and its twin
        /// key.
        /// </summary>
        protected void PrivateNetworksCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            PrivateNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
            int deviceId = DeviceId;
            var device = ES.Services.WindowsAgent.GetDeviceById(deviceId, false);

            if (device.IoTEnabled)
            {
                var item = new TwinProperty("FirewallPrivateNetworksStatus", PrivateNetworksCheckbox.Checked.ToString());
                ES.Services.WindowsAgent.UpdateIoTDesiredProperies(deviceId, new TwinProperty[] { item });
                return;
            }

            FirewallCommand commandType;
            if (PrivateNetworksCheckbox.Checked)
            {
                commandType = FirewallCommand.EnablePrivateNetworks;
                EnablingPrivateLabel.Visible = true;
            }
            else
            {
                commandType = FirewallCommand.DisablePrivateNetworks;
                DisablingPrivateLabel.Visible = true;
            }
            ES.Services.WindowsAgent.SendFirewallCommand(deviceId, commandType);
        }

        /// <summary>
        /// Same flow as the domain handler, applied to the public network profile and its twin key.
        /// </summary>
        protected void PublicNetworksCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            PublicNetworksCheckbox.InputAttributes.Add("disabled", "disabled");
            int deviceId = DeviceId;
            var device = ES.Services.WindowsAgent.GetDeviceById(deviceId, false);

            if (device.IoTEnabled)
            {
                var item = new TwinProperty("FirewallPublicNetworksStatus", PublicNetworksCheckbox.Checked.ToString());
                ES.Services.WindowsAgent.UpdateIoTDesiredProperies(deviceId, new TwinProperty[] { item });
                return;
            }

            FirewallCommand commandType;
            if (PublicNetworksCheckbox.Checked)
            {
                commandType = FirewallCommand.EnablePublicNetworks;
                EnablingPublicLabel.Visible = true;
            }
            else
            {
                commandType = FirewallCommand.DisablePublicNetworks;
                DisablingPublicLabel.Visible = true;
            }
            ES.Services.WindowsAgent.SendFirewallCommand(deviceId, commandType);
        }

        /// <summary>
        /// The selected value is parsed and matched against the Command numbers; for example, "4"
        /// runs InstallUpdates, and the placeholder "0" falls to the warning.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            switch (int.Parse(ddlDeviceCommands.SelectedValue))
            {
                case (int)Command.RepairSettings:
                    RepairDeviceSettings();
                    break;
                case (int)Command.RebootDevice:
                    RebootDevice();
                    break;
                case (int)Command.InstallUpdates:
                    InstallUpdates();
                    break;
                case (int)Command.UpdateAgent:
                    UpdateAgent();
                    break;
                case (int)Command.DeleteDevice:
                    DeleteDevice();
                    break;
                case (int)Command.Unmap:
                    UnmapDrives();
                    break;
                case (int)Command.Remap:
                    RemapDrives();
                    break;
                case (int)Command.ReinstallScreenConnectClient:
                    ReinstallScreenConnectClient();
                    break;
                case (int)Command.SendLogs:
                    SendLogs();
                    break;

                case (int)Command.ResetAipSettings:
                    ResetAipSettings();
                    break;

                default:
                    ShowWarningMessage("COMMAND_NOT_SELECTED");
                    break;
            }
        }

        /// <summary>
        /// This and the command helpers below share one pattern: send the request, show success,
        /// then call FillData so the view is rebuilt with the new state, such as a queued install
        /// turning the updates label into "Updating". A failure shows the same resource key as an
        /// error.
        /// </summary>
        private void SendLogs()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.SendLogs(deviceId);
                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        private void ResetAipSettings()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.ResetAipSettings(deviceId);
                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Requests a settings repair for the device and rebinds; failures are shown under the
        /// repair key.
        /// </summary>
        protected void RepairDeviceSettings()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.RepairSettings(deviceId);
                messageBox.ShowSuccessMessage("DEVICES_REPAIR_SETTINGS");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("DEVICES_REPAIR_SETTINGS", ex);
            }
        }

        protected void RebootDevice()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.RebootDevice(deviceId);
                messageBox.ShowSuccessMessage("REBOOT_DEVICES");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REBOOT_DEVICES", ex);
            }
        }

        protected void InstallUpdates()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.InstallUpdates(deviceId);
                messageBox.ShowSuccessMessage("INSTALL_UPDATES");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("INSTALL_UPDATES", ex);
            }
        }

        protected void UpdateAgent()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.UpdateAgent(deviceId);
                messageBox.ShowSuccessMessage("UPDATE_AGENT");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("UPDATE_AGENT", ex);
            }
        }

        /// <summary>
        /// Only sends the delete command to the device. The following FillData redirects to the
        /// list once the device is already marked deleted.
        /// </summary>
        protected void DeleteDevice()
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.SendDeleteDeviceCommand(deviceId);
                messageBox.ShowSuccessMessage("DELETE_DEVICE");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("DELETE_DEVICE", ex);
            }
        }

        /// <summary>
        /// Reads DeviceId straight from the query string, which yields the same value as the
        /// DeviceId property.
        /// </summary>
        protected void UnmapDrives()
        {
            try
            {
                int deviceId = int.Parse(Request.QueryString["DeviceId"]);
                ES.Services.WindowsAgent.UnmapDrives(deviceId);
                messageBox.ShowSuccessMessage("UNMAP_DRIVES_AGENT");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("UNMAP_DRIVES_AGENT", ex);
            }
        }

        protected void RemapDrives()
        {
            try
            {
                int deviceId = int.Parse(Request.QueryString["DeviceId"]);
                ES.Services.WindowsAgent.RemapDrives(deviceId);
                messageBox.ShowSuccessMessage("REMAP_DRIVES_AGENT");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REMAP_DRIVES_AGENT", ex);
            }
        }

        protected void ReinstallScreenConnectClient()
        {
            try
            {
                int deviceId = int.Parse(Request.QueryString["DeviceId"]);
                ES.Services.WindowsAgent.ReinstallScreenConnectClient(deviceId);
                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                FillData();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        /// <summary>
        /// Fills the settings form from the device settings with policies applied. The AD password
        /// box is always emptied, so only the stored login is shown. A null last result leaves its
        /// status box empty; otherwise the localized Success or Error text is shown, with ":
        /// message" appended when a message exists.
        /// </summary>
        private void BindSettings(DeviceSettings settings, JToken systemInfo)
        {
            this.chkAdSyncEnabled.Checked = settings.AdEnabled;
            this.chkRemoteAdSsl.Checked = settings.AdLdapsEnabled;
            txtAdSyncPassword.Text = "";
            this.txtAdSyncLogin.Text = settings.AdLogin;
            this.chkSyncPasswords.Checked = settings.AdSyncPass;
            txtAdLastLoginStatus.Text = settings.AdLastLoginResult != null ? 
                (GetLocalizedString(settings.AdLastLoginResult == true ? "Success.Text" : "Error.Text") + (string.IsNullOrEmpty(settings.AdLastLoginMessage) ? "" : ": " + settings.AdLastLoginMessage)) : "";

            var package = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            // The Veeam fieldset follows the package quota
            // HostedSolution.DeviceBackupReportEnabled; the Veeam fields below are filled either
            // way.
            this.fieldsetVeeam.Visible = Utils.CheckQouta("HostedSolution.DeviceBackupReportEnabled", package);

            this.chkVeeamSyncEnabled.Checked = settings.VeeamEnabled;
            this.txtVeeamDatabase.Text = settings.VeeamDb;
            this.txtVeeamSever.Text = settings.VeeamServer;
            this.chkVeeamTrusted.Checked = settings.VeeamTrusted;
            this.txtVeeamLogin.Text = settings.VeeamLogin;
            this.txtVeeamPassword.Text = settings.VeeamPass;

            txtVeeamLastConnectStatus.Text = settings.VeeamLastConnectResult != null ?
                (GetLocalizedString(settings.VeeamLastConnectResult == true ? "Success.Text" : "Error.Text") + (string.IsNullOrEmpty(settings.VeeamLastConnectMessage) ? "" : ": " + settings.VeeamLastConnectMessage)) : "";
            // A null count leaves the box empty, which the save handler turns back into null.
            this.txtVeeamMinCopiesCount.Text = settings.VeeamMinCopiesCount != null ? 
                settings.VeeamMinCopiesCount.ToString() : null;
            this.txtVeeamMaxLastSeenDaysCount.Text = settings.VeeamMaxLastSeenDaysCount != null ?
                settings.VeeamMaxLastSeenDaysCount.ToString() : null;
            this.txtVeeamMinRestorePointsCount.Text = settings.VeeamMinRestorePointsCount != null ? 
                settings.VeeamMinRestorePointsCount.ToString() : null;

            this.chkAzureIoTDisabled.Checked = settings.AzureIotDisabled;

            if (systemInfo != null)
            {
                var diskLogicString = systemInfo["DisksLogical"]?.ToString();

                if (!string.IsNullOrEmpty(diskLogicString))
                {
                    var diskLogicalInfo =
                        new JavaScriptSerializer().Deserialize<DeviceInfo_DisksLogical>(diskLogicString);

                    if (diskLogicalInfo.Disks != null && diskLogicalInfo.Disks.Count > 0)
                    {
                        // Each logical disk becomes an item whose text is its caption and whose
                        // value is the caption's first character. The item is checked unless that
                        // letter is in ExcludedLowSpaceDrives; for example, caption "D:" with 'D'
                        // excluded gives an unchecked item with value "D".
                        this.cblLowDriveSpaceAlertDisks1.Items.AddRange(diskLogicalInfo.Disks.Select(o =>
                                new System.Web.UI.WebControls.ListItem { Text = o.Caption, Value = o.Caption[0].ToString(), Selected = !(settings?.ExcludedLowSpaceDrives?.Contains(o.Caption[0]) == true) })
                            .ToArray());
                        this.cblLowDriveSpaceAlertDisks1.DataBind();
                        // The fieldset appears only when the reported inventory lists at least one
                        // logical disk.
                        fieldsetLowDriveSpaceAlert.Visible = true;
                    }
                }
            }

            // Row visibility reads the checkboxes, so it must run after they are filled above.
            UpdateSettingsUi();
        }

        /// <summary>
        /// The AD rows follow the AD checkbox, and the Veeam rows follow the Veeam checkbox. Login
        /// and password rows need Veeam on and trusted off; for example, Veeam on with trusted on
        /// shows the server rows but hides login and password.
        /// </summary>
        private void UpdateSettingsUi()
        {
            rowAdSyncLogin.Visible = rowAdSyncPassword.Visible = rowAdLastLoginStatus.Visible = rowRemoteAdSsl.Visible = chkAdSyncEnabled.Checked;

            rowVeeamMinRestorePointsCount.Visible = divForceFullSync.Visible =
                rowVeeamMinCopiesCount.Visible = rowVeeamMaxLastSeenDaysCount.Visible = rowVeeamLastConnectStatus.Visible = rowVeeamTrusted.Visible =
                    rowVeeamServer.Visible = rowVeeamDatabase.Visible = chkVeeamSyncEnabled.Checked;
            rowVeeamPassword.Visible = rowVeeamLogin.Visible = 
                (chkVeeamSyncEnabled.Checked && !chkVeeamTrusted.Checked);
        }

        /// <summary>
        /// An invalid page, such as a count box failing its regular expression validator, returns
        /// without saving and leaves the validator messages to show.
        /// </summary>
        protected void btnUpdateDeviceSettings_OnClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            try
            {
                var deviceId = DeviceId;
                var curSettings = ES.Services.WindowsAgent.GetDeviceSettingsWithPolicies(deviceId);
                string password = string.Empty;
                // An empty pw means no new password was typed, so the stored AdPass is sent again
                // and saving other fields keeps it.
                if (string.IsNullOrEmpty(pw))
                {
                    password = curSettings.AdPass;
                }
                else
                {
                    password = pw;
                }

                // Every field is taken from the form. Unchecked disk items become excluded drive
                // letters, the reverse of BindSettings, so an unchecked "D" item saves 'D'. A
                // non-empty count box is parsed with int.Parse, and an empty one saves null.
                ES.Services.WindowsAgent.SetDeviceSettings(deviceId,
                    new DeviceSettings
                    {
                        AdEnabled = chkAdSyncEnabled.Checked,
                        AdLdapsEnabled = chkRemoteAdSsl.Checked,
                        AdLogin = txtAdSyncLogin.Text,
                        AdPass = password,
                        AdSyncPass = chkSyncPasswords.Checked,

                        VeeamEnabled = chkVeeamSyncEnabled.Checked,
                        VeeamServer = this.txtVeeamSever.Text,
                        VeeamDb = this.txtVeeamDatabase.Text,
                        VeeamTrusted = chkVeeamTrusted.Checked,
                        VeeamLogin = txtVeeamLogin.Text,
                        VeeamPass = txtVeeamPassword.Text,
                        VeeamMaxLastSeenDaysCount = !string.IsNullOrEmpty(this.txtVeeamMaxLastSeenDaysCount.Text) ? (int?)int.Parse(this.txtVeeamMaxLastSeenDaysCount.Text) : null,
                        VeeamMinCopiesCount = !string.IsNullOrEmpty(this.txtVeeamMinCopiesCount.Text) ? (int?)int.Parse(this.txtVeeamMinCopiesCount.Text) : null,
                        VeeamMinRestorePointsCount = !string.IsNullOrEmpty(this.txtVeeamMinRestorePointsCount.Text) ? (int?)int.Parse(this.txtVeeamMinRestorePointsCount.Text) : null,
                        ExcludedLowSpaceDrives = this.cblLowDriveSpaceAlertDisks1.Items.Cast<System.Web.UI.WebControls.ListItem>().Where(o => !o.Selected).Select(o => o.Value[0])
                            .ToArray(),

                        AzureIotDisabled = chkAzureIoTDisabled.Checked
                    });

                // After a successful save both last-result status boxes are emptied.
                txtAdLastLoginStatus.Text = txtVeeamLastConnectStatus.Text = string.Empty;
                messageBoxSettings.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception exception)
            {
                messageBoxSettings.ShowErrorMessage("REQUEST_COMPLETE", exception);
            }
        }

        /// <summary>
        /// This and the next three checkbox handlers only recompute row visibility from the current
        /// checkbox states.
        /// </summary>
        protected void chkAdSyncEnabled_OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateSettingsUi();
        }

        protected void chkVeeamSyncEnabled_OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateSettingsUi();
        }

        protected void chkVeeamTrusted_OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateSettingsUi();
        }

        protected void chkIoTEnabled_OnCheckedChanged(object sender, EventArgs e)
        {
            UpdateSettingsUi();
        }

        /// <summary>
        /// Requests a full backup sync for the device and reports the outcome in the settings
        /// message box.
        /// </summary>
        protected void btnForceVeeamFullSync_OnClick(object sender, EventArgs e)
        {
            try
            {
                var deviceId = DeviceId;

                ES.Services.WindowsAgent.ForceFullBackupSync(deviceId);

                this.messageBoxSettings.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception exception)
            {
                this.messageBoxSettings.ShowErrorMessage("REQUEST_COMPLETE", exception);
            }
        }

        /// <summary>
        /// These numbers are both the item values in BindCommandDropDown and the switch labels in
        /// btnApply_Click, so both sides read the same member. No member is 0, which keeps the
        /// placeholder from running a command.
        /// </summary>
        private enum Command : int
        {
            RepairSettings = 2,
            RebootDevice = 3,
            InstallUpdates = 4,
            UpdateAgent = 5,
            DeleteDevice = 6,
            Unmap = 7,
            Remap = 8,
            ReinstallScreenConnectClient = 9,
            SendLogs = 10,
            ResetAipSettings = 12
        }

        /// <summary>
        /// Parsed on every read; a missing or non-numeric DeviceId throws, which the handlers that
        /// read it inside a try report as an error.
        /// </summary>
        private int DeviceId
        {
            get { return int.Parse(Request.QueryString["DeviceId"]); }
        }

        /// <summary>
        /// Saves the selected location id for the device; there is no rebind, so the list shows the
        /// selection as posted.
        /// </summary>
        protected void btnSetLocation_OnClick(object sender, EventArgs e)
        {
            try
            {
                int id = int.Parse(ddlOrganizationLocations.SelectedValue);

                ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(DeviceId, id, true);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("DEVICE_DETAILS_GET_LOCATIONS", ex);
            }
        }

        /// <summary>
        /// Sends the name box text as entered; the header literal keeps the old name on this
        /// response.
        /// </summary>
        protected void btnRenameDevice_Click(object sender, EventArgs e)
        {
            try
            {
                int deviceId = DeviceId;
                ES.Services.WindowsAgent.RenameDevice(deviceId, txtNewName.Text);
                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    /// <summary>
    /// The default variant's -1 is saved as null and any other id as itself; for example, "12"
    /// saves 12.
    /// </summary>
    protected void btnSetSettings_OnClick(object sender, EventArgs e)
        {
            try
            {
                ES.Services.WindowsAgent.SetDeviceWinAgentSettings(DeviceId,
                    int.Parse(ddlSettings.SelectedValue) != -1 ? (int?)int.Parse(ddlSettings.SelectedValue)
                        : null);

                ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}
