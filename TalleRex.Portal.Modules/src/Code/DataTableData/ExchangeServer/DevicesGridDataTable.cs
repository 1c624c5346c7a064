/*
 * Builds one page of the device grid as table rows. GetDevicesGridPage adjusts the filter, then
 * asks DevicesHelper for one page of devices and a total count. It turns each device into a row
 * through Map, passing the settings looked up for that device. Map reads the device's serialized
 * Info once, then fills fifteen cells in a fixed order: a checkbox, links, status icons, text and
 * status classes, and a ScreenConnect action. The settings dictionary is made fresh for each page,
 * and every row lookup on that page shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;
using TalleRex.Providers.WinAgent;

namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    /// <summary>
    /// The _cntx field set in the constructor is not declared in this class, so it belongs to the
    /// ExchangeDataTable base.
    /// </summary>
    public class DevicesGridDataTable : ExchangeDataTable
    {
        /// <summary>
        /// This one helper serves both the paged device query and the count query for the whole
        /// page.
        /// </summary>
        private readonly DevicesHelper _helper;

        public DevicesGridDataTable()
        {
            _helper = new DevicesHelper();
            // The cached package context is keyed on PanelSecurity.PackageId, so it is fixed when
            // the table is created.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
        }

        public PageDataTableModel GetDevicesGridPage(DevicesGridFilter filter)
        {
            // UserPageSize turns the requested size into the value used below, which is read with
            // .Value and would throw if still null.
            filter.PageSize = UserPageSize(filter.PageSize);
            // deauthorized is always zero here, so filter.Deauthorized is set to false before the
            // count query reads it.
            var deauthorized = 0;
            var pageSize = filter.PageSize.Value;
            // The helper gets the filter's StartRowIndex, while filter.Page is used only for the
            // paging model returned at the end.
            var pageIndex = filter.StartRowIndex;
            filter.Deauthorized = deauthorized == 1;

            // The customer chosen in the grid dropdown overrides any ItemID already on the filter,
            // so the page query and the count both use that customer.
            if (filter.ItemID != Convert.ToInt32(filter.ddlGridCustomers)) filter.ItemID = Convert.ToInt32(filter.ddlGridCustomers);

            // Only the page query gets the status, online, location, workstation and server
            // filters.
            var devices = _helper.GetCustomerDevicesPaged(
                filter.ItemID,
                filter.FilterColumn,
                filter.Query,
                filter.SortColumnWay,
                pageSize,
                pageIndex,
                filter.DeviceStatus,
                filter.ddlGridCustomers, filter.OnlineOnly, filter.OrganizationLocationId, filter.chkWorkstationOnly, filter.chkServerOnly
                );

            // The total uses only the item, column, query and deauthorized flag; the other
            // page-query filters are not passed to it.
            var total = _helper.GetDevicesPagedCount(filter.ItemID, filter.FilterColumn, filter.Query, filter.Deauthorized);
            var settingsCache = new Dictionary<string, OrganizationDeviceSettings>();
            // Pid must be set before mapping, because Map builds each row's link URLs from
            // filter.Pid.
            filter.Pid = "SpaceExchangeServer";

            // ToList runs Map for every device now, so all settings lookups and per-row service
            // calls happen before the model is returned.
            var model = devices.Select(x => Map(x, DevicesHelper.GetOrganizationDeviceSettings(settingsCache, x.ItemID, x.SettingId, x.DeviceType), filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = total,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value
                }, model);
        }

        /// <summary>
        /// Builds one grid row from a device, its resolved organization settings and the current
        /// filter, which supplies the selection state and Pid.
        /// </summary>
        private PageDataTableRowModel Map(DeviceInfo device, OrganizationDeviceSettings deviceSettings, DevicesGridFilter filter)
        {
            var deviceInfoHelper = new DeviceInfoHelper();
            // Info is parsed once here, and every later deviceInfoHelper check in this method
            // reads from the parsed data.
            deviceInfoHelper.DeserializeDeviceInfo(device.Info);

            var itemModel = new PageDataTableRowModel();
            var dtHelper = new DataTableHelper();

            // The checkbox is ticked only when the filter's SelectedUsersIds holds this device's
            // ID as a string; a null list leaves it unticked.
            var cbColumn = dtHelper.AddInput("SelectedUsersIds", device.ID.ToString(),
                x => x.WithInputType("checkbox")
                    .IsChecked(filter.SelectedUsersIds != null && filter.SelectedUsersIds.Contains(device.ID.ToString()))).Build();

            var nameColumn = new DataTableHelper().AddLink(DevicesHelper.GetCustomerDevicesPageUrl(device.ID, device.ItemID, filter.Pid, device.PackageId),
                x => x.WithText(device.UserName).WithCssClass("text-break-word"));

            // This second link goes to the edit page, which is addressed by the device Guid as
            // well as the numeric IDs.
            var nameColumn2 = new DataTableHelper();

            nameColumn2.AddLink(DevicesHelper.GetDeviceGridEditUrl(device.Guid.ToString(), device.ID, device.ItemID, filter.Pid, device.PackageId),
                x => x.WithText(device.Name).WithCssClass("text-break-word"));

            // Icons are added in the order of the checks below, and each one appears only when its
            // condition holds.
            var imagesColumn = new DataTableHelper
            {
                Nowrap = true
            };

            // OrganizationLocationId is nullable; a null or non-positive value compares false, so
            // the location lookup is skipped.
            if (device.OrganizationLocationId > 0)
            {
                // This is one service call per row that has a location. A null result leaves the
                // tooltip null but still shows the icon.
                var location = ES.Services.Organizations.GetOrganizationLocationFast(device.OrganizationLocationId.Value);
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/location16.png"), x =>
                    x.WithAlt("Location").WithTooltip(location?.LocationName).WithCssClass("small-image"));
            }

            if (deviceInfoHelper.AzureAdJoined())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/azure_ad16.png"),
                    x => x.WithAlt("Azure AD").WithTooltip("Azure AD").WithCssClass("small-image"));

            if (device.AdSyncEnabled)
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/as_e.png"),
                    x => x.WithAlt("").WithCssClass("small-image"));

            if (device.VeeamEnabled)
            {
                // VeeamLastConnectResult has three states: true shows the success icon, false
                // shows the error icon with its message, and null shows "No info".
                if (device.VeeamLastConnectResult == true)
                    imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/v_e.png"),
                        x => x.WithAlt("").WithCssClass("small-image"));
                else if (device.VeeamLastConnectResult == false)
                {
                    // A message of "Timeout" gives the tooltip "Error: Timeout", and a null
                    // message gives plain "Error".
                    var veeamLastConnectStatus = "Error" + (device.VeeamLastConnectMessage == null ? "" : ": " + device.VeeamLastConnectMessage);
                    imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/v_d.png"),
                        x => x.WithAlt("Error").WithTooltip(veeamLastConnectStatus).WithCssClass("small-image"));
                }
                else
                    imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/v_n.png"),
                        x => x.WithAlt("No info").WithTooltip("No info").WithCssClass("small-image"));
            }

            if (deviceInfoHelper.IsTssInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/tss_e.png"),
                    x => x.WithAlt("").WithCssClass("small-image"));

            if (deviceInfoHelper.IsTspInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/tsp_e.png"),
                    x => x.WithAlt("").WithCssClass("small-image"));

            if (deviceInfoHelper.IsLogAnaliticsInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/la_e.png"),
                    x => x.WithAlt("").WithCssClass("small-image"));

            // The Office 365 icon wins; the older Office caption is checked only when Office 365
            // is absent, and an empty caption adds no icon.
            if (deviceInfoHelper.IsO365Installed())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/o365_official_16.png"),
                    x => x.WithAlt("Office 365").WithTooltip("Office 365").WithCssClass("small-image"));
            else
            {
                var oldOffice = deviceInfoHelper.GetOldOfficeCaption();
                if(!string.IsNullOrEmpty(oldOffice))
                    imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/o365_16.png"),
                        x => x.WithAlt(oldOffice).WithTooltip(oldOffice).WithCssClass("small-image"));
            }

            if (deviceInfoHelper.IsAdobeAcrobatInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/adobe_16.png"),
                    x => x.WithAlt("Adobe Acrobat").WithTooltip("Adobe Acrobat").WithCssClass("small-image"));

            if (deviceInfoHelper.IsChromeInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/chrome_16.png"),
                    x => x.WithAlt("Google Chrome").WithTooltip("Google Chrome").WithCssClass("small-image"));

            if (deviceInfoHelper.IsTeamsInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/teams_16.png"),
                    x => x.WithAlt("Microsoft Teams").WithTooltip("Microsoft Teams").WithCssClass("small-image"));

            if (deviceInfoHelper.IsAzureInformationProtectionInstalled())
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/azure_info_protection_16.png"),
                    x => x.WithAlt("Azure Information Protection").WithTooltip("Azure Information Protection").WithCssClass("small-image"));

            var unsignedDrivers = deviceInfoHelper.GetUnsignedDrivers();
            // Any non-null value, even an empty string, adds the icon, and the value is appended
            // to the tooltip.
            if (unsignedDrivers != null)
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/unsigned_driver16.png"),
                    x => x.WithAlt("Unsigned Drivers").WithTooltip("Unsigned Drivers:" + unsignedDrivers).WithCssClass("small-image"));

            // NotJoined shows no icon. Compliant shows the compliant image. Any other status shows
            // the not-compliant image and text.
            if (device.IntuneCompliantStatus != IntuneCompliantStatus.IntuneNotJoined)
                imagesColumn.AddImage(OrganizationUsersHelper.GetThemedImage(device.IntuneCompliantStatus == IntuneCompliantStatus.IntuneCompliant ? 
                        "Exchange/intune16.png" : "Exchange/intune_not_compliant16.png"),
                    x => x.WithAlt("").WithTooltip("Intune joined - " +
                        (device.IntuneCompliantStatus == IntuneCompliantStatus.IntuneCompliant ? "Compliant" : "Not Compliant"))
                          .WithCssClass("small-image"));

            // Single quotes in the friendly name become \x27 so the value stays inside its
            // JavaScript string literal; "Bob's PC" is passed as 'Bob\x27s PC'.
            var firendlyNameColumn = new DataTableHelper().AddImage("App_Themes/Default/images/edit_doc.gif",
                    config =>
                        config.OnClick(string.Format("setFriendlyName({0}, '{1}');",
                            device.ID, (device.FriendlyName ?? "").Replace("'", "\\x27"))))
                .AddText(device.FriendlyName ?? "", null, true).Build();

            var userColumn = new DataTableHelper();
            if (device.DeviceUserIsAzureAd)
                userColumn.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/azure_ad16.png"),
                    x => x.WithAlt("Azure AD").WithTooltip("Azure AD").WithCssClass("small-image").WithCssClass("pull-left"));
            // The user text is always added, after the Azure AD icon when that icon is present.
            userColumn.AddText(device.GetCurrentUserDisplayText(), null, true);

            // The status cell has no visible text; its tooltip and CSS class both come from the
            // device settings and the last heartbeat time.
            var statusColumn = new DataTableHelper().AddText("", x => x.WithTooltip(deviceInfoHelper.GetOnlineStatusTooltip(deviceSettings, device.LastHeartbeat)).WithCssClass(deviceInfoHelper.GetOnlineStatus(deviceSettings, device.LastHeartbeat)), true).Build();

            var osColumn = new DataTableHelper().AddText(deviceInfoHelper.GetOS(), null, true).Build();

            var antivirusColumn = new DataTableHelper().AddText("", x => x.WithTooltip(deviceInfoHelper.GetAntivirusStatusTooltip()).WithCssClass(deviceInfoHelper.GetAntivirusStatus()), true).Build();

            var spaceColumn = new DataTableHelper().AddText("", x => x.WithTooltip(deviceInfoHelper.GetSpaceTooltip(deviceSettings, device.DeviceSettings)).WithCssClass(deviceInfoHelper.GetDeviceSpaceStatus(deviceSettings, device.DeviceSettings)), true).Build();

            var firewallColumn = new DataTableHelper().AddText("", x => x.WithTooltip(deviceInfoHelper.GetFirewallTooltip()).WithCssClass(deviceInfoHelper.GetFirewallStatus()), true).Build();

            var updatesColumn = new DataTableHelper().AddText("", x => x.WithTooltip(deviceInfoHelper.GetUpdatesTooltip(device.UpdateInProcess)).WithCssClass(deviceInfoHelper.GetUpdatesStatus(device.UpdateInProcess)), true).Build();

            var settingNameColumn = new DataTableHelper().AddText(device.SettingName ?? string.Empty, null, true).Build();

            var agentVersionColumn = new DataTableHelper().AddText(deviceInfoHelper.GetAgentVersion(), x => x.WithCssClass(deviceInfoHelper.GetAgentVersionCss()), true).Build();

            var screenConnectColumn = new DataTableHelper();
            // There are three outcomes: "Disabled" text when integration is off, a Connect link
            // when the status is "Connect" and peer access is allowed, or otherwise an empty cell.
            if (!deviceSettings.ScreenConnectIntegrationEnabled)
            {
                // The cell placed in the row is the one made by the Build call in the cell list
                // below.
                screenConnectColumn.AddText("Disabled", x => x.WithCssClass("btn-offline"), true).Build();
            }
            else if (deviceInfoHelper.GetScreenConnectStatus(device.LastHeartbeat, deviceSettings) == "Connect" && DevicesHelper.HasPeerAccessToScreenConnect())
            {
                screenConnectColumn.AddJsLink(config =>
                    config.WithJsFunc("screenConnectJoin", device.Guid.ToString(), device.ItemID.ToString())
                        .WithText("Connect", y => y.WithCssClass("btn btn-success btn-xs"))).Build();
            }

            // Each position here decides which grid column a value lands under, so changing the
            // order moves data between columns.
            itemModel.Cells = new List<PageDataTableCellModel>
            {
                cbColumn,
                nameColumn.Build(),
                nameColumn2.Build(),
                imagesColumn.Build(),
                firendlyNameColumn,
                userColumn.Build(),
                statusColumn,
                osColumn,
                settingNameColumn,
                agentVersionColumn,
                antivirusColumn,
                spaceColumn,
                firewallColumn,
                updatesColumn,
                screenConnectColumn.Build()
            };

            return itemModel;
        }
    }
}
