using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
#if !NETCOREAPP
using Microsoft.Azure.Amqp.Serialization;
#endif
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Base.Defer;
#if NETCOREAPP
using DocumentFormat.OpenXml.Spreadsheet;
#endif

using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfos(DeviceInfo[] devices, Organization[] organizations)
        {
            List<OrganizationMissingUpdatesInfo> list = new List<OrganizationMissingUpdatesInfo>();

            var organizationDisplayNameCacheByOrgName = new Dictionary<int, string>();
            foreach (var device in devices)
            {
                try
                {
                    var org = organizations.FirstOrDefault(o => o.Id == device.ItemID);

                    if (org == null)
                        continue;

                    if (string.IsNullOrEmpty(device.Info))
                        continue;

                    JToken deviceInfo = JsonHelper.DeserializeExcludingNulls(device.Info);

                    if (deviceInfo == null || !deviceInfo.HasValues)
                        continue;

                    if (!deviceInfo["SystemInfo"].HasValues)
                        continue;

                    if (!deviceInfo["SystemInfo"]["Updates"].HasValues)
                        continue;

                    OrganizationMissingUpdatesInfo orgMissingUpdatesInfo = new OrganizationMissingUpdatesInfo()
                    {
                        OrganizationName = GetOrganizationDisplayNameCached(org, organizationDisplayNameCacheByOrgName),
                        CustomerName = device.UserName,
                        DeviceName = device.Name,
                        UpTime = device.UpTime != null
                            ? device.UpTime.Value.ToString(@"dd\.hh\:mm\:ss", CultureInfo.InvariantCulture)
                            : "Unavailable"
                    };

                    DeviceInfo_Updates updates =
                        JsonConvert.DeserializeObject<DeviceInfo_Updates>(deviceInfo["SystemInfo"]["Updates"].ToString());

                    orgMissingUpdatesInfo.CriticalUpdatesCount = updates.CriticalUpdates.Count;
                    orgMissingUpdatesInfo.DefinitionUpdatesCount = updates.DefinitionUpdates.Count;
                    orgMissingUpdatesInfo.DriversCount = updates.Drivers.Count;
                    orgMissingUpdatesInfo.FeaturePacksCount = updates.FeaturePacks.Count;
                    orgMissingUpdatesInfo.SecurityUpdatesCount = updates.SecurityUpdates.Count;
                    orgMissingUpdatesInfo.ServicePacksCount = updates.ServicePacks.Count;
                    orgMissingUpdatesInfo.ToolsCount = updates.Tools.Count;
                    orgMissingUpdatesInfo.UpdateRollupsCount = updates.UpdateRollups.Count;
                    orgMissingUpdatesInfo.UpdatesCount = updates.Updates.Count;

                    list.Add(orgMissingUpdatesInfo);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return list;
        }

        public MemoryStream GenerateMissingUpdatesDevicesExcelData(List<MissingUpdateDevice> missingUpdateDevices, List<OrganizationMissingUpdatesInfo> organizationMissingUpdatesInfoReport)
        {
            try
            {
                var missingUpdatesDevicesReportManager = new DevicesMissingUpdatesManager(missingUpdateDevices, _taskManager);
                var devicesMissingUpdatesExcelSheetColumns = missingUpdatesDevicesReportManager.GenerateReportExcelData();

                var missingUpdateOrganizationInfoManager = new OrganizationMissingUpdatesInfoManager(organizationMissingUpdatesInfoReport, _taskManager);
                var organizationMissingUpdatesInfoExcelSheetColumns = missingUpdateOrganizationInfoManager.GenerateReportExcelData();

                ExcelReportGenerator files = new ExcelReportGenerator(new List<ExcelSheetReportData>()
                    {
                        new ExcelSheetReportData()
                        {
                            Name = "DevicesMissingUpdates",
                            Columns = devicesMissingUpdatesExcelSheetColumns
                        },
                        new ExcelSheetReportData()
                        {
                            Name = "OrganizationsMissingUpdates",
                            Columns = organizationMissingUpdatesInfoExcelSheetColumns
                        }
                    }
                );

                return files.Generate();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        public byte[] GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file)
        {
            try
            {
                var devices = GetDevicesPaged(itemId, string.Empty, string.Empty, string.Empty, 0,
                    int.MaxValue, false, -1, null, true)
                    .Items.ToArray();

                var deviceReports = GetDevicesSoftwareReport(devices);

                return GenerateSoftwareDevicesReportExcelData(deviceReports).ToArray();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("DEVICES_REPORT", "GenerateDevicesSoftwareReportFile"))
                {
                    _taskManager.WriteError(ex);

                    return null;
                }
            }
        }

        private List<SoftwareDeviceReport> GetDevicesSoftwareReport(DeviceInfo[] devices)
        {
            List<SoftwareDeviceReport> deviceReportSoftwares = new List<SoftwareDeviceReport>();

            Dictionary<int, string> locations = new Dictionary<int, string>();

            foreach (var device in devices.Where(d => d.OrganizationLocationId > 0))
            {
                var location = _organizationController.Value.GetOrganizationLocationFast(device.OrganizationLocationId.Value);

                if (location != null)
                    locations.Add(device.ID, location.LocationName);
            }

            devices = devices.OrderBy(d => d.OrganizationName).ThenBy(d => locations.ContainsKey(d.ID) ? locations[d.ID] : "").ToArray();

            EnterpriseServerContext cntx = _dbContextFactory.Create();

            foreach (var device in devices)
            {
                try
                {
                    if (string.IsNullOrEmpty(device.Info))
                        continue;


                    var deviceUsers = GetDeviceUsers(device.ID, device.ItemID);

                    if (deviceUsers == null)
                        continue;

                    var distinctDeviceUserName =
                            deviceUsers.Select(u => u.AccountDisplayName).Distinct();

                    var deviceEntity = cntx.Device.Include(d => d.Application).FirstOrDefault(d => d.ID == device.ID);

                    if (deviceEntity == null)
                        continue;

                    deviceEntity.Application.ForEach(a =>
                    {
                        SoftwareDeviceReport report = new SoftwareDeviceReport()
                        {
                            DeviceName = device.Name,
                            Users = string.Join(", ", distinctDeviceUserName),
                            App = new DeviceReportSoftwareApp()
                            {
                                Name = RemoveInvalidXmlChars(a.Name),
                                Version = string.IsNullOrEmpty(a.Version) ? "No info" : RemoveInvalidXmlChars(a.Version)
                            }
                        };
                        deviceReportSoftwares.Add(report);
                    });
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return deviceReportSoftwares;
        }

        private string RemoveInvalidXmlChars(string text)
        {
            return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
        }

        private MemoryStream GenerateSoftwareDevicesReportExcelData(List<SoftwareDeviceReport> deviceReports)
        {
            try
            {
                var devicesReportManager = new DevicesSoftwareReportManager(deviceReports, _taskManager);

                var excelSheetColumns = devicesReportManager.GenerateReportExcelData();

                ExcelReportGenerator excel = new ExcelReportGenerator(new List<ExcelSheetReportData>()
                    {
                        new ExcelSheetReportData()
                        {
                            Name = "DevicesSoftwareReport",
                            Columns = excelSheetColumns
                        }
                    }
                );

                return excel.Generate();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        public byte[] GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file)
        {
            try
            {
                List<DeviceInfo> devicesWithoutLocation = new List<DeviceInfo>();

                var devices = GetDevicesPaged(itemId, string.Empty, string.Empty, string.Empty, 0,
                    int.MaxValue, false, -1, null, true)
                    .Items
                    .ToList();

                foreach (var deviceInfo in devices)
                {
                    DeviceStatusHelper deviceStatusHelper = new DeviceStatusHelper();
                    deviceStatusHelper.DeserializeDeviceInfo(deviceInfo.Info);

                    bool addDevice = true;

                    string ip = deviceStatusHelper.ExternalIPAddress();

                    if (!string.IsNullOrEmpty(ip))
                    {
                        var locationId = _windowsAgentDataProvider.GetLocationByIPAddress(ip, deviceInfo.ItemID);

                        if (locationId > 0)
                        {
                            if (locationId == (deviceInfo.OrganizationLocationId ?? 0))
                                addDevice = false;
                        }
                    }

                    if (addDevice)
                        devicesWithoutLocation.Add(deviceInfo);
                }

                var deviceIdsWithSavedBitLockerKeys = _windowsAgentService.Value.GetDeviceIdsWithSavedBitLockerKeys(devicesWithoutLocation.Select(d => d.ID).ToArray());

                var deviceReports = _windowsAgentService.Value.GetDevicesReport(
                    devicesWithoutLocation.ToArray(),
                    deviceIdsWithSavedBitLockerKeys,
                    checkAntispywareOnlyWhenAntiviriusNotFound: true,
                    forExcel: false,
                    returnLocations: true).ToList();

                return GenerateDevicesReportExcelData(deviceReports, null).ToArray();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("DEVICES_REPORT", "GenerateUnknownLocationsDevicesReportFile"))
                {
                    _taskManager.WriteError(ex);

                    return null;
                }
            }
        }

        public MemoryStream GenerateWordpressReportExcelData(List<WordpressInfo> wordpressInfos)
        {
            try
            {
                var wordpressReportManager = new WordpressReportManager(wordpressInfos, _taskManager);
                var wordpressReportExcelSheetColumns = wordpressReportManager.GenerateReportExcelData();

                ExcelReportGenerator files = new ExcelReportGenerator(new List<ExcelSheetReportData>()
                    {
                        new ExcelSheetReportData()
                        {
                            Name = "WordpressReport",
                            Columns = wordpressReportExcelSheetColumns
                        }
                    }
                );

                return files.Generate();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        public WinAgentSettings GetWinAgentSettings(int id)
        {
            var result = _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, id);

            if (result.ItemId.HasValue)
                _securityContext.CheckAccess(result.ItemId.Value);

            return PrepareWinAgentSettings(result);
        }

        private void CheckSettingsBelongToOrganization(int? settingId, int itemId)
        {
            if (!settingId.HasValue || _securityContext.IsAdministrator)
                return;

            var storedSettings = _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, settingId.Value);
            _securityContext.CheckTemplateBelongsToOrganization(storedSettings?.ItemId, itemId);
        }

        private WinAgentSettings PrepareWinAgentSettings(WinAgentSettings result)
        {
            var defer = result.ParentId.HasValue ?
                _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, result.ParentId.Value)
                : result.ItemId.HasValue ?
                _windowsAgentDataProvider.GetWinAgentSettingsDefault(_systemController)
                : null;

            result.ApplyParent(defer);

            return result;
        }

        public WinAgentSettings GetWinAgentSettingsDefault()
        {
            return _windowsAgentDataProvider.GetWinAgentSettingsDefault(_systemController);
        }

        public int CreateOrUpdateWinAgentSettings(WinAgentSettings settings, bool sendCommand)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            var isEdit = settings.Id > 0;

            var devicesGroupSyncInputs = isEdit && settings.ItemId == null
                ? GetDevicesGroupSyncInputs(_windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, settings.Id))
                : null;

            var parent = settings.ParentId != null
                            && settings.Type != WinAgentSettingsType.Template
                ? GetWinAgentSettings(settings.ParentId.Value)
                : null;
            if (parent == null && settings.ItemId != null)
                parent = GetWinAgentSettingsDefault();

            if (settings.WantsExistingSecrets())
            {
                var storedSettings = isEdit
                    ? GetWinAgentSettings(settings.Id)
                    : settings.CopyFromId > 0 ? GetWinAgentSettings(settings.CopyFromId.Value) : parent;

                KeepStoredWinAgentSecrets(settings, storedSettings, parent);
            }

            settings.CopyFromId = null;

            // apply parent
            settings.ApplyParentForSaving(parent);

            var result = _windowsAgentDataProvider.CreateOrUpdateWinAgentSettings(_systemController, settings);

            if (isEdit && sendCommand)
                AddSendOrgDeviceSettingsChangedCommandsSchedule(settings.Id);

            if (devicesGroupSyncInputs != null
                && devicesGroupSyncInputs != GetDevicesGroupSyncInputs(settings))
            {
                StartDevicesGroupSyncForInheritingOrganizations(settings.Id);
            }

            return result;
        }

        internal static void KeepStoredWinAgentSecrets(
            WinAgentSettings settings,
            WinAgentSettings? source,
            WinAgentSettings? parent)
        {
            if (settings.KeptSecretsWithChangedTarget(source, parent).Length > 0)
                throw BusinessErrorCodes.Exception(-3951);

            if (settings.KeepsUnreadableSecret(source))
                throw BusinessErrorCodes.Exception(-3950);

            settings.KeepExistingSecrets(source);
        }

        protected virtual WinAgentSettings? GetStoredWinAgentSettings(int id)
        {
            return _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, id);
        }

        public int SaveWinAgentSettings(WinAgentSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            if (settings.Id > 0)
            {
                var stored = GetStoredWinAgentSettings(settings.Id);
                _securityContext.CheckOwnedRowAccess(stored?.ItemId, "Access to the settings is denied.");
                if (stored != null)
                    settings.ItemId = stored.ItemId;
            }
            else
            {
                _securityContext.CheckOwnedRowAccess(settings.ItemId, "Access to the settings is denied.");
            }

            return CreateOrUpdateWinAgentSettings(settings, true);
        }

        public DataTable GetWinAgentSettingsDataSource(int? itemId)
        {
            if (itemId > 0)
                _securityContext.CheckAccess(itemId.Value);
            return _windowsAgentDataProvider.GetWinAgentSettingsDataSource(itemId);
        }

        public void DeleteWinAgentSettings(int id)
        {
            var stored = GetStoredWinAgentSettings(id);

            _securityContext.CheckOwnedRowAccess(stored?.ItemId, "Access to the settings is denied.");

            _windowsAgentDataProvider.DeleteWinAgentSettings(_systemController, id);
        }

        public void ResetWinAgentSettings(int itemId, int settingId)
        {
            _securityContext.CheckAccess(itemId);
            CheckSettingsBelongToOrganization(settingId, itemId);

            _windowsAgentDataProvider.ResetWinAgentSettings(itemId, settingId);
        }

        private static DateTime GetSettingsCommandExpiredDateTimeUtc()
        {
            return DateTime.UtcNow.AddDays(1);
        }
    }
}
