/*
 * Builds Excel sheet columns from a list of device reports. A template DeviceReportBase is
 * flattened into a property dictionary to decide the columns. Each real report is flattened the
 * same way, and its values are appended under the matching column keys. Every column is then
 * padded with nulls so that each report fills the same rows. The steps must run in the order
 * GenerateReportExcelData calls them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers
{
    public class DevicesReportManager : ReportManager
    {
        #region Fields

        /// <summary>
        /// The same root name is used for the template and for each report, so their flattened keys
        /// line up.
        /// </summary>
        private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "DeviceReport";
        private readonly List<DeviceReportBase> _deviceReports;
        private readonly Lazy<ITaskManager> _taskManager;

        #endregion

        #region Properties

        /// <summary>
        /// Holds one flattened dictionary per report that mapped without error, and FillData
        /// consumes it.
        /// </summary>
        private List<Dictionary<string, PropertyValue>> DeviceProperiesDictionaries { get; set; }
        /// <summary>
        /// Defaults to true for the two-argument constructor, so the disk columns appear unless the
        /// caller turns them off.
        /// </summary>
        private bool _showDriveInfo = true;

        #endregion

        #region Constructors

        public DevicesReportManager(List<DeviceReportBase> deviceReports, Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _deviceReports = deviceReports;
            DeviceProperiesDictionaries = new List<Dictionary<string, PropertyValue>>();
            Columns = new Dictionary<string, ExcelSheetColumn>();
        }

        public DevicesReportManager(List<DeviceReportBase> deviceReports, bool showDriveInfo, Lazy<ITaskManager> taskManager) : this(deviceReports, taskManager)
        {
            _showDriveInfo = showDriveInfo;
            _taskManager = taskManager;
        }

        #endregion

        #region Public methods

        public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
        {
            // With no reports, a single message column is returned and no mapping runs.
            if (!_deviceReports.Any())
            {
                var column = CreateExcelSheetColumn("Device reports data not available", 20);
                return new List<ExcelSheetColumn> { column };
            }

            // Mapping fills the dictionaries, column creation builds Columns, and FillData needs
            // both of them.
            MapReportToDictionary();
            CreateReportColumns();
            FillData();

            return Columns.Select(c => c.Value).ToList();
        }

        #endregion

        #region Protected methods

        protected override void MapReportToDictionary()
        {
            // A report that fails to map is logged and skipped, so it adds no rows to the sheet.
            foreach (var report in _deviceReports)
            {
                try
                {
                    var deviceProperties = ObjectToDictionaryMapper.MapToDictionary(report, DEFAULT_DEVICE_REPORT_ROOT_NAME);
                    DeviceProperiesDictionaries.Add(deviceProperties);
                }
                catch (Exception e)
                {
                    _taskManager.Value.WriteError(e);
                }
            }
        }

        protected override void CreateReportColumns()
        {
            // Columns is rebuilt from scratch, so an earlier run leaves no stale columns behind.
            Columns = new Dictionary<string, ExcelSheetColumn>();
            var dictionary = CreateBaseColumns();


            foreach (var pair in dictionary)
            {
                // Keys are passed through ModifyIfArrayItem before lookup, and only the first
                // entry for each resulting key becomes a column.
                var value = ModifyIfArrayItem(pair.Key);
                if (!Columns.ContainsKey(value))
                    Columns.Add(value, CreateExcelSheetColumn(pair.Value.DisplayAttributeValue, 20, pair.Value.CellType));
            }
        }

        /// <summary>
        /// Columns come from an empty template rather than from the reports, so any report property
        /// absent from the template is never shown.
        /// </summary>
        protected override Dictionary<string, PropertyValue> CreateBaseColumns()
        {
            try
            {
                var baseUpdateData = new DeviceReportBase
                {
                   DeviceReportInfo = new DeviceReportInfo {SystemInfo = new DeviceReportSystemInfo()}
                };
                // One blank logical disk and one blank physical disk are added so that disk
                // properties show up as keys. Without them the disk lists stay empty and produce
                // no columns.
                if (_showDriveInfo)
                {
                    baseUpdateData.DeviceReportInfo.SystemInfo.DisksLogical.Disks.Add(new DeviceReportLogicalDisk());
                    baseUpdateData.DeviceReportInfo.SystemInfo.DisksPhysical.Disks.Add(new DeviceReportPhysicalDisk());
                }
                return ObjectToDictionaryMapper.MapToDictionary(baseUpdateData, DEFAULT_DEVICE_REPORT_ROOT_NAME);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
                // On failure an empty dictionary is returned, which leaves the report with no
                // columns.
                return new Dictionary<string, PropertyValue>();
            }
        }

        protected override void FillData()
        {
            foreach (var orgData in DeviceProperiesDictionaries)
            {
                // Keys with no matching column are dropped. Several keys mapping to one column
                // each add a value there.
                foreach (var key in orgData.Keys)
                {
                    var keyValue = ModifyIfArrayItem(key);
                    if (Columns.ContainsKey(keyValue))
                    {
                        Columns[keyValue].Values.Add(orgData[key].CurrentValue);
                    }
                }
                // Padding after every report keeps rows aligned. For example, a report with two
                // logical disks adds two values to a disk column and one to the others, so each
                // other column gets one null and the report spans two rows.
                var maxValues = Columns.Max(v => v.Value.Values.Count);
                foreach (var column in Columns)
                {
                    for (var i = column.Value.Values.Count; i < maxValues; i++)
                    {
                        column.Value.Values.Add(null);
                    }
                }
            }
        }
        #endregion
    }
}
