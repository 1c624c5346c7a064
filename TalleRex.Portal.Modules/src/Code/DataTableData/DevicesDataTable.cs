/*
 * Builds one page of a device grid. GetDevicesPage normalises the paging values, asks
 * DevicesHelper for one page of devices and a total count, and turns each device into a row
 * through Map. Map parses the device's Info payload once into a DeviceInfoHelper. It then derives
 * icons, CSS status classes and tooltips from that payload, from fields on the device and from the
 * organization device settings resolved for it. A settings dictionary is created once per page
 * request and passed to every settings lookup. The order of the final cell list is the column
 * order of each row.
 */
namespace TalleRex.Portal.Code.DataTableData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EnterpriseServer;
    using Helpers;
    using global::TalleRex.Portal.Code.Helpers;
    using global::TalleRex.Portal.HostedSolution;
    using global::TalleRex.WebPortal.Code;
    using global::TalleRex.Providers.WinAgent;
    using global::TalleRex.WebPortal.Models;
    using global::TalleRex.WebPortal.Models.Filters;
    using OrganizationDeviceSettings = global::TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings;

    public class DevicesDataTable : ExchangeDataTable
    {
        readonly IconsHelper _iconsHelper;
        /// <summary>
        /// Used by GetDevicesPage for both the paged device query and the matching count.
        /// </summary>
        readonly DevicesHelper _helper;

        public DevicesDataTable() : base()
        {
            _helper = new DevicesHelper();
            // Resolves the package context for the current panel package through PackagesHelper's
            // cache and stores it in the inherited _cntx field.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            _iconsHelper = new IconsHelper(new OrganizationUsers());
        }

        public PageDataTableModel GetDevicesPage(DevicesFilter filter)
        {
            // Replaces the requested size with the value from the base class's UserPageSize. The
            // result is read with .Value below and in the paging model, so a null here would
            // throw.
            filter.PageSize = UserPageSize(filter.PageSize);

            var deauthorized = 0;

            var pageSize = filter.PageSize.Value;
            var startRow = filter.StartRowIndex;
            var userId = PanelSecurity.SelectedUserId;

            // With deauthorized fixed at 0 this sets Deauthorized to false. That flag is passed
            // only to the count query below.
            filter.Deauthorized = (deauthorized == 1);
            // Fetches at most pageSize devices starting at StartRowIndex, filtered by column and
            // query, status, online flag, property value and location, and ordered by
            // SortColumnWay.
            var devices = _helper.GetDevicesPaged(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.SortColumnWay,
                pageSize,
                startRow,
                filter.DeviceStatus,
                filter.OnlineOnly,
                "", "", filter.DevicePropertyValue,
                filter.OrganizationLocationId);

            // TotalItems in the paging model comes from this count. It receives ItemID,
            // FilterColumn, Query and the Deauthorized flag, but not the status, online, property
            // or location arguments given to the page query.
            var devicesCount = _helper.GetDevicesPagedCount(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.Deauthorized);

            // Lives for this one request and is handed to every GetOrganizationDeviceSettings call
            // together with each device's ItemID, SettingId and DeviceType.
            var settingsCache = new Dictionary<string, OrganizationDeviceSettings>();
            // ToList runs all mappings before the model is built, giving one row per device in the
            // order the page query returned them.
            var result = devices.Select(x => Map(x, DevicesHelper.GetOrganizationDeviceSettings(settingsCache, x.ItemID, x.SettingId, x.DeviceType), filter)).ToList();
            return new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = devicesCount, Page = filter.Page, PageSize = filter.PageSize.Value }, result);
        }

        /// <summary>
        /// Builds one row of 14 cells for a device. deviceSettings must not be null, because the
        /// ScreenConnect check reads ScreenConnectIntegrationEnabled from it directly. It also
        /// feeds the online, space and ScreenConnect status calls.
        /// </summary>
        private PageDataTableRowModel Map(DeviceInfo device, OrganizationDeviceSettings deviceSettings, DevicesFilter filter)
        {
            var deviceInfoHelper = new DeviceInfoHelper();
            // All later deviceInfoHelper calls (OS, antivirus, firewall, updates, agent version,
            // installed software) read the payload parsed here.
            deviceInfoHelper.DeserializeDeviceInfo(device.Info);

            var row = new PageDataTableRowModel();

            // The checkbox value is the device ID. It is pre-checked when that ID string appears
            // in filter.SelectedUsersIds, so a selection sent with the filter shows again on the
            // rebuilt page.
            var checkboxCell = new DataTableHelper()
                .AddInput("SelectedUsersIds", device.ID.ToString(), config =>
                {
                    config.WithInputType("checkbox")
                        .IsChecked(filter.SelectedUsersIds != null && filter.SelectedUsersIds.Contains(device.ID.ToString()));
                })
                .Build();

            var nameCell = new DataTableHelper()
                .AddLink(DevicesHelper.GetDeviceEditUrl(device.Guid.ToString(), device.ID, device.ItemID, filter.Pid, PanelSecurity.PackageId), config =>
                {
                    config.WithText(device.Name)
                        .WithCssClass("text-break-word");
                })
                .Build();

            // Left as an open builder because icons are appended only when their condition holds.
            // It is built during row assembly.
            var imagesCell = new DataTableHelper() { Nowrap = true };
            // OrganizationLocationId is nullable; a lifted comparison with null is false, so both
            // null and 0 skip the location icon.
            if (device.OrganizationLocationId > 0)
            {
                // One service call per located device. If it returns null, the ?. leaves the
                // tooltip null.
                var location = ES.Services.Organizations.GetOrganizationLocationFast(device.OrganizationLocationId.Value);
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/location16.png"), x =>
                {
                    x.WithAlt("Location").WithTooltip(location?.LocationName).WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.AzureAdJoined())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/azure_ad16.png"), x =>
                {
                    x.WithAlt("Azure AD").WithTooltip("Azure AD").WithCssClass("small-image");
                });
            }

            if (device.AdSyncEnabled)
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/as_e.png"), x =>
                {
                    x.WithAlt("").WithCssClass("small-image");
                });
            }
            if (device.VeeamEnabled)
            {

                // VeeamLastConnectResult has three states: true gives the success icon, false the
                // error icon with a message, and null the "No info" icon.
                if (device.VeeamLastConnectResult == true)
                {
                    imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/v_e.png"), x =>
                    {
                        x.WithAlt("").WithCssClass("small-image");
                    });
                }
                else if (device.VeeamLastConnectResult == false)
                {
                    // For example, message "Timeout" gives "Error: Timeout", and a null message
                    // gives just "Error".
                    var veeamLastConnectStatus = "Error" + (device.VeeamLastConnectMessage == null ? "" : ": " + device.VeeamLastConnectMessage);
                    imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/v_d.png"), x =>
                    {

                        x.WithAlt("Error").WithTooltip(veeamLastConnectStatus).WithCssClass("small-image");
                    });
                }
                else
                {
                    imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/v_n.png"), x =>
                    {
                        x.WithAlt("No info").WithTooltip("No info").WithCssClass("small-image");
                    });
                }
            }

            if (deviceInfoHelper.IsTssInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/tss_e.png"), x =>
                {
                    x.WithAlt("").WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.IsTspInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/tsp_e.png"), x =>
                {
                    x.WithAlt("").WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.IsLogAnaliticsInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/la_e.png"), x =>
                {
                    x.WithAlt("").WithCssClass("small-image");
                });
            }

            // The Office 365 icon takes precedence. The older-Office icon appears only when Office
            // 365 is absent and the caption is non-empty, and the caption then serves as both alt
            // text and tooltip.
            if (deviceInfoHelper.IsO365Installed())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/o365_official_16.png"), x =>
                {
                    x.WithAlt("Office 365").WithTooltip("Office 365").WithCssClass("small-image");
                });
            }
            else
            {
                var oldOffice = deviceInfoHelper.GetOldOfficeCaption();
                if (!string.IsNullOrEmpty(oldOffice))
                {
                    imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/o365_16.png"), x =>
                    {
                        x.WithAlt(oldOffice).WithTooltip(oldOffice).WithCssClass("small-image");
                    });
                }
            }

            if (deviceInfoHelper.IsAdobeAcrobatInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/adobe_16.png"), x =>
                {
                    x.WithAlt("Adobe Acrobat").WithTooltip("Adobe Acrobat").WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.IsChromeInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/chrome_16.png"), x =>
                {
                    x.WithAlt("Google Chrome").WithTooltip("Google Chrome").WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.IsTeamsInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/teams_16.png"), x =>
                {
                    x.WithAlt("Microsoft Teams").WithTooltip("Microsoft Teams").WithCssClass("small-image");
                });
            }

            if (deviceInfoHelper.IsAzureInformationProtectionInstalled())
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/azure_info_protection_16.png"), x =>
                {
                    x.WithAlt("Azure Information Protection").WithTooltip("Azure Information Protection").WithCssClass("small-image");
                });
            }

            var unsignedDrivers = deviceInfoHelper.GetUnsignedDrivers();
            // Any non-null result shows the icon, including an empty one, and its value is
            // appended directly after the colon in the tooltip.
            if (unsignedDrivers != null)
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/unsigned_driver16.png"), x =>
                {
                    x.WithAlt("Unsigned Drivers").WithTooltip("Unsigned Drivers:" + unsignedDrivers).WithCssClass("small-image");
                });
            }

            // No icon when Intune is disabled. IntuneCompliant gets the compliant icon and
            // tooltip, and every other status gets the not-compliant pair.
            if (device.IntuneCompliantStatus != IntuneCompliantStatus.IntuneDisabled)
            {
                imagesCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage(device.IntuneCompliantStatus == IntuneCompliantStatus.IntuneCompliant ? "Exchange/intune16.png" : "Exchange/intune_not_compliant16.png"), x =>
                {
                    x.WithAlt("").WithTooltip("Intune joined - "+ (device.IntuneCompliantStatus == IntuneCompliantStatus.IntuneCompliant ? "Compliant" : "Not Compliant")).WithCssClass("small-image");
                });
            }
            
            var friendlyCell = new DataTableHelper()
                .AddImage("App_Themes/Default/images/edit_doc.gif", config =>
                {
                    // Single quotes in the friendly name become \x27 so the name stays inside the
                    // single-quoted JavaScript argument; for example, "Lab's PC" becomes "Lab\x27s
                    // PC". A null name becomes an empty string, and the numeric ID goes in
                    // unquoted.
                    config.OnClick(string.Format("setFriendlyName({0}, '{1}');", device.ID, (device.FriendlyName ?? "").Replace("'", "\\x27")));
                })
                .AddText(device.FriendlyName ?? "", ntWrap: true)
                .Build();

            var userNameCell = new DataTableHelper();

            // For Azure AD users, an Azure AD icon floated left precedes the current-user text.
            if (device.DeviceUserIsAzureAd)
            {
                userNameCell.AddImage(Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("Exchange/azure_ad16.png"), x =>
                {
                    x.WithAlt("Azure AD").WithTooltip("Azure AD").WithCssClass("small-image").WithCssClass("pull-left");
                });
            }

            userNameCell.AddText(device.GetCurrentUserDisplayText(), ntWrap: true);

            // The status cells carry empty text, so their state shows only through the CSS class
            // and tooltip. Here both are computed from the device settings and LastHeartbeat.
            var onlneCell = new DataTableHelper()
                .AddText("", config=>
                {
                    config.WithTooltip(deviceInfoHelper.GetOnlineStatusTooltip(deviceSettings, device.LastHeartbeat))
                        .WithCssClass(deviceInfoHelper.GetOnlineStatus(deviceSettings, device.LastHeartbeat));
                }, ntWrap: true)
                .Build();

            var osCell = new DataTableHelper()
                .AddText(deviceInfoHelper.GetOS(), ntWrap: true)
                .Build(); ;

            var avCell = new DataTableHelper()
                .AddText("", config => {
                    config.WithTooltip(deviceInfoHelper.GetAntivirusStatusTooltip())
                    .WithCssClass(deviceInfoHelper.GetAntivirusStatus());
                }, ntWrap: true)
                .Build();

            var spaceCell = new DataTableHelper()
                .AddText("", config => {
                    // Space status combines the organization-level settings with the device's own
                    // DeviceSettings value.
                    config.WithTooltip(deviceInfoHelper.GetSpaceTooltip(deviceSettings, device.DeviceSettings))
                    .WithCssClass(deviceInfoHelper.GetDeviceSpaceStatus(deviceSettings, device.DeviceSettings));
                }, ntWrap: true)
                .Build();

            var firewallCell = new DataTableHelper()
                .AddText("", config => {
                    config.WithTooltip(deviceInfoHelper.GetFirewallTooltip())
                    .WithCssClass(deviceInfoHelper.GetFirewallStatus());
                }, ntWrap: true)
                .Build();

            var updatesCell = new DataTableHelper()
                .AddText("", config => {
                    // Both the tooltip and the class depend on whether an update is in progress on
                    // the device.
                    config.WithTooltip(deviceInfoHelper.GetUpdatesTooltip(device.UpdateInProcess))
                    .WithCssClass(deviceInfoHelper.GetUpdatesStatus(device.UpdateInProcess));
                }, ntWrap: true)
                .Build();

            var connectionCell = new DataTableHelper()
                .AddText(device.SettingName ?? string.Empty, ntWrap: true)
                .Build();

            var agentVersionCell = new DataTableHelper()
                .AddText(deviceInfoHelper.GetAgentVersion(), config=>
                {
                    config.WithCssClass(deviceInfoHelper.GetAgentVersionCss());
                }, ntWrap: true)
                .Build();

            // Has three outcomes: "Disabled" when the integration is off, a Connect link, or an
            // empty cell when the integration is on but the status is not "Connect" or peer access
            // is missing.
            var screenConidtionCell = new DataTableHelper();

            if (!deviceSettings.ScreenConnectIntegrationEnabled)
            {
                screenConidtionCell.AddText("Disabled", config =>
                {
                    config.WithCssClass("btn-offline");
                }, ntWrap: true).Build();
            }
            else if (deviceInfoHelper.GetScreenConnectStatus(device.LastHeartbeat, deviceSettings) == "Connect" && DevicesHelper.HasPeerAccessToScreenConnect())
            {
                screenConidtionCell.AddJsLink(config =>
                {
                        // The join call receives the device GUID and the ItemID of the current
                        // request, not device.ItemID.
                        config.WithJsFunc("screenConnectJoin", device.Guid.ToString(), PanelRequest.ItemID.ToString())
                        .WithText("Connect", y => { y.WithCssClass("btn btn-success btn-xs"); });
                    })
                    .Build();
            }

            // The builders left open above (images, user name, ScreenConnect) are built here. The
            // list order sets the column order of the row.
            row.Cells = new List<PageDataTableCellModel>
                    {
                        checkboxCell,
                        nameCell,
                        imagesCell.Build(),
                        friendlyCell,
                        userNameCell.Build(),
                        onlneCell,
                        osCell,
                        connectionCell,
                        agentVersionCell,
                        avCell,
                        spaceCell,
                        firewallCell,
                        updatesCell,
                        screenConidtionCell.Build()
             };
            
            return row;
        }
    }
}
