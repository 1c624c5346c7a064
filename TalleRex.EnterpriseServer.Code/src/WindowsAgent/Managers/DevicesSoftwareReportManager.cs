/*
 * Turns a list of per-device software reports into spreadsheet columns. It uses the same three
 * steps as the device report. Each report is flattened into a key/value dictionary, a default
 * SoftwareDeviceReport serves as the template that fixes the columns, and then each device's
 * values are appended while shorter columns are padded with null. A report that fails to map is
 * logged through the task manager and left out, and with no reports at all a single column
 * carrying a message is returned instead.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers
{
    public class DevicesSoftwareReportManager : ReportManager
    {
        private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "DevicesSoftware";
        private readonly List<SoftwareDeviceReport> _deviceReports;
        private readonly ITaskManager _taskManager;

        public DevicesSoftwareReportManager(List<SoftwareDeviceReport> deviceReports, ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _deviceReports = deviceReports;
            DevicesSoftwareReportDictionaries = [];
            Columns = [];
        }

        /// <summary>
        /// One flattened dictionary per report that mapped without error, in input order.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> DevicesSoftwareReportDictionaries { get; }

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            if (!_deviceReports.Any())
            {
                ExcelSheetColumn errorColumn = CreateExcelSheetColumn("Devices software reports data not available");
                return [errorColumn];
            }

            MapReportToDictionary();

            // Must follow MapReportToDictionary and come before FillData, which needs both the
            // dictionaries and the columns.
            CreateReportColumns();

            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        protected override void MapReportToDictionary()
        {
            foreach (SoftwareDeviceReport deviceSoftware in _deviceReports)
            {
                try
                {
                    DevicesSoftwareReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(deviceSoftware, DEFAULT_DEVICE_REPORT_ROOT_NAME));
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            Columns = [];

            // Only the default object's keys become columns, so properties it does not produce are
            // never shown; unlike the device report, no cell type is passed.
            Dictionary<string, PropertyValue> report = CreateBaseColumns();

            foreach (KeyValuePair<string, PropertyValue> column in report)
            {
                // Normalized the same way as in FillData so device values find these columns; when
                // two keys normalize alike, the first one's header is kept.
                string key = ModifyIfArrayItem(column.Key);

                if (!Columns.ContainsKey(key))
                {
                    Columns.Add(key, CreateExcelSheetColumn(column.Value.DisplayAttributeValue));
                }
            }
        }

        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                // A mapping failure here is logged and leaves the template empty, so no columns
                // are built.
                return ObjectToDictionaryMapper.MapToDictionary(new SoftwareDeviceReport(), DEFAULT_DEVICE_REPORT_ROOT_NAME);
            }
            catch(Exception e)
            {
                _taskManager.WriteError(e);
                return [];
            }
        }

        protected override void FillData()
        {
            foreach (var deviceProperiesDictionary in DevicesSoftwareReportDictionaries)
            {
                foreach (var propName in deviceProperiesDictionary.Keys)
                {
                    string normalizedPropName = ModifyIfArrayItem(propName);

                    if (Columns.ContainsKey(normalizedPropName))
                    {
                        Columns[normalizedPropName].Values.Add(deviceProperiesDictionary[propName].CurrentValue);
                    }
                }

                // After each device, every column is padded with null up to the longest one, so a
                // column the device had no value for still advances one row and the next device
                // stays aligned.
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
    }
}
