/*
 * Turns a list of per-device reports into spreadsheet columns, and separately builds columns for
 * devices given as ManagedDeviceInfo. GenerateReportExcelData works in a fixed order. Each report
 * is first flattened into a key/value dictionary. A template report built by CreateBaseColumns
 * then fixes which columns exist. Last, FillData appends every device's values to those columns
 * and pads the others with null so all columns stay the same length. Constructor options decide
 * whether TPM and disk columns appear, and a server-controller check decides geolocation; mapping
 * failures are logged through the task manager rather than thrown.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers
{
    /// <summary>
    /// Columns, CreateExcelSheetColumn and ModifyIfArrayItem come from ReportManager; the overrides
    /// here fill Columns keyed by the normalized property path.
    /// </summary>
    public class DevicesReportManager : ReportManager
    {
        /// <summary>
        /// Root prefix given to the mapper; the geolocation and TPM keys removed in
        /// CreateBaseColumns begin with it, so changing it means changing those literals too.
        /// </summary>
        private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "DeviceReport";
        private readonly List<DeviceReportBase> _deviceReports;
        /// <summary>
        /// Deferred, so the server controller is only resolved when CreateBaseColumns reads Value.
        /// </summary>
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;
        private readonly bool _hideTpm;

        /// <summary>
        /// Stays true, and _hideTpm stays false, when the three-argument constructor is used; only
        /// the longer constructor can change them.
        /// </summary>
        private readonly bool _showDriveInfo = true;

        public DevicesReportManager(List<DeviceReportBase> deviceReports, ITaskManager taskManager, Defer<IServerController> serverController)
        {
            _taskManager = taskManager;
            _deviceReports = deviceReports;
            _serverController = serverController;
            DeviceProperiesDictionaries = [];
            Columns = [];
        }

        /// <summary>
        /// Chains to the shorter constructor, so the collections already exist before the flags are
        /// set.
        /// </summary>
        public DevicesReportManager(List<DeviceReportBase> deviceReports, bool showDriveInfo, ITaskManager taskManager, Defer<IServerController> serverController, bool hideTpm)
            : this(deviceReports, taskManager, serverController)
        {
            _showDriveInfo = showDriveInfo;
            _taskManager = taskManager;
            _hideTpm = hideTpm;
        }

        /// <summary>
        /// One flattened dictionary per report that mapped without error, in the order of
        /// _deviceReports; FillData reads it.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> DeviceProperiesDictionaries { get; }

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // With no reports the result is a single column whose header carries the message,
            // rather than an empty sheet.
            if (!_deviceReports.Any())
            {
                ExcelSheetColumn errorColumn = CreateExcelSheetColumn("Device reports data not available");
                return [errorColumn];
            }

            // Order matters: FillData needs both the dictionaries and the columns built by the two
            // calls before it.
            MapReportToDictionary();

            CreateReportColumns();

            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        protected override void MapReportToDictionary()
        {
            foreach (DeviceReportBase deviceReport in _deviceReports)
            {
                try
                {
                    // A report whose mapping throws is logged and skipped, so that device gets no
                    // row while the rest still appear.
                    DeviceProperiesDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(deviceReport, DEFAULT_DEVICE_REPORT_ROOT_NAME));
                }
                catch (Exception exc)
                {
                    _taskManager.WriteError(exc);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            // Columns come only from the template in CreateBaseColumns, not from the devices, so a
            // property the template lacks is never shown even if a device has it.
            Columns = [];

            Dictionary<string, PropertyValue> report = CreateBaseColumns();

            foreach (KeyValuePair<string, PropertyValue> reportValue in report)
            {
                // Keys are normalized here the same way as in FillData, so device values land in
                // the template's columns; when two template keys normalize alike, the first one's
                // header and cell type are kept.
                string key = ModifyIfArrayItem(reportValue.Key);

                if (!Columns.ContainsKey(key))
                {
                    Columns.Add(key, CreateExcelSheetColumn(reportValue.Value.DisplayAttributeValue, cellType: reportValue.Value.CellType));
                }
            }
        }
        
        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // A template with its nested objects set, so the mapper yields keys for their
                // properties too; its values are never shown.
                DeviceReportBase deviceReportBase = new()
                {
                    DeviceReportInfo = new DeviceReportInfo()
                    {
                        SystemInfo = new DeviceReportSystemInfo()
                    },
                    WindowsUpdateSettings = new DeviceReportWindowsUpdateSettingsFormatted()
                };
                
                // Nulling the TPM object here and removing its key below both serve to keep the
                // TPM column out of the template.
                if (_hideTpm)
                {
                    deviceReportBase.DeviceReportInfo.SystemInfo.Tpm = null;
                }
                
                // Asked once per template build; the answer both adds the geolocation object and
                // decides below whether its key is dropped.
                bool isIpGeolocationAPIEnabled = _serverController.Value.CheckIfIpGeolocationAPIEnabled();

                if (isIpGeolocationAPIEnabled)
                {
                    deviceReportBase.GeolocationData = new DeviceReportBaseGeolocationData();
                }

                // One placeholder disk in each list gives the template keys for disk items;
                // without it there would be no disk columns.
                if (_showDriveInfo)
                {
                    deviceReportBase.DeviceReportInfo.SystemInfo.DisksLogical.Disks.Add(new DeviceReportLogicalDisk());
                    deviceReportBase.DeviceReportInfo.SystemInfo.DisksPhysical.Disks.Add(new DeviceReportPhysicalDisk());
                }

                Dictionary<string, PropertyValue> report = ObjectToDictionaryMapper.MapToDictionary(deviceReportBase, DEFAULT_DEVICE_REPORT_ROOT_NAME);

                string geolocationKey = "DeviceReport.GeolocationData";

                // With the API off, the mapper can still produce a key for the null property, so
                // that key is removed by its full path.
                if (!isIpGeolocationAPIEnabled && report.ContainsKey(geolocationKey))
                {
                    report.Remove(geolocationKey);
                }

                if (_hideTpm)
                {
                    string tpmKey = "DeviceReport.DeviceReportInfo.SystemInfo.Tpm";

                    if (report.ContainsKey(tpmKey))
                    {
                        report.Remove(tpmKey);
                    }
                }

                return report;
            }
            catch (Exception exc)
            {
                // On failure the template is empty, so CreateReportColumns adds no columns.
                _taskManager.WriteError(exc);
                return [];
            }
        }

        protected override void FillData()
        {
            foreach (var deviceProperiesDictionary in DeviceProperiesDictionaries)
            {
                foreach (var propName in deviceProperiesDictionary.Keys)
                {
                    // Same normalization as in CreateReportColumns; keys with no matching column
                    // are ignored.
                    string normalizedPropName = ModifyIfArrayItem(propName);

                    if (Columns.ContainsKey(normalizedPropName))
                    {
                        Columns[normalizedPropName].Values.Add(deviceProperiesDictionary[propName].CurrentValue);
                    }
                }

                // Padding after each device keeps rows aligned: if device one fills column A but
                // has no key for column B, B gets a null so the next device starts on the same
                // row. When two keys of one device normalize to the same column, that column gains
                // 2 values and every other column is padded to match, so that device spans two
                // rows.
                int maxColValues = Columns.Max(v => v.Value.Values.Count);

                foreach (KeyValuePair<string, ExcelSheetColumn> col in Columns)
                {
                    for (var j = col.Value.Values.Count; j < maxColValues; j++)
                    {
                        col.Value.Values.Add(null);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one column per listed ManagedDeviceInfo property and adds one value per device,
        /// without the template or padding used by GenerateReportExcelData.
        /// </summary>
        public IEnumerable<ExcelSheetColumn> GetUnmanagedDevicesReportData(ManagedDeviceInfo[] unmanagedDevices)
        {
            Dictionary<string, ExcelSheetColumn> columns = GetUnmanagedDevicesColumns();

            // Properties without a column are skipped; because the column keys come from nameof,
            // each column finds its property, so every column gets exactly one value per device.
            PropertyInfo[] unmanagedDeviceInfoPropertyInfos = typeof(ManagedDeviceInfo).GetProperties();

            foreach (ManagedDeviceInfo unmanagedDevice in unmanagedDevices)
            {
                foreach (PropertyInfo unmanagedDeviceInfoPropertyInfo in unmanagedDeviceInfoPropertyInfos)
                {
                    if (columns.ContainsKey(unmanagedDeviceInfoPropertyInfo.Name))
                    {
                        // A null property value is written as an empty string, not as null.
                        columns[unmanagedDeviceInfoPropertyInfo.Name].Values.Add(unmanagedDeviceInfoPropertyInfo.GetValue(unmanagedDevice)?.ToString() ?? string.Empty);
                    }
                }
            }

            return columns.Select(c => c.Value).ToArray();
        }

        /// <summary>
        /// Keyed by property name, with the first argument as the header shown in the sheet; a new
        /// dictionary is built on each call, so values never carry over between calls.
        /// </summary>
        private Dictionary<string, ExcelSheetColumn> GetUnmanagedDevicesColumns()
        {
            return new Dictionary<string, ExcelSheetColumn>()
            {
                {nameof(ManagedDeviceInfo.Organization),CreateExcelSheetColumn("Organization",50)},
                {nameof(ManagedDeviceInfo.CustomerName),CreateExcelSheetColumn("Customer Name",50)},
                {nameof(ManagedDeviceInfo.DisplayName),CreateExcelSheetColumn("Display Name",50)},
                {nameof(ManagedDeviceInfo.DeviceId),CreateExcelSheetColumn("Device Id",50) },
                {nameof(ManagedDeviceInfo.ObjectId),CreateExcelSheetColumn("Object Id",50) },
                {nameof(ManagedDeviceInfo.Enabled),CreateExcelSheetColumn("Enabled",20) },
                {nameof(ManagedDeviceInfo.OperatingSystem),CreateExcelSheetColumn("OS",50) },
                {nameof(ManagedDeviceInfo.Version),CreateExcelSheetColumn("Version",50) },
                {nameof(ManagedDeviceInfo.JoinType),CreateExcelSheetColumn("Join Type",30) },
                {nameof(ManagedDeviceInfo.Owner),CreateExcelSheetColumn("Owner",30) },
                {nameof(ManagedDeviceInfo.UserPrincipalName),CreateExcelSheetColumn("User principal name",50)},
                {nameof(ManagedDeviceInfo.ManagementAgent),CreateExcelSheetColumn("MDM",30) },
                {nameof(ManagedDeviceInfo.IsCompliant),CreateExcelSheetColumn("Compliant",20) },
                {nameof(ManagedDeviceInfo.Registered),CreateExcelSheetColumn("Registered",30) },
                {nameof(ManagedDeviceInfo.Activity),CreateExcelSheetColumn("Activity",30) },
                {nameof(ManagedDeviceInfo.Groups),CreateExcelSheetColumn("Groups",50) },
                {nameof(ManagedDeviceInfo.Ownership),CreateExcelSheetColumn("Ownership",50) },
            };
        }
    }
}
