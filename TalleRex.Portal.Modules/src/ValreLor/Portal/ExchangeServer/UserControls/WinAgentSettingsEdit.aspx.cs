/*
 * Edits one Windows agent settings record in the portal. It loads the record, which is either
 * existing, copied, or new from defaults. It works out which settings a parent record locks, fills
 * the grid and form controls, and writes the form back through the enterprise-server service.
 * Binding, saving and the power handlers each fetch the record afresh through LoadCurrentSettings,
 * so the form only overlays values on a freshly loaded record. The trusted-sites list is kept in
 * ViewState between postbacks; the add, edit, delete and update handlers change it, and save
 * writes it into the record. Two static methods build the paged device table shown for the
 * template.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Belnetia;
using TalleRex.Providers.WinAgent;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace ValreLor.Portal.ExchangeServer.UserControls
{
    public partial class WinAgentSettingsEdit : TalleRexControlBase
    {
        /// <summary>
        /// Placeholder written into a secret text box when a secret is already stored, so the
        /// stored value is not put on the page. On save, a box still holding exactly this text
        /// leaves the stored secret unchanged.
        /// </summary>
        public const string PasswordTemplate = "5361ac01403f";

        /// <summary>
        /// Value of the "None" entry in the workspace and site drop-downs; save turns it back into
        /// null.
        /// </summary>
        private string None = "-";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Public entry point for the hosting page. The order matters: BindWindowsAgentSettings
        /// sets TrustedSitesList from the loaded record before BindTrustedSites binds the grid to
        /// it.
        /// </summary>
        public void BindSettings()
        {
            ModuleTitleName("SettingsWindowsAgentPolicy");
            BindWindowsAgentSettings();
            BindTrustedSites();
        }

        #region Properties

        /// <summary>
        /// Record to edit, read from the request. When it is 0 or less and CopyFromId is not set,
        /// LoadCurrentSettings starts a new record from the default settings.
        /// </summary>
        public int Id
        {
            get { return PanelRequest.GetInt("Id"); }
        }

        /// <summary>
        /// When greater than 0 it takes precedence over Id: the named record is loaded and turned
        /// into a new, unsaved copy.
        /// </summary>
        private int CopyFromId
        {
            get { return PanelRequest.GetInt("CopyFromId"); }
        }

        /// <summary>
        /// 0 means the page edits a top-level policy; any other value scopes the policy to that
        /// item.
        /// </summary>
        public int ItemId
        {
            get
            {
                return PanelRequest.ItemID;
            }
        }

        /// <summary>
        /// Used for the quota checks and the site lookup in BindWindowsAgentSettings.
        /// </summary>
        private int PackageId
        {
            get
            {
                return PanelSecurity.PackageId;
            }
        }

        #endregion

        #region Trusted Sites

        /// <summary>
        /// Add is enabled while the URL box is empty, and Update is enabled once the box holds
        /// text. After a form reset only Add is active; after EditItem fills the box only Update
        /// is.
        /// </summary>
        private void BindTrustedSites()
        {
            gvTrustedSites.DataSource = TrustedSitesList;
            gvTrustedSites.DataBind();
            btnAddTrustedSite.Enabled = string.IsNullOrEmpty(txtTrustedSiteUrl.Text);
            btnUpdateTrustedSite.Enabled = !string.IsNullOrEmpty(txtTrustedSiteUrl.Text);
        }

        /// <summary>
        /// The getter stores a new empty list in ViewState on first access and returns the stored
        /// instance. Add and Remove on the result therefore change what survives the postback
        /// without assigning it back.
        /// </summary>
        protected List<TrustedSite> TrustedSitesList
        {
            get { return ViewState["TrustedSitesList"] as List<TrustedSite> ?? (List<TrustedSite>)(ViewState["TrustedSitesList"] = new List<TrustedSite>()); }
            set { ViewState["TrustedSitesList"] = value; }
        }

        /// <summary>
        /// True when the request carries no item id.
        /// </summary>
        public bool IsTopLevelPolicy
        {
            get { return ItemId == 0; }
        }

        #endregion

        #region Administrative Templates
        /// <summary>
        /// Fills the controls from the loaded record. BindParent runs first, so the locked keys are
        /// known before the grid rows compute Enabled. The power checkboxes are set before
        /// UpdatePowerSettingsUi, which combines their checked and enabled states.
        /// </summary>
        private void BindWindowsAgentSettings()
        {
            var policies = LoadCurrentSettings();
            WinAgentSettings parent;
            var disabledKeys = BindParent(policies, out parent);

            // These sections are shown only for a top-level policy. The workspace row starts
            // hidden, and the item-level branch below may show it and its panel again.
            iotConnectionString.Visible = rowAllowUseCredentialsForPeers.Visible = IsTopLevelPolicy;
            colTSPrint.Visible = panTSPrint.Visible = IsTopLevelPolicy;
            colWarrantyInfo.Visible = panWarrantyInfo.Visible = rowLogAnalyticsRulesUrl.Visible = rowLogAnalyticsDependencyUrl.Visible = rowAnalyticsUrl32.Visible = rowLogAnalyticsUrl64.Visible = panLogAnalytics.Visible = colLogAnalytics.Visible = IsTopLevelPolicy;
            rowLogAnalyticsWorkspaceId.Visible = false;

            // Item level only, with no parent or a parent that has the integration flag on, and
            // only when the package quota allows it.
            if (!IsTopLevelPolicy && (parent == null || parent[WinAgentSettingsKey.LogAnalyticsIntegrationEnabled].BoolValue == true) && 
                Utils.CheckQouta("Mos.EnableAzureLogAnalytics", PackagesHelper.GetCachedPackageContext(PackageId)))
            {
                // The None entry is listed first, so the drop-down always offers a no-workspace
                // choice.
                var omsValues = new[] { new { Value = None, Text = GetLocalizedString("None.Text") } };

                // A null reply is treated as no workspaces.
                var omsWorkspaces = ES.Services.MicrosoftOnline.GetAzureOMSWorkspaces(ItemId) ?? new AzureOMSWorkspace[0];
                var omsWsValues = omsWorkspaces.Select(o => new { Value = o.CustomerId, Text = o.Name });

                // Union drops duplicates by value, because anonymous types compare field by field.
                // With two workspaces there are three entries and the row is shown; with none
                // there is just None and the row stays hidden.
                var omsAllValues = omsValues.Union(omsWsValues).ToArray();
                ddlLogAnalyticsWorkspaceId.DataSource = omsAllValues;
                ddlLogAnalyticsWorkspaceId.DataBind();

                colLogAnalytics.Visible = panLogAnalytics.Visible = rowLogAnalyticsWorkspaceId.Visible = omsAllValues.Length > 1;

                if (omsAllValues.Length > 1)
                {
                    // An empty stored workspace id selects the None entry.
                    ddlLogAnalyticsWorkspaceId.SelectedValue = string.IsNullOrEmpty(policies[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue) ? None : policies[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue;
                }
            }

            // Starts hidden; the branch below shows it only when at least one real site is found.
            rowBelnetiaSiteId.Visible = false;

            // The Belnetia site picker follows the same rule as the workspace picker: item-level
            // only, parent absent or Belnetia enabled, and the package quota must allow it.
            if (!IsTopLevelPolicy && 
                (parent == null || parent[WinAgentSettingsKey.SetupBelnetia].BoolValue == true) && 
                Utils.CheckQouta("Belnetia.SiteNumber", PackagesHelper.GetCachedPackageContext(PackageId)))
            {
                var belnetiaValues = new[] { new { Value = None, Text = GetLocalizedString("None.Text") } };
                // Requests all sites as one page: start row 0 and page size int.MaxValue.
                var sites = ES.Services.Belnetia.GetBelnetiaGSMSites(PackageId, null, null, null, 0, int.MaxValue);
                // A null reply becomes an empty page, so the Select below has items to enumerate.
                sites = sites ?? new GsmSitesPaged {Items = new List<GsmSite>()};
                var belnetiaWsValues = sites.Items.Select(o => new {Value = o.SiteId, Text = o.SiteName});

                var belnetiaAllValues = belnetiaValues.Union(belnetiaWsValues).ToArray();
                ddlBelnetiaSiteId.DataSource = belnetiaAllValues;
                ddlBelnetiaSiteId.DataBind();

                rowBelnetiaSiteId.Visible = belnetiaAllValues.Length > 1;

                if (belnetiaAllValues.Length > 1)
                {
                    // Same mapping as for the workspace: an empty stored site id selects None.
                    ddlBelnetiaSiteId.SelectedValue = string.IsNullOrEmpty(policies[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue) ? None : policies[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue;
                }
            }

            // Replaces any list kept from an earlier postback with the stored one, so rebinding
            // discards unsaved trusted-site edits.
            TrustedSitesList = policies[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>();

            // At top level a key is listed if it controls either its bool value or inheritance; at
            // item level it must control both. For example, a key that controls only inheritance
            // appears for the top-level policy but not for an item.
            var visibleKeys = (from o in WinAgentSettingsKey.Keys
                               where (IsTopLevelPolicy && (o.ConrolBoolValue || o.ConrolInheritance))
                                     || (!IsTopLevelPolicy && o.ConrolBoolValue && o.ConrolInheritance)
                               select o);

            // Each flag reads the record only when the key controls it, so Value is false for a
            // key with no bool value. Enabled is false for keys that BindParent locked.
            // SaveSettings later matches rows back to keys by Name.
            var settingRows = visibleKeys.Select(o => new
            {
                AllowUserControl = o.ConrolInheritance && policies[o].AllowUserControl == true,
                Value = o.ConrolBoolValue && policies[o].BoolValue == true,
                Name = policies[o].Key,
                o.ConrolBoolValue,
                o.ConrolInheritance,
                Enabled = !disabledKeys.Contains(o)
            });

            // we show AllowUserControl column only for Top Level WinAgentSettings
            var allowUserControlColumn = gvSettings.Columns.Cast<object>().Where(o => o is TemplateField).Cast<TemplateField>().First(o => o.HeaderText == "colAllowUserControl" || o.HeaderText == GetLocalizedString("colAllowUserControl.HeaderText"));
            // The column is matched by the raw key or by the localized text, because the next line
            // replaces the header with the localized text and a later rebind must still find it.
            // First throws if neither matches.
            allowUserControlColumn.Visible = IsTopLevelPolicy;
            allowUserControlColumn.HeaderText = GetLocalizedString("colAllowUserControl.HeaderText");

            gvSettings.DataSource = settingRows;
            gvSettings.DataBind();

            txtName.Text = policies.Name;
            // The name is editable only for AdministrativeTemplateApplower records that are
            // top-level, or that belong to an item and have no parent.
            txtName.Enabled = policies.Type == WinAgentSettingsType.AdministrativeTemplateApplower && (IsTopLevelPolicy || (!IsTopLevelPolicy && policies.ItemId != null && policies.ParentId == null));
            txtTSPrinterUrl.Text = policies[WinAgentSettingsKey.TsPrinterUrl].StringValue;
            txtTSScanUrl.Text = policies[WinAgentSettingsKey.TsScanUrl].StringValue;
            // A null IntValue prints as an empty string, because ToString on an empty nullable int
            // returns "".
            txtMaxUploadSize.Text = policies[WinAgentSettingsKey.MaxUploadSize].IntValue.ToString();
            txtUploadTime.Text = policies[WinAgentSettingsKey.UploadTimeout].IntValue.ToString();
            txtRemoteAppFolderName.Text = policies[WinAgentSettingsKey.RemoteAppFolderName].StringValue;
            txtWsusServer.Text = policies[WinAgentSettingsKey.WsusServerUrl].StringValue;
            txtScreenConnetUrl.Text = policies[WinAgentSettingsKey.ScreenConnectUrl].StringValue;
            txtScreenConnetUserName.Text = policies[WinAgentSettingsKey.ScreenConnectUserName].StringValue;
            BindMapiTypeDropDown();
            // A missing value selects "0". The drop-down values are enum numbers as strings, built
            // by the bind call just above.
            ddlMapiProfileType.SelectedValue = (policies[WinAgentSettingsKey.MapiProfileType].IntValue ?? 0).ToString();
            BindMapiExchangeCacheDropDown();
            ddlMapiExchangeCache.SelectedValue = (policies[WinAgentSettingsKey.MapiExchangeCache].IntValue ?? 0).ToString();
            txtEmailSignaturePrefix.Text = policies[WinAgentSettingsKey.EmailSignaturePrefix].StringValue;
            // Shows the placeholder instead of the stored secret whenever one exists.
            txtScreenConnetPassword.Text = !string.IsNullOrEmpty(policies[WinAgentSettingsKey.ScreenConnectPassword].StringValue) ? PasswordTemplate : string.Empty;
            chkAllowUseCredentialsForPeers.Checked = policies[WinAgentSettingsKey.AllowUseCredentialsForPeers].BoolValue ?? false;
            BindScreenSaverDropDown();
            ddlScreenSaver.SelectedValue = (policies[WinAgentSettingsKey.UsedScreenSaver].IntValue ?? 0).ToString();
            txtScreenSaverTimeOut.Text = (policies[WinAgentSettingsKey.ScreenSaveTimeOut].IntValue ?? 0).ToString();
            chkScreenSaverIsSecure.Checked = policies[WinAgentSettingsKey.ScreenSaverIsSecure].BoolValue ?? false;
            txtFederatedSearchFolderName.Text = policies[WinAgentSettingsKey.FederatedSearchFolderName].StringValue;
            txtLowSpaceAlert.Text = (policies[WinAgentSettingsKey.LowSpaceAlert].IntValue ?? 0).ToString();
            txtNumberOfDaysBeforeOrphaned.Text = (policies[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].IntValue ?? 0).ToString();
            iotConnectionString.SetValue(policies[WinAgentSettingsKey.AzureIoTHub].StringValue);
            // Interpolating a null IntValue leaves the box empty, and the matching Never box is
            // ticked only for a stored 0.
            txtPowerManagementSleepTimeout.Text = $"{policies[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue}";
            chkPowerManagementSleepTimeoutNever.Checked = policies[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue == 0;
            txtPowerManagementSleepTimeoutDCPower.Text = $"{policies[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue}";
            chkPowerManagementSleepTimeoutDCPowerNever.Checked = policies[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue == 0;
            txtPowerManagementDisplayTimeout.Text = $"{policies[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue}";
            chkPowerManagementDisplayTimeoutNever.Checked = policies[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue == 0;
            txtPowerManagementDisplayTimeoutDCPower.Text = $"{policies[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue}";
            chkPowerManagementDisplayTimeoutDCPowerNever.Checked = policies[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue == 0;
            UpdatePowerSettingsUi();
            txtLogAnalyticsUrl32.Text = policies[WinAgentSettingsKey.LogAnalyticsUrl32].StringValue;
            txtLogAnalyticsUrl64.Text = policies[WinAgentSettingsKey.LogAnalyticsUrl64].StringValue;
            txtLogAnalyticsDependencyUrl.Text = policies[WinAgentSettingsKey.LogAnalyticsDependencyUrl].StringValue;
            txtLogAnalyticsRulesUrl.Text = policies[WinAgentSettingsKey.LogAnalyticsRulesUrl].StringValue;
            txtWarrantyInfoHpApiKey.Text = policies[WinAgentSettingsKey.WarrantyInfoHpApiKey].StringValue;
            // Both secrets follow the placeholder rule, while the plain API key above is shown as
            // stored.
            txtWarrantyInfoHpApiSecret.Text = !string.IsNullOrEmpty(policies[WinAgentSettingsKey.WarrantyInfoHpApiSecret].StringValue) ? PasswordTemplate : string.Empty;
            txtGeolocationApiKey.Text = !string.IsNullOrEmpty(policies[WinAgentSettingsKey.GeolocationApiKey].StringValue) ? PasswordTemplate : string.Empty;
            windowsUpdateSettings.Value = policies[WinAgentSettingsKey.WindowsUpdateSettings].Value;
            internetZoneSettings.Value = policies[WinAgentSettingsKey.InternetZoneSettings].Value;
        }

        /// <summary>
        /// Returns the keys whose grid checkbox must be disabled, and disables or hides the related
        /// form inputs as it goes. A top-level policy has no parent, so nothing is locked there.
        /// Otherwise a key is locked when the parent's AllowUserControl is false or null.
        /// </summary>
        private IEnumerable<WinAgentSettingsKey> BindParent(WinAgentSettings current, out WinAgentSettings parent)
        {
            if (IsTopLevelPolicy)
            {
                parent = null;
                return Enumerable.Empty<WinAgentSettingsKey>();
            }

            var disabledSettings = new List<WinAgentSettingsKey>();
            // A Default record, or an item record with no ParentId, gets the default settings as
            // its parent. A record with a ParentId gets that record. A record with neither ItemId
            // nor ParentId serves as its own parent. For example, ItemId 7 with ParentId 12 loads
            // record 12, and ItemId 7 with no ParentId loads the defaults.
            parent = current.Type == WinAgentSettingsType.Default || (current.ItemId.HasValue && !current.ParentId.HasValue)
                ? ES.Services.WindowsAgent.GetWinAgentSettingsDefault()
                : current.ItemId.HasValue || current.ParentId.HasValue
                    ? current.ParentId.HasValue
                        ? ES.Services.WindowsAgent.GetWinAgentSettings(current.ParentId.Value)
                        : null
                    : current;
            if (parent != null)
            {
                // Each block below follows one pattern: when the parent does not allow user
                // control, the key joins the returned list and its inputs are disabled.
                if (parent[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.TsPrintEnabled);
                    txtTSPrinterUrl.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.TsScanEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.TsScanEnabled);
                    txtTSScanUrl.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.SetupO365].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.SetupO365);
                }

                if (parent[WinAgentSettingsKey.AutomaticallyDetectSettings].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.AutomaticallyDetectSettings);
                }

                if (parent[WinAgentSettingsKey.AutoUpdate].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.AutoUpdate);
                }

                if (parent[WinAgentSettingsKey.MapiProfile].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.MapiProfile);
                    ddlMapiProfileType.Enabled = false;
                    ddlMapiExchangeCache.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.EmailSignature].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.EmailSignature);
                    txtEmailSignaturePrefix.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.DriveMapping].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.DriveMapping);
                }

                // This key, LowSpaceAlert and NumberOfDaysBeforeOrphaned only disable their text
                // boxes and are not added to the list; trusted sites only hide the edit panel.
                if (parent[WinAgentSettingsKey.MaxUploadSize].AllowUserControl != true)
                {
                    txtMaxUploadSize.Enabled = false;
                    txtUploadTime.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.RemoteAppFolder].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.RemoteAppFolder);
                    txtRemoteAppFolderName.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.WsusServer].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.WsusServer);
                    txtWsusServer.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.ScreenConnectIntegration].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.ScreenConnectIntegration);
                    txtScreenConnetUrl.Enabled = false;
                    txtScreenConnetUserName.Enabled = false;
                    txtScreenConnetPassword.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.FederatedSearch].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.FederatedSearch);
                    txtFederatedSearchFolderName.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.LowSpaceAlert].AllowUserControl != true)
                {
                    txtLowSpaceAlert.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].AllowUserControl != true)
                {
                    txtNumberOfDaysBeforeOrphaned.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.TrustedSites].AllowUserControl != true)
                {
                    divTrustedSitesEdit.Visible = false;
                }

                // Geolocation is also locked when the key does not control inheritance at all.
                if (!WinAgentSettingsKey.GeolocationEnabled.ConrolInheritance || parent[WinAgentSettingsKey.GeolocationEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.GeolocationEnabled);
                }
                // The API key row is hidden whenever a parent exists, whatever the parent allows.
                rowGeolocationApiKey.Visible = false;

                if (parent[WinAgentSettingsKey.WindowsUpdateSettings].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.WindowsUpdateSettings);
                    windowsUpdateSettings.Visible = false;
                }

                if (parent[WinAgentSettingsKey.InternetZoneSettings].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.InternetZoneSettings);
                    internetZoneSettings.Visible = false;
                }
                if (parent[WinAgentSettingsKey.AzureInfoProtectionEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.AzureInfoProtectionEnabled);
                }
                if (parent[WinAgentSettingsKey.TelemetryEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.TelemetryEnabled);
                }
                if (parent[WinAgentSettingsKey.MicrosoftTeamsEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.MicrosoftTeamsEnabled);
                }
                if (parent[WinAgentSettingsKey.MimecastForOutlookEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.MimecastForOutlookEnabled);
                }
                if (parent[WinAgentSettingsKey.GoogleChromeEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.GoogleChromeEnabled);
                }
                if (parent[WinAgentSettingsKey.AcrobatReaderEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.AcrobatReaderEnabled);
                }
                if (parent[WinAgentSettingsKey.ScreenSaver].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.ScreenSaver);
                    ddlScreenSaver.Enabled = false;
                }
                if (parent[WinAgentSettingsKey.ScreenSaverIsSecureEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.ScreenSaverIsSecureEnabled);
                    chkScreenSaverIsSecure.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.ScreenSaverTimeOutEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.ScreenSaverTimeOutEnabled);
                    txtScreenSaverTimeOut.Enabled = false;
                }

                // Each power-timeout lock disables both the text box and its Never checkbox. The
                // Update...UI helpers then keep the text box disabled, because they require the
                // checkbox to be enabled.
                if (parent[WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.PowerManagementSleepTimeoutEnabled);
                    txtPowerManagementSleepTimeout.Enabled = chkPowerManagementSleepTimeoutNever.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.PowerManagementSleepTimeoutDCPowerEnabled);
                    txtPowerManagementSleepTimeoutDCPower.Enabled = chkPowerManagementSleepTimeoutDCPowerNever.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.PowerManagementDisplayTimeoutEnabled);
                    txtPowerManagementDisplayTimeout.Enabled = chkPowerManagementDisplayTimeoutNever.Enabled = false;
                }

                if (parent[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled].AllowUserControl != true)
                {
                    disabledSettings.Add(WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPowerEnabled);
                    txtPowerManagementDisplayTimeoutDCPower.Enabled = chkPowerManagementDisplayTimeoutDCPowerNever.Enabled = false;
                }
            }

            return disabledSettings;
        }

        /// <summary>
        /// Builds the record being edited, calling the service each time. CopyFromId wins over Id,
        /// and with neither set a new record is seeded from the default settings.
        /// </summary>
        private WinAgentSettings LoadCurrentSettings()
        {
            WinAgentSettings settings;

            // check if we need to copy the settings
            if (CopyFromId > 0)
            {
                // load copied settings and set Type to admin template as fresh copy
                settings = ES.Services.WindowsAgent.GetWinAgentSettings(CopyFromId);
                // A copy becomes a new unnamed template. Id 0 makes save create a record, ItemId
                // follows the current page scope (null at top level), and the parent link is
                // dropped.
                settings.Type = WinAgentSettingsType.AdministrativeTemplateApplower;
                settings.Name = null;
                settings.Id = 0;
                settings.ItemId = ItemId == 0 ? (int?)null : ItemId;
                settings.ParentId = null;
            }
            else if (Id > 0)
            {
                settings = ES.Services.WindowsAgent.GetWinAgentSettings(Id);
            }
            else
            {
                var parentSettings = ES.Services.WindowsAgent.GetWinAgentSettingsDefault();
                // The new record carries the page scope as ItemId before ApplyDefault takes values
                // from the default settings.
                settings = new WinAgentSettings() { Type = WinAgentSettingsType.AdministrativeTemplateApplower, ItemId = ItemId == 0 ? (int?)null : ItemId };
                settings.ApplyDefault(parentSettings);
            }

            // A record with no ItemId, viewed at item level, belongs to the top level. Its trusted
            // sites are flagged as inherited, and the add, edit and delete handlers match only
            // sites that are not inherited.
            if (!settings.ItemId.HasValue && !IsTopLevelPolicy)
            {
                var sites = settings[WinAgentSettingsKey.TrustedSites].Get<TrustedSite[]>();
                if (sites != null)
                {
                    foreach (var site in sites)
                    {
                        site.IsInherited = true;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Values are enum numbers as strings, so setting SelectedValue from the stored IntValue
        /// finds the item.
        /// </summary>
        private void BindScreenSaverDropDown()
        {
            ddlScreenSaver.Items.Clear();
            ddlScreenSaver.Items.Add(new ListItem("(None)", ((int)ScreenSaver.None).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("3D Text", ((int)ScreenSaver.ThreeDText).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("Blank", ((int)ScreenSaver.Blank).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("Bubbles", ((int)ScreenSaver.Bubbles).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("Mystify", ((int)ScreenSaver.Mystify).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("Photos", ((int)ScreenSaver.Photos).ToString()));
            ddlScreenSaver.Items.Add(new ListItem("Ribbons", ((int)ScreenSaver.Ribbons).ToString()));
        }

        private void BindMapiTypeDropDown()
        {
            ddlMapiProfileType.Items.Clear();
            ddlMapiProfileType.Items.Add(new ListItem("On Premise", ((int)MapiProfileType.ExchangeOnPremise).ToString()));
            ddlMapiProfileType.Items.Add(new ListItem("Office 365", ((int)MapiProfileType.Office365).ToString()));
        }

        /// <summary>
        /// Labels are localized by enum member name; values are enum numbers, as in the other
        /// drop-downs.
        /// </summary>
        private void BindMapiExchangeCacheDropDown()
        {
            ddlMapiExchangeCache.Items.Clear();
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.Default.ToString()), ((int)MapiExchangeCache.Default).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.None.ToString()), ((int)MapiExchangeCache.None).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.OneMonth.ToString()), ((int)MapiExchangeCache.OneMonth).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.ThreeMonth.ToString()), ((int)MapiExchangeCache.ThreeMonth).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.SixMonth.ToString()), ((int)MapiExchangeCache.SixMonth).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.OneYear.ToString()), ((int)MapiExchangeCache.OneYear).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.TwoYears.ToString()), ((int)MapiExchangeCache.TwoYears).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.ThreeYears.ToString()), ((int)MapiExchangeCache.ThreeYears).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.FourYears.ToString()), ((int)MapiExchangeCache.FourYears).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.FiveYears.ToString()), ((int)MapiExchangeCache.FiveYears).ToString()));
            ddlMapiExchangeCache.Items.Add(new ListItem(GetLocalizedString(MapiExchangeCache.All.ToString()), ((int)MapiExchangeCache.All).ToString()));
        }

        #endregion

        #region Trusted Sites
        /// <summary>
        /// Validates the CreateTrustedSite group first. A trimmed URL equal to an own,
        /// non-inherited site is skipped without a message, but the form is still reset and the
        /// grid rebound. Enum.Parse throws if the zone value is not a TrustedSiteZone name or
        /// number.
        /// </summary>
        public void btnAddTrustedSite_Click(object sender, EventArgs e)
        {
            Page.Validate("CreateTrustedSite");
            if (!Page.IsValid)
            {
                return;
            }
            if (!TrustedSitesList.Any(o => !o.IsInherited && o.Url == txtTrustedSiteUrl.Text.Trim()))
            {
                TrustedSitesList.Add(new TrustedSite
                {
                    Url = txtTrustedSiteUrl.Text.Trim(),
                    Comment = txtTrustedSiteComments.Text,
                    Zone = (TrustedSiteZone)Enum.Parse(typeof(TrustedSiteZone), ddlTrustedSiteZone.SelectedValue)
                });
            }
            txtTrustedSiteUrl.Text = string.Empty;
            txtTrustedSiteComments.Text = string.Empty;
            ddlTrustedSiteZone.SelectedValue = TrustedSiteZone.Trusted.ToString();
            BindTrustedSites();
        }

        protected void gvTrustedSites_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            var trustedSiteId = e.CommandArgument.ToString();
            // The command argument is the site URL, which also serves as its key. Only own sites
            // match, and First throws when none does.
            var site = TrustedSitesList.First(o => !o.IsInherited && o.Url == trustedSiteId);
            switch (e.CommandName)
            {
                case "DeleteItem":
                    TrustedSitesList.Remove(site);
                    // Clears the remembered edit key, so a later Update click returns early.
                    ViewState["TrustedSiteID"] = null;
                    txtTrustedSiteUrl.Text = string.Empty;
                    txtTrustedSiteComments.Text = string.Empty;
                    ddlTrustedSiteZone.SelectedValue = TrustedSiteZone.Trusted.ToString();
                    BindTrustedSites();
                    break;
                case "EditItem":
                    // Remembers the URL being edited for btnUpdateTrustedSite_Click, fills the
                    // form and swaps the buttons without rebinding the grid.
                    ViewState["TrustedSiteID"] = trustedSiteId;
                    txtTrustedSiteUrl.Text = site.Url;
                    txtTrustedSiteComments.Text = site.Comment;
                    ddlTrustedSiteZone.SelectedValue = site.Zone.ToString();
                    btnUpdateTrustedSite.Enabled = !string.IsNullOrEmpty(txtTrustedSiteUrl.Text);
                    btnAddTrustedSite.Enabled = string.IsNullOrEmpty(txtTrustedSiteUrl.Text);
                    break;
            }
        }
        #endregion

        #region Save Routine

        /// <summary>
        /// Starts from a fresh LoadCurrentSettings rather than from view state, so values not on
        /// the form keep what the loaded, copied or default record holds. It then overlays the grid
        /// and form values and sends the record to the service.
        /// </summary>
        public bool SaveSettings()
        {
            var settings = LoadCurrentSettings();

            // copy existing settings on save
            if (!IsTopLevelPolicy)
            {
                // Editing a top-level record from an item makes an item record. If the loaded
                // record was saved and has no parent, it becomes the parent, and Id 0 makes the
                // service create a new record; for example, Id 12 becomes ParentId 12 with Id 0.
                if (!settings.ItemId.HasValue)
                {
                    settings.ItemId = PanelRequest.ItemID;
                    if (!settings.ParentId.HasValue && settings.Id > 0)
                    {
                        settings.ParentId = settings.Id;
                        settings.Id = 0;
                    }
                }
            }

            foreach (GridViewRow row in gvSettings.Rows)
            {
                var settingNameLabel = (Label)row.FindControl("lbName");
                var value = (CheckBox)row.FindControl("chkValue");
                var enabled = (CheckBox)row.FindControl("chkEnabled");
                // Rows are matched to keys by the label text, which must equal the key Name.
                // GetValue then finds the stored value by that same name.
                var setting = WinAgentSettingsKey.Keys.First(o => o.Name == settingNameLabel.Text);
                var settingValue = settings.GetValue(settingNameLabel.Text);
                // Flags that a key does not control are stored as null rather than false.
                settingValue.BoolValue = !setting.ConrolBoolValue ? (bool?)null : value.Checked;
                settingValue.AllowUserControl = !setting.ConrolInheritance ? (bool?)null : enabled.Checked;
            }

            // Records of other types keep their stored name.
            if (settings.Type == WinAgentSettingsType.AdministrativeTemplateApplower)
            {
                settings.Name = txtName.Text;
            }

            settings[WinAgentSettingsKey.TsPrinterUrl].StringValue = txtTSPrinterUrl.Text;
            settings[WinAgentSettingsKey.TsScanUrl].StringValue = txtTSScanUrl.Text;
            settings[WinAgentSettingsKey.MaxUploadSize].IntValue = !string.IsNullOrEmpty(txtMaxUploadSize.Text) ? int.Parse(txtMaxUploadSize.Text) : (int?)null;
            settings[WinAgentSettingsKey.WsusServerUrl].StringValue = txtWsusServer.Text;
            // Boxes with an empty check store null when blank. This box,
            // NumberOfDaysBeforeOrphaned and the screen saver timeout are parsed directly, so
            // blank or non-numeric text makes int.Parse throw FormatException.
            settings[WinAgentSettingsKey.LowSpaceAlert].IntValue = int.Parse(txtLowSpaceAlert.Text);
            settings[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].IntValue = int.Parse(txtNumberOfDaysBeforeOrphaned.Text);
            settings[WinAgentSettingsKey.RemoteAppFolderName].StringValue = txtRemoteAppFolderName.Text;
            settings[WinAgentSettingsKey.EmailSignaturePrefix].StringValue = txtEmailSignaturePrefix.Text;
            settings[WinAgentSettingsKey.MapiProfileType].IntValue = int.Parse(ddlMapiProfileType.SelectedValue);
            settings[WinAgentSettingsKey.MapiExchangeCache].IntValue = int.Parse(ddlMapiExchangeCache.SelectedValue);
            settings[WinAgentSettingsKey.ScreenConnectUrl].StringValue = txtScreenConnetUrl.Text;
            settings[WinAgentSettingsKey.ScreenConnectUserName].StringValue = txtScreenConnetUserName.Text;
            settings[WinAgentSettingsKey.AllowUseCredentialsForPeers].BoolValue = chkAllowUseCredentialsForPeers.Checked;
            settings[WinAgentSettingsKey.UsedScreenSaver].IntValue = int.Parse(ddlScreenSaver.SelectedValue);
            settings[WinAgentSettingsKey.ScreenSaveTimeOut].IntValue = int.Parse(txtScreenSaverTimeOut.Text);
            settings[WinAgentSettingsKey.ScreenSaverIsSecure].BoolValue = chkScreenSaverIsSecure.Checked;
            settings[WinAgentSettingsKey.FederatedSearchFolderName].StringValue = txtFederatedSearchFolderName.Text;
            settings[WinAgentSettingsKey.AzureIoTHub].StringValue = iotConnectionString.GetValue(settings[WinAgentSettingsKey.AzureIoTHub].StringValue);
            settings[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue = !string.IsNullOrEmpty(txtPowerManagementSleepTimeout.Text) ? int.Parse(txtPowerManagementSleepTimeout.Text) : (int?)null;
            settings[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue = !string.IsNullOrEmpty(txtPowerManagementSleepTimeoutDCPower.Text) ? int.Parse(txtPowerManagementSleepTimeoutDCPower.Text) : (int?)null;
            settings[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue = !string.IsNullOrEmpty(txtPowerManagementDisplayTimeout.Text) ? int.Parse(txtPowerManagementDisplayTimeout.Text) : (int?)null;
            settings[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue = !string.IsNullOrEmpty(txtPowerManagementDisplayTimeoutDCPower.Text) ? int.Parse(txtPowerManagementDisplayTimeoutDCPower.Text) : (int?)null;
            settings[WinAgentSettingsKey.LogAnalyticsUrl32].StringValue = txtLogAnalyticsUrl32.Text;
            settings[WinAgentSettingsKey.LogAnalyticsUrl64].StringValue = txtLogAnalyticsUrl64.Text;
            settings[WinAgentSettingsKey.LogAnalyticsDependencyUrl].StringValue = txtLogAnalyticsDependencyUrl.Text;
            settings[WinAgentSettingsKey.LogAnalyticsRulesUrl].StringValue = txtLogAnalyticsRulesUrl.Text;
            // The "None" entry and an empty selection are both stored as null, so "no workspace"
            // has a single stored form. The Belnetia site id below follows the same rule.
            settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue = ddlLogAnalyticsWorkspaceId.SelectedValue == None || string.IsNullOrEmpty(ddlLogAnalyticsWorkspaceId.SelectedValue) ? null : ddlLogAnalyticsWorkspaceId.SelectedValue;
            settings[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue = ddlBelnetiaSiteId.SelectedValue == None || string.IsNullOrEmpty(ddlBelnetiaSiteId.SelectedValue) ? null : ddlBelnetiaSiteId.SelectedValue;

            // extensions
            settings[WinAgentSettingsKey.TrustedSites].Set(TrustedSitesList);
            // Only a changed box writes the secret. The unchanged placeholder keeps the stored
            // value, and an emptied box stores an empty string.
            if (txtScreenConnetPassword.Text != PasswordTemplate)
            {
                settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue = txtScreenConnetPassword.Text;
            }
            settings[WinAgentSettingsKey.UploadTimeout].IntValue = !string.IsNullOrEmpty(txtUploadTime.Text) ? int.Parse(txtUploadTime.Text) : (int?)null;
            settings[WinAgentSettingsKey.WarrantyInfoHpApiKey].StringValue = txtWarrantyInfoHpApiKey.Text;
            if (txtWarrantyInfoHpApiSecret.Text != PasswordTemplate)
            {
                settings[WinAgentSettingsKey.WarrantyInfoHpApiSecret].StringValue = txtWarrantyInfoHpApiSecret.Text;
            }
            if (txtGeolocationApiKey.Text != PasswordTemplate)
            {
                settings[WinAgentSettingsKey.GeolocationApiKey].StringValue = txtGeolocationApiKey.Text;
            }
            settings[WinAgentSettingsKey.WindowsUpdateSettings].Value = windowsUpdateSettings.Value;
            settings[WinAgentSettingsKey.InternetZoneSettings].Value = internetZoneSettings.Value;

            var id = ES.Services.WindowsAgent.CreateOrUpdateWinAgentSettings(settings);
            // Id is still 0 only for a record the service has just created. The single-argument
            // Redirect ends the response, so the browser goes to the new id's edit page with
            // created=true, and the return below runs only for updates.
            if (settings.Id == 0)
            {
                Response.Redirect(TalleRex.Portal.ExchangeServer.UserControls.WinAgentSettings.GetEditUrl(id, PanelRequest.ItemID, PanelRequest.SpaceID, null) + "&created=true");
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Applies the form to the site remembered by the EditItem command, and does nothing when
        /// no key is remembered. The site is looked up by its old URL, so the URL itself may be
        /// changed here.
        /// </summary>
        protected void btnUpdateTrustedSite_Click(object sender, EventArgs e)
        {
            Page.Validate("CreateTrustedSite");
            if (!Page.IsValid)
            {
                return;
            }
            if (ViewState["TrustedSiteID"] == null)
            {
                return;
            }
            var site = TrustedSitesList.First(o => !o.IsInherited && o.Url == (string)ViewState["TrustedSiteID"]);
            site.Url = txtTrustedSiteUrl.Text;
            site.Comment = txtTrustedSiteComments.Text;
            site.Zone = (TrustedSiteZone)Enum.Parse(typeof(TrustedSiteZone), ddlTrustedSiteZone.SelectedValue);
            txtTrustedSiteUrl.Text = string.Empty;
            txtTrustedSiteComments.Text = string.Empty;
            ddlTrustedSiteZone.SelectedValue = TrustedSiteZone.Trusted.ToString();
            BindTrustedSites();
        }

        /// <summary>
        /// Ticking Never writes 0. Unticking restores the stored value from a fresh load, or 900
        /// when that value is 0. A null stored value leaves the box empty.
        /// </summary>
        protected void chkPowerManagementSleepTimeoutNever_OnCheckedChanged(object sender, EventArgs e)
        {
            if (chkPowerManagementSleepTimeoutNever.Checked)
            {
                txtPowerManagementSleepTimeout.Text = "0";
            }
            else
            {
                int? restoreValue = LoadCurrentSettings()[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue;
                txtPowerManagementSleepTimeout.Text = (restoreValue == 0) ? ("900") : ($"{restoreValue}");
            }
            UpdateSleepTimeoutSettingsUI();
        }

        /// <summary>
        /// The text box is editable only when Never is unticked and the checkbox itself is enabled,
        /// so a parent lock set in BindParent also locks the text box.
        /// </summary>
        private void UpdateSleepTimeoutSettingsUI()
        {
            txtPowerManagementSleepTimeout.Enabled = !chkPowerManagementSleepTimeoutNever.Checked && chkPowerManagementSleepTimeoutNever.Enabled;
        }

        /// <summary>
        /// Same scheme for the battery-power sleep timeout, again falling back to 900 when the
        /// stored value is 0.
        /// </summary>
        protected void chkPowerManagementSleepTimeoutDCPowerNever_OnCheckedChanged(object sender, EventArgs e)
        {
            if (chkPowerManagementSleepTimeoutDCPowerNever.Checked)
            {
                txtPowerManagementSleepTimeoutDCPower.Text = "0";
            }
            else
            {
                int? restoreValue = LoadCurrentSettings()[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue;
                txtPowerManagementSleepTimeoutDCPower.Text = (restoreValue == 0) ? ("900") : ($"{restoreValue}");
            }
            UpdateSleepTimeoutDCPowerSettingsUI();
        }

        private void UpdateSleepTimeoutDCPowerSettingsUI()
        {
            txtPowerManagementSleepTimeoutDCPower.Enabled = !chkPowerManagementSleepTimeoutDCPowerNever.Checked && chkPowerManagementSleepTimeoutDCPowerNever.Enabled;
        }

        /// <summary>
        /// Display timeouts fall back to 600 instead of 900; for example, a stored 0 with Never
        /// unticked gives "600".
        /// </summary>
        protected void chkPowerManagementDisplayTimeoutNever_OnCheckedChanged(object sender, EventArgs e)
        {
            if (chkPowerManagementDisplayTimeoutNever.Checked)
            {
                txtPowerManagementDisplayTimeout.Text = "0";
            }
            else
            {
                int? restoreValue = LoadCurrentSettings()[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue;
                txtPowerManagementDisplayTimeout.Text = (restoreValue == 0) ? ("600") : ($"{restoreValue}");
            }
            UpdateDisplayTimeoutSettingsUI();
        }

        private void UpdateDisplayTimeoutSettingsUI()
        {
            txtPowerManagementDisplayTimeout.Enabled = !chkPowerManagementDisplayTimeoutNever.Checked && chkPowerManagementDisplayTimeoutNever.Enabled;
        }

        protected void chkPowerManagementDisplayTimeoutDCPowerNever_OnCheckedChanged(object sender, EventArgs e)
        {
            if (chkPowerManagementDisplayTimeoutDCPowerNever.Checked)
            {
                txtPowerManagementDisplayTimeoutDCPower.Text = "0";
            }
            else
            {
                int? restoreValue = LoadCurrentSettings()[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue;
                txtPowerManagementDisplayTimeoutDCPower.Text = (restoreValue == 0) ? ("600") : ($"{restoreValue}");
            }
            UpdateDisplayTimeoutDCPowerSettingsUI();
        }

        private void UpdateDisplayTimeoutDCPowerSettingsUI()
        {
            txtPowerManagementDisplayTimeoutDCPower.Enabled = !chkPowerManagementDisplayTimeoutDCPowerNever.Checked && chkPowerManagementDisplayTimeoutDCPowerNever.Enabled;
        }

        /// <summary>
        /// Runs after the values are bound, so each text box matches its checkbox.
        /// </summary>
        private void UpdatePowerSettingsUi()
        {
            UpdateSleepTimeoutSettingsUI();
            UpdateSleepTimeoutDCPowerSettingsUI();
            UpdateDisplayTimeoutSettingsUI();
            UpdateDisplayTimeoutDCPowerSettingsUI();
        }

        /// <summary>
        /// Static data source for the device table. It reads Id and ItemId from the request, and
        /// int.Parse throws if either is missing or not numeric. It pages with the filter's start
        /// row and page size, and builds one row per device, with the settings cache shared by all
        /// rows.
        /// </summary>
        public static PageDataTableModel GetDevicesDataSource(HttpContext arg)
        {
            var model = PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg).RestorePageSize();
            var settingsCache = new Dictionary<string, OrganizationDeviceSettings>();
            int templateId = int.Parse(arg.Request["Id"]);
            int itemId = int.Parse(arg.Request["ItemId"]);
            int pageSize = model.PageSize.Value;
            int from = model.StartRowIndex;

            var devices = ES.Services.WindowsAgent.GetDevicesPaged(itemId, model.FilterColumn, model.Query, model.SortColumn, from, pageSize, false, -1, templateId);

            // devices.Count supplies the total row count, while Items holds only the requested
            // page. Select is lazy, so BuildItem and the cache run when the rows are enumerated.
            return new PageDataTableModel(
                model,
                devices.Count,
                devices.Items.Select(o => new PageDataTableRowModel()
                {
                    Cells = BuildItem(o, settingsCache)
                }));
        }

        /// <summary>
        /// Builds two cells: a link to the device edit page labelled with the device name, and an
        /// empty text cell whose tooltip and CSS class show online status from the device settings
        /// and last heartbeat.
        /// </summary>
        private static List<PageDataTableCellModel> BuildItem(DeviceInfo device, Dictionary<string, OrganizationDeviceSettings> settingsCache)
        {
            // Looks up the settings through the shared cache by item id, setting id and device
            // type.
            var settings = DevicesHelper.GetOrganizationDeviceSettings(settingsCache, device.ItemID, device.SettingId, device.DeviceType);
            var helper = new DeviceInfoHelper();
            return new List<PageDataTableCellModel>
            {
                new DataTableHelper()
                .AddLink(
                    DevicesHelper.GetDeviceEditUrl(device.Guid.ToString(), device.ID, device.ItemID, "SpaceExchangeServer", device.PackageId),
                    x => x.WithText(device.Name)
                            .WithCssClass("text-break-word")
                )
                    .Build(),

                new DataTableHelper()
                .AddText(string.Empty, x => x
                        .WithTooltip(helper.GetOnlineStatusTooltip(settings, device.LastHeartbeat))
                        .WithCssClass(helper.GetOnlineStatus(settings, device.LastHeartbeat)),
                        true
                )
                    .Build()
            };
        }
    }
}
