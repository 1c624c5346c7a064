/*
 * Builds the Windows agent's Excel device reports and its missing-updates report. Per-status
 * device lists become sheet columns through DevicesReportManager. Each sheet is wrapped in an
 * ExcelSheetReportData entry, and ExcelReportGenerator renders the list into a MemoryStream. The
 * status-driven methods add a placeholder sheet when no status produced one, and agentless devices
 * can go on an extra sheet after the others. Most paths pass failures through
 * _taskManager.WriteError and rethrow, while the missing-updates path logs the error and returns
 * null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>
    /// Builds a workbook from reports that are already computed: one "Devices" sheet, then an
    /// agentless sheet when unmanagedDevices is non-null. It uses the DevicesReportManager
    /// constructor that takes no drive-info or TPM flags.
    /// </summary>
    private MemoryStream GenerateDevicesReportExcelData(List<DeviceReportBase> deviceReports,
        ManagedDeviceInfo[] unmanagedDevices)
    {
        try
        {
            var devicesReportManager = new DevicesReportManager(deviceReports, _taskManager, _serverController);
            var columns = devicesReportManager.GenerateReportExcelData();
            var reportData = new List<ExcelSheetReportData>
                { new() { Name = "Devices", Columns = columns } };

            // Appends to reportData in place, so the agentless sheet always follows the "Devices"
            // sheet.
            AppendUnmanagedDevicesSheet(unmanagedDevices, devicesReportManager, reportData);

            return new ExcelReportGenerator(reportData).Generate();
        }
        catch (Exception e)
        {
            // The object returned by WriteError is what gets thrown, so callers receive that
            // exception rather than e itself.
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Adds the sheet whenever the array is non-null, even if it is empty. The shared manager is
    /// used only to turn the devices into columns.
    /// </summary>
    private void AppendUnmanagedDevicesSheet(ManagedDeviceInfo[] unmanagedDevices,
        DevicesReportManager devicesReportManager, List<ExcelSheetReportData> reportData)
    {
        if (unmanagedDevices != null)
            try
            {
                var unmanagedDevicesColumns =
                    devicesReportManager.GetUnmanagedDevicesReportData(unmanagedDevices);
                reportData.Add(new ExcelSheetReportData
                    { Name = "Agentless Devices", Columns = unmanagedDevicesColumns });
            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
    }

    /// <summary>
    /// Fetches reports per status, one sheet for each included status that has devices. Sheet names
    /// come from CreateExcelSheetName applied to the status's ToString() text.
    /// </summary>
    public MemoryStream GenerateDevicesReportExcelData(DevicesStatusFiltered filterDevices,
        List<DevicesReportParametersTask> includes, bool showDriveInfo, bool hideTpm, bool groupByLocation)
    {
        try
        {
            var excelReportData = new List<ExcelSheetReportData>();
            // The order of includes sets the sheet order. A status that is absent from
            // filterDevices or has no devices is skipped. A status listed twice produces two
            // sheets.
            foreach (var taskStatus in includes)
                if (filterDevices.Devices.ContainsKey(taskStatus) &&
                    filterDevices.Devices[taskStatus].Count >= 1)
                {
                    var deviceIds = filterDevices.Devices[taskStatus].Select(d => d.ID).ToArray();
                    // The saved-BitLocker-key lookup runs first because GetDevicesReport takes its
                    // result as an input.
                    var deviceIdsWithSavedBitLockerKeys = _windowsAgentService.Value.GetDeviceIdsWithSavedBitLockerKeys(deviceIds);
                    var deviceReports = _windowsAgentService.Value
                        .GetDevicesReport(filterDevices.Devices[taskStatus].ToArray(), deviceIdsWithSavedBitLockerKeys, showDriveInfo,
                            hideTpm, groupByLocation);
                    var devicesReportManager =
                        new DevicesReportManager(deviceReports.ToList(), showDriveInfo, _taskManager, _serverController, hideTpm);
                    var excelReportsDataColumns =
                        devicesReportManager.GenerateReportExcelData();
                    excelReportData.Add(new ExcelSheetReportData
                    {
                        Name = devicesReportManager.CreateExcelSheetName(taskStatus.ToString()),
                        Columns = excelReportsDataColumns
                    });
                }

            // Keeps the workbook from having no sheets. The placeholder here is named
            // "DevicesReport", unlike the "Devices" fallback in GenerateExcelByDevicesReportData.
            if (excelReportData.Count == 0)
            {
                var excelReportsDataColumns = new DevicesReportManager([], _taskManager, _serverController).GenerateReportExcelData();
                excelReportData.Add(new ExcelSheetReportData
                {
                    Name = "DevicesReport",
                    Columns = excelReportsDataColumns
                });
            }

            return new ExcelReportGenerator(excelReportData).Generate();
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Same flow as the fetching overload, but the reports come from devicesReports. Sheet names
    /// use DevicesReportParametersTaskValues.GetParameterName. There is no outer try/catch, so
    /// failures outside AppendUnmanagedDevicesSheet propagate unchanged.
    /// </summary>
    public MemoryStream GenerateExcelByDevicesReportData(DevicesStatusFiltered filterDevices,
        List<DevicesReportParametersTask> includes, bool showDriveInfo, bool hideTpm, bool groupByLocation,
        Dictionary<DevicesReportParametersTask, List<DeviceReportBase>> devicesReports, bool includeUnmanagedDevices, ManagedDeviceInfo[] unmanagedDevices)
    {
        var excelReportData = new List<ExcelSheetReportData>();
        // A status also needs an entry in devicesReports. Without one it is skipped even when
        // filterDevices lists devices for it.
        foreach (var taskStatus in includes)
            if (filterDevices.Devices.ContainsKey(taskStatus) &&
                filterDevices.Devices[taskStatus].Count >= 1 && devicesReports.ContainsKey(taskStatus))
            {
                var devicesReportManager =
                    new DevicesReportManager(devicesReports[taskStatus], showDriveInfo, _taskManager, _serverController, hideTpm);
                var excelReportsDataColumns = devicesReportManager.GenerateReportExcelData();
                excelReportData.Add(new ExcelSheetReportData
                {
                    Name = devicesReportManager.CreateExcelSheetName(DevicesReportParametersTaskValues.GetParameterName(taskStatus)),
                    Columns = excelReportsDataColumns
                });
            }

        if (excelReportData.Count == 0)
        {
            var excelReportsDataColumns = new DevicesReportManager([], _taskManager, _serverController).GenerateReportExcelData();
            excelReportData.Add(new ExcelSheetReportData
            {
                Name = "Devices",
                Columns = excelReportsDataColumns
            });
        }

        // Runs after the fallback. If no managed sheet was built and agentless devices exist, the
        // workbook holds the empty "Devices" sheet followed by "Agentless Devices". An empty array
        // adds nothing here.
        if (includeUnmanagedDevices && unmanagedDevices != null && unmanagedDevices.Any())
        {
            // Built with an empty report list because it only converts the unmanaged devices into
            // columns.
            var devicesReportManager =
                new DevicesReportManager([], showDriveInfo, _taskManager, _serverController, hideTpm);

            AppendUnmanagedDevicesSheet(unmanagedDevices, devicesReportManager, excelReportData);
        }

        return new ExcelReportGenerator(excelReportData).Generate();
    }

    /// <summary>
    /// Produces a single "Unsigned Drivers" sheet from the given devices.
    /// </summary>
    public MemoryStream GeneratDevicesUnsignedDriversReportExcelData(List<DeviceInfo> filteredDevices)
    {
        try
        {
            var excelReportData = new List<ExcelSheetReportData>();

            var deviceIds = filteredDevices.Select(d => d.ID).ToArray();
            var deviceIdsWithSavedBitLockerKeys = _windowsAgentService.Value.GetDeviceIdsWithSavedBitLockerKeys(deviceIds);
            // By position these arguments are showDriveInfo false, hideTpm false and
            // groupByLocation true, matching the parameter order of the call in the fetching
            // overload.
            var deviceReports = _windowsAgentService.Value
                .GetDevicesReport(filteredDevices.ToArray(), deviceIdsWithSavedBitLockerKeys, false, false, true);

            var excelReportsDataColumns =
                new DevicesReportManager(deviceReports.ToList(), false, _taskManager, _serverController, false).GenerateReportExcelData();

            excelReportData.Add(new ExcelSheetReportData
            {
                Name = "Unsigned Drivers",
                Columns = excelReportsDataColumns
            });

            return new ExcelReportGenerator(excelReportData).Generate();
        }
        catch (Exception e)
        {
            throw _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Gathers devices and organizations once and derives both the per-device and per-organization
    /// data from that same snapshot. It renders them and copies the stream into a byte array.
    /// Callers must handle a null result, since failures are logged, not thrown.
    /// </summary>
    public async Task<byte[]> GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file)
    {
        try
        {
            var devicesWithOrg = await GetDevicesForMissingUpdatesReport(itemId);
            var missingUpdatesDevices = GetMissingUpdatesDevicesReport(devicesWithOrg);
            var missingUpdatesOrganizations = GetOrganizationMissingUpdatesInfoReport(devicesWithOrg);
            return GenerateMissingUpdatesDevicesExcelData(missingUpdatesDevices, missingUpdatesOrganizations).ToArray();
        }
        catch (Exception ex)
        {
            // Opens a DEVICES_REPORT task scope around the error write. The using declaration
            // disposes it when the catch block exits.
            using var taskManager = _taskManager.StartTask("DEVICES_REPORT", "GenerateMissingUpdatesReportFile");
            _taskManager.WriteError(ex);
            return null;
        }
    }

    /// <summary>
    /// itemId 0 selects every organization; any other value wraps the single organization for that
    /// id in a one-element collection.
    /// </summary>
    public async Task<DevicesWithOrg> GetDevicesForMissingUpdatesReport(
        int itemId)
    {
        // Start 0 with a count of int.MaxValue requests every matching device in one page.
        // deleted: null passes no deleted-state value.
        var devicesPaged =
            await GetDevicesPagedWithRealTimeInfo(itemId, "", "", "", 0, int.MaxValue, deleted: null, -1);

        var organizations = itemId == 0
            ? _organizationController.Value.GetAllOrganizations()
            : [_organizationController.Value.GetOrganization(itemId)];

        return new DevicesWithOrg
        {
            Devices = devicesPaged.Items,
            Organizations = organizations
        };
    }

    /// <summary>
    /// Exposes the device half of the report so it can be computed from a DevicesWithOrg obtained
    /// separately.
    /// </summary>
    public List<MissingUpdateDevice> GetMissingUpdatesDevicesReport(DevicesWithOrg devicesWithOrg)
    {
        return GetMissingUpdatesDevices(devicesWithOrg.Devices, devicesWithOrg.Organizations);
    }

    /// <summary>
    /// Memoizes display names by organization Id in a dictionary the caller owns. For example, with
    /// three devices in organization 5 the controller is called once and the other two lookups hit
    /// the cache. A null name is cached too, because TryGetValue then finds the key.
    /// </summary>
    private string GetOrganizationDisplayNameCached(Organization organization,
        Dictionary<int, string> cache)
    {
        if (!cache.TryGetValue(organization.Id, out var displayName))
        {
            displayName = _organizationController.Value
                .GetOrganizationDisplayNameForReports(organization.Id);
            cache[organization.Id] = displayName;
        }

        return displayName;
    }
}
