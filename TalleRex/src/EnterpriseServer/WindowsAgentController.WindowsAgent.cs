/*
 * Builds device and missing-update reports as Excel workbooks for the Windows agent controller.
 * The file-producing entry points load device records, turn them into report rows through the
 * agent service or by parsing each device's stored JSON, render the rows into one or more
 * worksheets with ExcelReportGenerator, and write the bytes into a package folder through the
 * files controller. Errors inside the stream builders are passed to the task manager's WriteError
 * and the result is rethrown. The two file methods instead log the error under a task they start
 * and complete themselves, and return a failed ResultObject rather than throwing.
 */
using TalleRex.Core.Common.Database.Interfaces;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.WinAgent.Infos;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Services.Options;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Public.Core.WindowsAgent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    /// <inheritdoc cref="IWindowsAgentController"/>
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <inheritdoc />
        public ResultObject GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId)
        {
            // The result is created before the try block so that both the success path and the
            // catch block return the same object.
            var resultObject = new ResultObject();
            try
            {
                // Asks for one page that starts at 0 and holds up to int.MaxValue items, so the
                // report covers every device the paging call returns for this item and location.
                DeviceInfo[] devicesInfos = GetDevicesPaged(itemId, "", "", "", 0, int.MaxValue, false, organizationLocationId).Items.ToArray();
                // The caller passes an exclusion flag, but the service expects an inclusion flag,
                // so the value is inverted here: excludeDeviceStorage true gives showDriveInfo
                // false.
                var showDriveInfo = excludeDeviceStorage == false;
                var reportDatas = _windowsAgentService.Value.GetDevicesReport(devicesInfos, showDriveInfo).ToList();
                // This uses the private single-sheet overload, which always produces one sheet
                // named "DevicesReport".
                var data = GenerateDevicesReportExcelData(reportDatas);
                var devicesReportData = data.ToArray();

                // The folder is created before the file so that the combined path exists when
                // CreateFile runs. The whole workbook is then written as a single binary chunk.
                _filesController.Value.CreateFolder(packageId, directory);
                var path = Path.Combine(directory, file);
                _filesController.Value.CreateFile(packageId, path);
                _filesController.Value.AppendFileBinaryChunk(packageId, path, devicesReportData);
                resultObject.IsSuccess = true;

                return resultObject;
            }
            catch (Exception ex)
            {
                // A task is started only on failure so that WriteError has a task to record
                // against. CompleteTask then closes that task before the failed result is
                // returned.
                _taskManager.Value.StartTask("DEVICES_REPORT", "GenerateDevicesReportFile");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();

                resultObject.IsSuccess = false;
                resultObject.AddError("DEVICES_REPORT", ex);
                return resultObject;
            }
        }

        /// <summary>
        /// Wraps already built report rows into a one-sheet workbook and returns the stream from
        /// ExcelReportGenerator.Generate.
        /// </summary>
        private MemoryStream GenerateDevicesReportExcelData(List<DeviceReportBase> deviceReports)
        {
            try
            {
                // This DevicesReportManager constructor takes no drive-info flag, unlike the one
                // used by the multi-sheet overload.
                var reportManager = new DevicesReportManager(deviceReports, _taskManager);
                var excelSheetColumn = reportManager.GenerateReportExcelData();
                var excelReportGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData> { new ExcelSheetReportData { Name = "DevicesReport", Columns = excelSheetColumn } });
                return excelReportGenerator.Generate();
            }
            catch (Exception ex)
            {
                // WriteError returns the exception it records, so the logged error is rethrown to
                // the caller.
                throw _taskManager.Value.WriteError(ex);
            }
        }

        /// <summary>
        /// Generate Devices Report Excel Data
        /// </summary>
        /// <param name="filterDevices"></param>
        /// <param name="includes"></param>
        /// <param name="showDriveInfo"></param>
        /// <returns></returns>
        public MemoryStream GenerateDevicesReportExcelData(DevicesStatusFiltered filterDevices, List<DevicesReportParametersTask> includes, bool showDriveInfo)
        {
            try
            {
                var reports = new List<ExcelSheetReportData>();
                // Each requested include becomes at most one worksheet, in the order the includes
                // list gives.
                foreach (DevicesReportParametersTask targetInclude in includes)
                {
                    // An include is skipped unless the filtered set has an entry for it with at
                    // least one device. Requested categories with no devices therefore add no
                    // empty sheets.
                    if (filterDevices.Devices.ContainsKey(targetInclude) && filterDevices.Devices[targetInclude].Count >= 1)
                    {
                        if (filterDevices.Devices[targetInclude] == null || !filterDevices.Devices.Any())
                        {
                            filterDevices.Devices[targetInclude] = new List<TalleRex.CoreEnterpriseServer.DeviceInfo>();
                        }
                        // For this category, the device list is converted to report rows with the
                        // same showDriveInfo flag that the manager uses for its columns.
                        var reportManager = new DevicesReportManager(_windowsAgentService.Value.GetDevicesReport(filterDevices.Devices[targetInclude].ToArray(), showDriveInfo).ToList(), showDriveInfo, _taskManager);
                        var excelSheetColumn = reportManager.GenerateReportExcelData();
                        // The sheet name comes from the manager's CreateExcelSheetName applied to
                        // the enum value's text.
                        reports.Add(new ExcelSheetReportData { Name = reportManager.CreateExcelSheetName(targetInclude.ToString()), Columns = excelSheetColumn });
                    }
                }

                // If no include produced a sheet, one sheet named "DevicesReport" is built from an
                // empty row list. The generated workbook therefore always has at least one sheet.
                if (reports.Count == 0)
                {
                    var excelSheetColumn = new DevicesReportManager(new List<DeviceReportBase>(), _taskManager).GenerateReportExcelData();
                    reports.Add(new ExcelSheetReportData { Name = "DevicesReport", Columns = excelSheetColumn });
                }

                var excelReportGenerator = new ExcelReportGenerator(reports);
                return excelReportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
        }

        /// <summary>
        /// Generate Devices Unsigned Drivers Report Excel Data
        /// </summary>
        /// <param name="filteredDevices"></param>
        /// <returns>data</returns>
        public MemoryStream GeneratDevicesUnsignedDriversReportExcelData(List<DeviceInfo> filteredDevices)
        {
            // Renders every device it is given into a single "Unsigned Drivers" sheet. It applies
            // no filtering of its own, so the caller must pass the devices already chosen.
            try
            {
                var excels = new List<ExcelSheetReportData>();
                // Drive info is turned off both when building rows and when building columns.
                var excelSheetColumn = new DevicesReportManager(_windowsAgentService.Value.GetDevicesReport(filteredDevices.ToArray(), false).ToList(), false, _taskManager).GenerateReportExcelData();
                excels.Add(new ExcelSheetReportData { Name = "Unsigned Drivers", Columns = excelSheetColumn });

                var excelReportGenerator = new ExcelReportGenerator(excels);
                return excelReportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
        }

        /// <inheritdoc />
        public ResultObject GenerateMissingUpdatesReportFile(int itemId, int packageId, string directory, string file)
        {
            // This follows the same write-and-report pattern as GenerateDevicesReportFile, using a
            // different task name in the error path.
            var resultObject = new ResultObject();
            try
            {
                // Devices and organizations are loaded once and shared by both report builders
                // below, so the device sheet and the organization sheet describe the same
                // snapshot.
                var devicesWithOrg = GetDevicesWithOrg(itemId);
                List<MissingUpdateDevice> missingUpdatesDevices = GetMissingUpdatesDevicesReport(devicesWithOrg);
                List<OrganizationMissingUpdatesInfo> missingUpdatesOrganizations = GetOrganizationMissingUpdatesInfoReport(devicesWithOrg);
                var data = GenerateMissingUpdatesDevicesExcelData(missingUpdatesDevices, missingUpdatesOrganizations);
                var devicesReportData = data.ToArray();

                _filesController.Value.CreateFolder(packageId, directory);
                var path = Path.Combine(directory, file);
                _filesController.Value.CreateFile(packageId, path);
                _filesController.Value.AppendFileBinaryChunk(packageId, path, devicesReportData);
                resultObject.IsSuccess = true;

                return resultObject;
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("DEVICES_REPORT", "GenerateMissingUpdatesReportFile");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();

                resultObject.IsSuccess = false;
                resultObject.AddError("DEVICES_REPORT", ex);
                return resultObject;
            }
        }

        /// <summary>
        /// Pairs every device for the item with the organizations that device rows can be matched
        /// against.
        /// </summary>
        public DevicesWithOrg GetDevicesWithOrg(int itemId)
        {
            // Passing -1 as the last argument does not narrow the call to one organization
            // location, unlike the devices report, which passes the caller's location id.
            DeviceInfo[] devices = GetDevicesPaged(itemId, "", "", "", 0, int.MaxValue, false, -1).Items.ToArray();
            // An itemId of 0 selects all organizations. Any other value selects just the
            // organization with that id, wrapped in a one-element array.
            Organization[] organizations = itemId == 0
                ? _organizationController.Value.GetAllOrganizations()
                : new[] { _organizationController.Value.GetOrganization(itemId) };
            return new DevicesWithOrg
            {
                Devices = devices,
                Organizations = organizations
            };
        }

        /// <summary>
        /// Unpacks the pair and delegates to the private builder.
        /// </summary>
        public List<MissingUpdateDevice> GetMissingUpdatesDevicesReport(DevicesWithOrg devicesWithOrg)
        {
            return GetMissingUpdatesDevices(devicesWithOrg.Devices, devicesWithOrg.Organizations);
        }

        /// <summary>
        /// Produces one row per device per update category that has pending entries. A device with
        /// two critical updates and one driver update yields two rows: CriticalUpdates with Count
        /// 2, then Drivers with Count 1. Categories are always checked in the same fixed order,
        /// from CriticalUpdates through Updates.
        /// </summary>
        private List<MissingUpdateDevice> GetMissingUpdatesDevices(DeviceInfo[] devices, Organization[] organizations)
        {
            var miss = new List<MissingUpdateDevice>();
            foreach (DeviceInfo device in devices)
            {
                try
                {
                    // A device is matched to its organization by comparing its ItemID with the
                    // organization Id. Devices whose organization is not in the loaded set are
                    // left out of the report.
                    Organization org = organizations.FirstOrDefault(o => o.Id == device.ItemID);
                    if (org == null)
                    {
                        continue;
                    }

                    // Devices with no stored info JSON contribute no rows.
                    if (string.IsNullOrEmpty(device.Info))
                    {
                        continue;
                    }

                    // The stored info is parsed with null values excluded. A null or empty token
                    // means there is nothing to inspect.
                    JToken jo = JsonHelper.DeserializeExcludingNulls(device.Info);
                    if (jo == null || !jo.HasValues)
                    {
                        continue;
                    }

                    // Only the SystemInfo.Updates branch of the JSON is used. When either level
                    // has no values, the device is skipped without producing rows.
                    if (!jo["SystemInfo"].HasValues)
                    {
                        continue;
                    }

                    if (!jo["SystemInfo"]["Updates"].HasValues)
                    {
                        continue;
                    }

                    // The Updates subtree is re-serialized to text and then deserialized into the
                    // typed DeviceInfo_Updates object, which exposes one list per category.
                    var deviceInfo_Updates = JsonConvert.DeserializeObject<DeviceInfo_Updates>(jo["SystemInfo"]["Updates"].ToString());
                    if (deviceInfo_Updates.CriticalUpdates.Any())
                    {
                        // Each row keeps the category name as a fixed string and the list count.
                        // It also keeps a title and description copy of every pending update in
                        // that category.
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "CriticalUpdates",
                            Count = deviceInfo_Updates.CriticalUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.CriticalUpdates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.DefinitionUpdates.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "DefinitionUpdates",
                            Count = deviceInfo_Updates.DefinitionUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.DefinitionUpdates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.Drivers.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "Drivers",
                            Count = deviceInfo_Updates.Drivers.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.Drivers.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.FeaturePacks.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "FeaturePacks",
                            Count = deviceInfo_Updates.FeaturePacks.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.FeaturePacks.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.SecurityUpdates.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "SecurityUpdates",
                            Count = deviceInfo_Updates.SecurityUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.SecurityUpdates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.ServicePacks.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "ServicePacks",
                            Count = deviceInfo_Updates.ServicePacks.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.ServicePacks.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.Tools.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "Tools",
                            Count = deviceInfo_Updates.Tools.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.Tools.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.UpdateRollups.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "UpdateRollups",
                            Count = deviceInfo_Updates.UpdateRollups.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.UpdateRollups.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }

                    if (deviceInfo_Updates.Updates.Any())
                    {
                        miss.Add(new MissingUpdateDevice
                        {
                            OrganizationName = org.Name,
                            UpdateType = "Updates",
                            Count = deviceInfo_Updates.Updates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = deviceInfo_Updates.Updates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while handling one device is logged with that device's ID and
                    // ItemID, and the loop goes on to the next device. One bad record therefore
                    // drops only its own rows.
                    _taskManager.Value.WriteError(ex, string.Format("Device ID = {0} Org ID = {1}", device.ID, device.ItemID));
                }
            }
            // The list may be empty when no matched device reports any pending updates.
            return miss;
        }

        public List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfoReport(
            DevicesWithOrg devicesWithOrg)
        {
            // Passes the same device and organization arrays used for the device rows, so the
            // organization summary covers the same snapshot.
            return GetOrganizationMissingUpdatesInfos(devicesWithOrg.Devices, devicesWithOrg.Organizations);
        }
    }
}
