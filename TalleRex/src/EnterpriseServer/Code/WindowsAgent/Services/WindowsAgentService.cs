/*
 * Builds a flat device report from DeviceInfo records whose Info field holds JSON. Devices are
 * sorted by organization and location name, and subtotal rows are inserted whenever either group
 * changes. For each device the JSON is parsed and its users are loaded after an access check. Its
 * agent settings are resolved with parent inheritance, and its update status comes from pending
 * commands and missing update counts. Trace parameters, warnings and errors go to the task
 * manager, and one device's failure is caught so the rest of the report still builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
public class WindowsAgentService : IWindowsAgentService
{
    /// <summary>
    /// Each dependency is resolved only when its Value is first read.
    /// </summary>
    private readonly Lazy<SecurityContext> _securityContext;
    private readonly Lazy<ITaskManager> _taskManager;
    private readonly Lazy<IOrganizationController> _organizationController;
    private readonly Lazy<ISystemController> _systemController;

    public WindowsAgentService(Lazy<SecurityContext> securityContext, Lazy<ITaskManager> taskManager, Lazy<IOrganizationController> organizationController, Lazy<ISystemController> systemController)
    {
        _systemController = systemController;
        _organizationController = organizationController;
        _securityContext = securityContext;
        _taskManager = taskManager;
    }

    #region API
    #region Reports

    /// <summary>
    /// Returns System Report
    /// </summary>
    public IEnumerable<DeviceReportBase> GetDevicesReport(DeviceInfo[] devices, bool showDriveInfo = true)
    {
        var result = new List<DeviceReportBase>();
        // Holds device ID to location name, only for devices with a positive location ID whose
        // lookup returned a location; Dictionary.Add throws if the same device ID appears twice,
        // and that happens outside the per-device try.
        var locations = new Dictionary<int, string>();

        // A null OrganizationLocationId fails the lifted comparison, so devices without a location
        // are not looked up.
        foreach (var device in devices.Where(d => d.OrganizationLocationId > 0))
        {
            var location = _organizationController.Value.GetOrganizationLocationFast(device.OrganizationLocationId.Value);
            if (location != null)
                locations.Add(device.ID, location.LocationName);
        }

        // This sort makes the group-change checks below work: a group's rows are contiguous, and
        // devices with no location sort first under the empty name.
        var orderedDevices = devices.OrderBy(d => d.OrganizationName).ThenBy(d => locations.ContainsKey(d.ID) ? locations[d.ID] : "").ToArray();
        // Running state for the grouping: the group being filled and its device counts, which are
        // reset when a subtotal row is written.
        string currentOrganizationName = null;
        OrganizationLocation currentDeviceReportLocation = null;
        int totalCount = 0;
        int orgCount = 0;
        int locationCount = 0;
        foreach (var device in orderedDevices)
        {
            try
            {
                if (device == null)
                {
                    _taskManager.Value.WriteParameter("DEVICE_IS_NULL", (object)"");
                    continue;
                }
                else
                {
                    _taskManager.Value.WriteParameter("DEVICE_ID", (object)device.ID);
                }

                // Devices with no Info are skipped before they are counted, so they appear in no
                // subtotal.
                if (string.IsNullOrEmpty(device.Info))
                {
                    continue;
                }

                // Devices without a location get Id 0 and an empty name, so they form one group
                // per organization.
                var deviceLocation = new OrganizationLocation { Id = device.OrganizationLocationId.GetValueOrDefault(), LocationName = locations.ContainsKey(device.ID) ? locations[device.ID] : "" };

                // The first counted device starts the first group; after that these only change at
                // a group boundary.
                currentDeviceReportLocation = currentDeviceReportLocation ?? deviceLocation;
                currentOrganizationName = currentOrganizationName ?? device.OrganizationName;

                // Example: with devices A/L1, A/L1, B/L2 the third device closes L1 with "Devices
                // with Location 'L1': 2", then "Devices in 'A': 2", and the counts restart at
                // zero.
                if (currentOrganizationName != device.OrganizationName)
                {
                    _taskManager.Value.WriteParameter("Org Group", currentOrganizationName);
                    result.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(currentDeviceReportLocation.LocationName, locationCount) });
                    result.Add(new DeviceReportBase { OrganizationName = SubTotalOrg(currentOrganizationName, orgCount) });
                    currentDeviceReportLocation = deviceLocation;
                    currentOrganizationName = device.OrganizationName;
                    locationCount = 0;
                    orgCount = 0;
                }
                else
                {
                    // Within the same organization, locations are compared by Id, not name, to
                    // decide when to write a location subtotal.
                    if (currentDeviceReportLocation.Id != deviceLocation.Id)
                    {
                        _taskManager.Value.WriteParameter("Location Group", currentDeviceReportLocation.LocationName);
                        result.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(currentDeviceReportLocation.LocationName, locationCount) });
                        currentDeviceReportLocation = deviceLocation;
                        locationCount = 0;
                    }
                }

                // Counting happens before the JSON is parsed, so a device skipped by any later
                // check still counts in the subtotals and the total.
                locationCount++;
                orgCount++;
                totalCount++;


                DeviceReportInfo info;
                try
                {
                    // With NullValueHandling.Ignore, JSON nulls leave the target properties at
                    // their defaults.
                    info = JsonConvert.DeserializeObject<DeviceReportInfo>(device.Info, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteWarning("Can't deserialize " + device.Name + " device info: " + device.Info + " ||| " + "Error: " + ex.Message + "; " + ex.InnerException?.Message + "; " + ex.StackTrace);
                    continue;
                }

                if (info == null)
                {
                    _taskManager.Value.WriteParameter("DEVICE_REPORT_INFO_IS_NULL", (object)"");
                    continue;
                }

                // Goes through the access check in GetDeviceUsers, so the report uses the same
                // permission rule as a direct user lookup.
                var users = GetDeviceUsers(device.ID, device.ItemID);
                if (users == null)
                {
                    _taskManager.Value.WriteParameter("DEVICE_REPORT_USERS_IS_NULL", (object)"");
                    continue;
                }

                // A user linked more than once is listed once in the comma-separated Users column.
                var deviceUsers = users.Select(n => n.AccountDisplayName).Distinct();

                // The resolved settings include inherited parent values, so the WSUS URL may come
                // from a parent or default setting.
                var winAgentSettings = GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, device.DeviceType);

                var wsusServerUrl = winAgentSettings[WinAgentSettingsKey.WsusServerUrl].StringValue;

                var report = new DeviceReportBase
                {
                    OrganizationName = device.OrganizationName,
                    CustomerName = device.UserName,
                    DeviceName = device.Name,
                    DeviceLastContact = device.LastHeartbeat.ToString(CultureInfo.InvariantCulture),
                    AgentVersion = info?.SystemInfo?.Software?.GetAgentVersion(),
                    TssInstalled = info?.SystemInfo?.Software?.IsTssInstalled(),
                    TspInstalled = info?.SystemInfo?.Software?.IsTspInstalled(),
                    O365Installed = info?.SystemInfo?.Software?.IsO365Installed(),
                    OldOfficeInstalled = info?.SystemInfo?.Software?.IsOldOfficeInstalled(),
                    LogAnaliticsInstalled = info?.SystemInfo?.Software?.IsLogAnaliticsInstalled(),
                    AzureInformationProtectionInstalled = info?.SystemInfo?.Software?.IsAzureInformationProtectionInstalled(),
                    ChromeInstalled = info?.SystemInfo?.Software?.IsChromeInstalled(),
                    TeamsInstalled = info?.SystemInfo?.Software?.IsTeamsInstalled(),
                    AdobeAcrobatInstalled = info?.SystemInfo?.Software?.IsAdobeAcrobatInstalled(),
                    DeviceReportInfo = info,
                    SettingName = device.SettingName,
                    Users = String.Join(", ", deviceUsers),
                    UnsignedDrivers = (info?.SystemInfo?.Drivers?.Drivers?.Any(o => !o.IsSigned) == true
                        ? string.Join(", ", info?.SystemInfo?.Drivers?.Drivers?.Where(o => !o.IsSigned).Select(o => o.DeviceName))
                        : "Ok"),
                    IntuneMembership = (device.IntuneCompliantStatus != IntuneCompliantStatus.Unknown).ToString(),
                    IntuneComplainceStatus = device.IntuneCompliantStatus != IntuneCompliantStatus.Unknown ? device.IntuneCompliantStatus == IntuneCompliantStatus.Compliant ? "Compliant" : "Not Compliant" : null,
                    IoTName = device.IoTName,
                    FirewallStatus = info?.SystemInfo?.Firewall?.GetFirewallStatus(),
                    LocationName = locations.ContainsKey(device.ID) ? locations[device.ID] : "",
                    FriendlyName = string.IsNullOrWhiteSpace(device.FriendlyName) ? String.Empty : device.FriendlyName,
                    WsusServerInfo = info?.SystemInfo?.WsusServer?.GetWsusServerInfo(wsusServerUrl),
                    UpdatesStatus = GetUpdatesStatus(device.ID, info?.SystemInfo?.Updates)
                };

                // Changes the parsed info object that the report row holds, so disk data is
                // blanked or filled in on the row itself.
                if (!showDriveInfo)
                {
                    report.DeviceReportInfo.SystemInfo.DisksLogical = new DeviceReportLogicalDisks();
                    report.DeviceReportInfo.SystemInfo.DisksPhysical = new DeviceReportPhysicalDisks();
                }
                else
                {
                    // Disks with a blank status show "No info" instead of an empty cell.
                    report.DeviceReportInfo.SystemInfo.DisksPhysical.Disks.ForEach(d =>
                    {
                        if (string.IsNullOrEmpty(d.Status))
                            d.Status = "No info";
                    });
                }

                result.Add(report);
            }
            catch (Exception ex)
            {
                // Logs the failure and moves on to the next device; rows already added for earlier
                // devices stay.
                _taskManager.Value.WriteError(ex, "Can't add " + device?.Name + " (device.ID) to the report. ");
            }
        }

        // Closes the last location and organization groups and adds the grand total; with no
        // counted devices these read "Devices without specifying Location: 0", "Devices in '': 0"
        // and "Total Devices: 0".
        result.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(currentDeviceReportLocation?.LocationName, locationCount) });
        result.Add(new DeviceReportBase { OrganizationName = SubTotalOrg(currentOrganizationName, orgCount) });
        result.Add(new DeviceReportBase { OrganizationName = string.Format("_bold:Total Devices: {0}", totalCount) });
        return result;
    }

    /// <summary>
    /// Example: ("HQ", 3) gives "_bold:Devices with Location 'HQ': 3"; a null or empty name gives
    /// "_bold:Devices without specifying Location: 3".
    /// </summary>
    public static string SubTotalLocation(string locationName, int locationDevicesCount)
    {
        return string.IsNullOrEmpty(locationName)
            ? string.Format("_bold:Devices without specifying Location: {0}", locationDevicesCount)
            : string.Format("_bold:Devices with Location '{0}': {1}", locationName, locationDevicesCount);
    }
    /// <summary>
    /// Example: ("Contoso", 5) gives "_bold:Devices in 'Contoso': 5".
    /// </summary>
    public static string SubTotalOrg(string orgName, int orgDevicesCount)
    {
        return string.Format("_bold:Devices in '{0}': {1}", orgName, orgDevicesCount);

    }

    /// <summary>
    /// Checks in priority order: a queued install-updates command, then missing important updates,
    /// then missing optional ones, otherwise "Up To Date".
    /// </summary>
    private string GetUpdatesStatus(int deviceId, DeviceReportUpdates updatesInfo)
    {
        var commands = GetDeviceCommandsByDeviceId(deviceId).Select(dc => new AgentCommand { Id = dc.ID, CommandType = dc.CommandType, SerializedContent = dc.SerializedContent }).ToArray();

        var installUpdatesCommand = new InstallUpdatesCommand();
        // Commands are matched by full type name, so only InstallUpdatesCommand entries count as
        // an update in progress.
        if (commands.Any(command => command.CommandType == installUpdatesCommand.GetType().FullName))
        {
            return "Updating...";
        }

        // Critical, security, service pack, rollup and general updates are treated as critical;
        // any nonzero count of them wins over the optional categories below.
        if (updatesInfo.CriticalUpdates.Count > 0 || updatesInfo.SecurityUpdates.Count > 0 || updatesInfo.ServicePacks.Count > 0 || updatesInfo.UpdateRollups.Count > 0 || updatesInfo.Updates.Count > 0)
        {
            return "Missing Critical Updates";
        }

        if (updatesInfo.DefinitionUpdates.Count > 0 || updatesInfo.Drivers.Count > 0 || updatesInfo.Tools.Count > 0 || updatesInfo.FeaturePacks.Count > 0)
        {
            return "Missing Optional Updates";
        }

        return "Up To Date";
    }

    #endregion
    #region Device Commands

    /// <summary>
    /// The reader returns two result sets: a single row holding the record count, then the command
    /// rows. The count must be read and NextResult called before the rows can be mapped.
    /// </summary>
    private static DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId)
    {
        // Empty filter and sort with int.MaxValue rows fetches every command for the device in one
        // page.
        using var reader = WindowsAgentDataProvider.GetDeviceCommandsPagedByDeviceId(deviceId, filter: "", sortColumn: "", sortDirection: "", startRow: 0, maximumRows: int.MaxValue);
        reader.Read();
        int recordsCount = (int)reader[0];
        reader.NextResult();
        return ObjectUtils.CreateListFromDataReader<DeviceCommandInfo>(reader).ToArray();
    }

    #endregion
    #region Device Users

    public IEnumerable<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
    {
        // The access check runs before any data is read.
        _securityContext.Value.CheckAccess(itemId);
        return WindowsAgentDataProvider.GetDeviceUsers(deviceId, itemId);
    }

    #endregion
    #region WinAgentSettings
    /// <summary>
    /// Uses the explicit settingId when given, otherwise the item's settings for the device type;
    /// the result then takes values from its parent.
    /// </summary>
    public WinAgentSettings GetWinAgentSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
    {
        var winAgentSettings = settingId != null
                                   ? WindowsAgentDataProvider.Inst.GetWinAgentSettingsById(_systemController, settingId.Value)
                                   : WindowsAgentDataProvider.Inst.GetWinAgentSettingsByDeviceType(_systemController, itemId, deviceType);
        // The parent is the setting named by ParentId, else the global default when the setting
        // has an ItemId, else none.
        var parentSettings = winAgentSettings?.ParentId != null
                                 ? WindowsAgentDataProvider.Inst.GetWinAgentSettingsById(_systemController, winAgentSettings.ParentId.Value)
                                 : winAgentSettings?.ItemId == null
                                     ? null
                                     : WindowsAgentDataProvider.Inst.GetWinAgentSettingsDefault(_systemController);

        if (winAgentSettings != null && parentSettings != null)
            winAgentSettings.ApplyParent(parentSettings);

        // When nothing was found, falls back to the device-type settings looked up with no item.
        return winAgentSettings ?? WindowsAgentDataProvider.Inst.GetWinAgentSettingsByDeviceType(_systemController, null, deviceType);
    }
    #endregion
    #endregion
}
}
